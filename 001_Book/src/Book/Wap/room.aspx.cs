/*
 * Works out which room a WAP page is for. A roomid request value takes priority. Without one, the
 * client's IP address is looked up in book_categories and the matching id becomes the room id.
 * roomid stays "0" when no row matches.
 */
using System;
using System.Data.SqlClient;
using Book.BLL;
using DNHelper;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace Book.Wap
{
    public class Room : System.Web.UI.Page
    {
        public string ip = "";
        public string roomid = "0";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Request["roomid"]))
            {
                ip = Request.UserHostAddress;
                SqlParameter[] parameters = {
                    new SqlParameter("@ip", ip)
                };
                // A parameterized lookup on the client address; only the first column of the first
                // row is used.
                object result = DBHelper.Instance.ExeScalar(" select id from book_categories where ip=@ip", parameters);
                // ExeScalar gives null when no category row has this IP, which produces "0".
                roomid = result == null ? "0" : result.ToString();
            }
            else
            {
                // Request[...] searches the query string, form, cookies and server variables, in
                // that order.
                roomid = Request["roomid"];
            }
        }
    }
}
