/*
 * Answers an AJAX call with the bookings in one room that start today and have not yet ended, as
 * JSON text sorted by start time. The room comes from the roomid query value or, when that value
 * is empty, from the book_categories row whose ip matches the caller's address.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Book
{
    public partial class GetAjaxBookList : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            Response.ContentType = "text/plain";
            
            string iploc = "";
            string id = "0";

            if (string.IsNullOrEmpty (Request["roomid"]))
            {
                iploc = Request.UserHostAddress;
                // No matching ip gives 0 through the null fallback. Single quotes are doubled
                // before the address enters the SQL literal.
                id = (DBHelper.Instance.ExeScalar(" select id from book_categories where ip='" + (iploc ?? "").Replace("'", "''") + "'") ?? "0").ToString();
            }
            else
            {
                int roomid;
                int.TryParse(Request["roomid"], out roomid);
                id = roomid.ToString();
            }

            string strsql = @"


select  convert(char(5),begintime,108) as begintime,
convert(char(5),endtime,108) as endtime,'' as contactname,'' as contactdept ,subject as intro  from v_booklist  where   datediff(day,begintime,getdate())=0 and  endtime>getdate()      and roomid=" + id + "  order by begintime asc   ";

            DataTable dt = DBHelper.Instance.ExeDataSet(strsql).Tables[0];

            Response.Write(JsonHelper.DateTableToJson(dt));
        }
    }
}
