/*
 * Works out the room id the page exposes. It uses the request value roomid when one is given.
 * Otherwise it uses the id of the room whose stored ip matches the client address, or "0" when no
 * room matches.
 */
namespace Book.Book
{
    using global::Book;
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    public class Outlook : Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        public string ip = "";
        public string roomid = "0";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.Request["roomid"]))
            {
                this.ip = base.Request.UserHostAddress;
                this.roomid = (DBHelper.Instance.ExeScalar(" select id from book_categories where ip='" + this.ip.Replace("'", "''") + "'") ?? "0").ToString();
            }
            else
            {
                this.roomid = this.Request["roomid"];
            }
        }
    }
}
