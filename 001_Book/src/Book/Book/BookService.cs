/*
 * Web service methods that return one room's bookings for today. GetBookList answers with the
 * current day's bookings that have not yet ended. GetCurrentBook runs a two-statement batch for
 * the booking in progress and the room's category row, then appends a third table holding the
 * room's asset text built from RoomProperty.xml labels.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Data;

using Book.BLL;


namespace Book.Book
{
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [WebService(Namespace = "http://tempuri.org/")]
    public class BookService : System.Web.Services.WebService
    {

        [WebMethod]
        public DataTable GetBookList(string roomid)
        {//get booking list
            // A roomid that does not parse leaves id at 0.
            int id;
            int.TryParse(roomid, out id);
            string sql = "";

            // Keeps bookings that start on the database server's current date and end later than
            // now, excludes process values '2' and '4', and lists the earliest first. Style 108
            // cut to five characters turns 14:30:00 into "14:30", and status is 'will' before the
            // start and 'current' while the booking runs.
            sql = @" select 
(case when  endtime<GETDATE() then 'passed'
when  begintime>getdate() then 'will'  
 else  'current' end) as status,
convert(char(5),begintime,108) as begintime,
convert(char(5),endtime,108) as endtime,
contactname,contactdept,contacttel,numbers,specialrequire,intro,welcomemessage,fontsize,fontcolor,fontfamily,logo from book_booklist  where   datediff(day,begintime,getdate())=0 and  endtime>getdate()   and process<>'2' and process<>'4'   and roomid=" + id + "  order by begintime asc   ";
            DataTable dt = DBHelper.Instance.ExeDataSet(sql).Tables[0];

            return dt;

        }

        [WebMethod]
        public DataSet GetCurrentBook(string roomid)
        {
            int id;
            int.TryParse(roomid, out id);
            string sql = "";
            // Both SELECTs go in one batch, so the DataSet gets table 0 with the bookings whose
            // range includes the web server's DateTime.Now (both ends inclusive, sent as text) and
            // table 1 with the category row of that id. The ends column keeps the full end time.
            sql = @"  
select 
endtime as ends,
convert(char(5),begintime,108) as begintime,
convert(char(5),endtime,108) as endtime,
contactname,contactdept,contacttel,numbers,specialrequire, welcomemessage,intro,welcomemessage,fontsize,fontcolor,fontfamily,logo
from book_booklist    where  begintime<='" + DateTime.Now + "' and endtime>='" + DateTime.Now + "' and  process<>'2' and process<>'4'     and roomid='" + id + @"'

select * from book_categories where id=" + id + "";
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);

            //add assets name
            DataTable dt = Helper.ReadConfigXml("~/app_data/RoomProperty.xml");
            string haspro = "";
            string haspc = "";
            string hastc = "";
            string hasvtc = "";
            string num = "";
            string prev1 = "";
            string prev2 = "";
            haspro = (Helper.ReadConfigValue(dt, "hasproject")).ToString();
            haspc = (Helper.ReadConfigValue(dt, "haspc")).ToString();
            hastc = (Helper.ReadConfigValue(dt, "hastc")).ToString();
            hasvtc = (Helper.ReadConfigValue(dt, "hasvtc")).ToString();
            num = (Helper.ReadConfigValue(dt, "num")).ToString();
            prev1 = (Helper.ReadConfigValue(dt, "prev1")).ToString();
            prev2 = (Helper.ReadConfigValue(dt, "prev2")).ToString();
            // Requires a category with this id; an unknown id leaves table 1 empty, and Rows[0]
            // then throws.
            DataRow dr = ds.Tables[1].Rows[0];

            // Applies the same flag-to-label rule as BookHelper.BindCat but without the num part,
            // so a room with only a projector gives " " + haspro + ",".
            string asset = " ";
            if (dr["hasprojector"].ToString() == "1")
            {
                asset = asset + haspro + ",";
            }
            if (dr["haspc"].ToString() == "1")
            {
                asset = asset + haspc + ",";
            }
            if (dr["hastc"].ToString() == "1")
            {
                asset = asset + hastc + ",";
            }
            if (dr["hasvtc"].ToString() == "1")
            {
                asset = asset + hasvtc + ",";
            }
            if (dr["prev1"].ToString() == "1")
            {
                asset = asset + prev1 + ",";
            }
            if (dr["prev2"].ToString() == "1")
            {
                asset = asset + prev2 + ",";
            }

            //create new table
            DataTable newdt = new DataTable();
            // A one-column, one-row table with the column named asset becomes ds.Tables[2], so
            // clients read the asset text at index 2.
            DataColumn objNewColumn = new DataColumn();
            objNewColumn.DataType = System.Type.GetType("System.String");
            objNewColumn.ColumnName = "asset";
            objNewColumn.AutoIncrement = false;
            objNewColumn.ReadOnly = false;
            objNewColumn.Unique = false;
            newdt.Columns.Add(objNewColumn);
            newdt.Rows.Add(asset);
            ds.Tables.Add(newdt);
            return ds;
        }
    }
}
