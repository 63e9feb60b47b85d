/*
 * A plain holder that pairs a room's id and name with an integer count.
 */
namespace Book.BLL
{
    public class RoomInfo
    {
        public string roomid { get; set; }
        public string roomname { get; set; }
        public int count { get; set; }
    }
}
