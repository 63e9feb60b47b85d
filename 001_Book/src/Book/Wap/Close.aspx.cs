/*
 * Ends a running booking early from the mobile pages, then returns to that room's page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Book.BLL;
namespace Book.Wap
{
    public class Close : System.Web.UI.Page
    {
        protected LinkButton lk;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void Unnamed1_Click(object sender, EventArgs e)
        {
            string bookid = Request.QueryString["bookid"];
            int id;
            // Only a numeric bookid updates anything, and the end time becomes the database
            // server's current time via getdate(). The redirect happens either way.
            if (int.TryParse(bookid, out id))
            {
                DBHelper.Instance.ExeNonquery(" update book_booklist set endtime=getdate() where id=" + id);
            }
            Response.Redirect("room.aspx?roomid=" + Request.QueryString["roomid"]);
        }
    }
}
