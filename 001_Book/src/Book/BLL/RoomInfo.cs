namespace Book.BLL
{
    public class RoomInfo
    {
        public string roomid;
        public string roomname;
        public int count;
    }
}
