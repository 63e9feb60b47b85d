/*
 * Lists today's bookings for one room, with start and end times, contact name, department and
 * intro. The room comes from the roomid request value when present, otherwise from the
 * book_categories row whose ip column equals the caller's address, and room 0 when none matches.
 * Rows with process 2 or 4 are left out.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;

namespace Book.Wap
{
    public partial class search : System.Web.UI.Page
    {
        protected Repeater rpt_list;

        protected void Page_Load(object sender, EventArgs e)
        {
            string ip = "";
            string roomid = "0";
            if (string.IsNullOrEmpty(Request["roomid"]))
            {
                ip = Request.UserHostAddress;

                object id = DBHelper.Instance.ExeScalar(" select id from book_categories where ip='" + ip + "'");
                roomid = id == null ? "0" : id.ToString();
            }
            else {
                int roomidValue;
                // A non-numeric roomid parses to 0, so only an integer reaches the SQL text.
                int.TryParse(Request["roomid"], out roomidValue);
                roomid = roomidValue.ToString();
            }
            // Style 108 gives hh:mi:ss and char(5) keeps hh:mi; datediff(day, begintime,
            // getdate())=0 keeps rows that begin on the server's current date.
            string _sql = @" select  convert(char(5),begintime,108) as begintime,
convert(char(5),endtime,108) as endtime,contactname,contactdept ,intro  from book_booklist  where   datediff(day,begintime,getdate())=0     and process<>'2' and process<>'4'   and roomid=" + roomid + "  order by begintime asc   ";
            DataTable dt = DBHelper.Instance.ExeDataSet(_sql).Tables[0];
            rpt_list.DataSource = dt;
            rpt_list.DataBind();
        }
    }
}
