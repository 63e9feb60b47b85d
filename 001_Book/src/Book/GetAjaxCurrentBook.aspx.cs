/*
 * Answers an AJAX call with the booking now running in one room, plus the room's name, flash path
 * and equipment labels, as a one-element JSON array written by hand. The room is chosen by roomid
 * or, when that is empty, by the caller's ip. Equipment labels come from app_data/RoomProperty.xml
 * and are included for each flag set to "1" on the room's book_categories row. With no current
 * booking, the same fields are sent with "0" values and the room name as the welcome message.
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
    public partial class GetAjaxCurrentBook : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            Response.ContentType = "text/plain";

            string id = "0";
            string iploc = "";
            string bookid = "0";
            string bookbegin = "";
            string bookend = "";
            string bookcontact = "";
            string bookcontactdept = "";
            string bookcontactphone = "";
            string bookpersons = "";
            string bookrequire = "";
            string bookintro = "";
            string currentroomname = "";
            string logo = "";
            DataTable Roompropertytable = Helper.ReadConfigXml("~/app_data/RoomProperty.xml");
            // Labels are JavaScript-string-encoded once here because they are later pasted between
            // double quotes in the JSON.
            string hasproject = HttpUtility.JavaScriptStringEncode(Helper.ReadConfigValue(Roompropertytable, "hasproject").ToString());
            string haspc = HttpUtility.JavaScriptStringEncode(Helper.ReadConfigValue(Roompropertytable, "haspc").ToString());
            string hastc = HttpUtility.JavaScriptStringEncode(Helper.ReadConfigValue(Roompropertytable, "hastc").ToString());
            string hasvtc = HttpUtility.JavaScriptStringEncode(Helper.ReadConfigValue(Roompropertytable, "hasvtc").ToString());
            string hasnum = Helper.ReadConfigValue(Roompropertytable, "num").ToString();
            string prev1 = HttpUtility.JavaScriptStringEncode(Helper.ReadConfigValue(Roompropertytable, "prev1").ToString());
            string prev2 = HttpUtility.JavaScriptStringEncode(Helper.ReadConfigValue(Roompropertytable, "prev2").ToString());

            if (string.IsNullOrEmpty(Request["roomid"]))
            {
                iploc = Request.UserHostAddress;
                // An address with no ip match falls back to 0. Quotes in the address are doubled
                // before it enters SQL.
                id = (DBHelper.Instance.ExeScalar(" select id from book_categories where ip='" + (iploc ?? "").Replace("'", "''") + "'") ?? "0").ToString();
            }
            else
            {
                int roomid;
                // A non-numeric roomid parses to 0, which matches no room.
                int.TryParse(Request["roomid"], out roomid);
                id = roomid.ToString();
            }

            string flash = "";
            // One batch returns two result sets. The first holds book_cache rows whose range
            // contains the current time; the second holds the room's category row. DateTime.Now is
            // turned into text with the server's culture and compared as a literal. CONVERT style
            // 108 gives hh:mi:ss.
            string strsql = @" 


SELECT   id,  endtime as ends,
           CONVERT(char(10), begintime, 108) AS begintime1, 
           CONVERT(char(10), endtime, 108) AS endtime1, 
           location AS contactname, 
           '' AS contactdept, 
           '--' AS contacttel, 
           '--' AS numbers,
           '--' AS specialrequire,
           subject AS intro,
           '--' AS welcomemessage,
           '--' AS logo
FROM         dbo.book_cache
WHERE          begintime<='" + DateTime.Now + "' and endtime>='" + DateTime.Now + "'      and roomid='" + id + "'" +
"\r\n\r\nselect * from book_categories where id=" + id;
            DataSet ds = DBHelper.Instance.ExeDataSet(strsql);
            string asset = " ";
            if (ds.Tables[1].Rows.Count > 0)
            {
                DataRow dr1 = ds.Tables[1].Rows[0];
                // Every "~/" is removed from the flash path and "../" is put in front, so
                // "~/media/a.swf" becomes "../media/a.swf".
                flash = HttpUtility.JavaScriptStringEncode("../" + ds.Tables[1].Rows[0]["flash"].ToString().Replace("~/", ""));
                currentroomname = HttpUtility.JavaScriptStringEncode(ds.Tables[1].Rows[0]["catname"].ToString());
                // asset starts with a single space, and each enabled label is added followed by a
                // comma. With projector and PC enabled, it reads " projectorlabel,pclabel,".
                if (dr1["hasprojector"].ToString() == "1")
                {
                    asset = asset + hasproject + ",";
                }
                if (dr1["haspc"].ToString() == "1")
                {
                    asset = asset + haspc + ",";
                }
                if (dr1["hastc"].ToString() == "1")
                {
                    asset = asset + hastc + ",";
                }
                if (dr1["hasvtc"].ToString() == "1")
                {
                    asset = asset + hasvtc + ",";
                }
                if (dr1["prev1"].ToString() == "1")
                {
                    asset = asset + prev1 + ",";
                }
                if (dr1["prev2"].ToString() == "1")
                {

                    asset = asset + prev2 + ",";
                }

            }

            // Only the first current booking is used. The query has no ORDER BY, so when bookings
            // overlap, which row comes first is not fixed.
            if (ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                // ends is parsed and reformatted as MM/dd/yyyy HH:mm:ss. In a .NET custom format,
                // "/" is the current culture's date separator.
                string bookends = DateTime.Parse(dr["ends"].ToString()).ToString("MM/dd/yyyy HH:mm:ss");
                bookbegin = HttpUtility.JavaScriptStringEncode(dr["begintime1"].ToString());
                bookend = HttpUtility.JavaScriptStringEncode(dr["endtime1"].ToString());
                bookcontact = HttpUtility.JavaScriptStringEncode(dr["contactname"].ToString());
                bookcontactdept = HttpUtility.JavaScriptStringEncode(dr["contactdept"].ToString());
                bookcontactphone = HttpUtility.JavaScriptStringEncode(dr["contacttel"].ToString());
                bookpersons = HttpUtility.JavaScriptStringEncode(dr["numbers"].ToString());
                bookrequire = HttpUtility.JavaScriptStringEncode(dr["specialrequire"].ToString());
                string welcomemessage = HttpUtility.JavaScriptStringEncode(dr["welcomemessage"].ToString());
                bookintro = HttpUtility.JavaScriptStringEncode(dr["intro"].ToString());
                logo = dr["logo"].ToString();
                bookid = HttpUtility.JavaScriptStringEncode(dr["id"].ToString());
                // Fields are joined into JSON by hand, so every value must already be encoded. The
                // numbers value gets an extra space before its closing quote.
                string strjson = "[{";
                strjson = strjson + " \"ends\":\"" + bookends + "\",";
                strjson = strjson + " \"begintime\":\"" + bookbegin + "\",";
                strjson = strjson + " \"endtime\":\"" + bookend + "\",";
                strjson = strjson + " \"contactname\":\"" + bookcontact + "\", ";
                strjson = strjson + " \"contactdept\":\"" + bookcontactdept + "\", ";
                strjson = strjson + " \"contacttel\":\"" + bookcontactphone + "\", ";
                strjson = strjson + " \"numbers\":\"" + bookpersons + " \",";
                strjson = strjson + " \"specialrequire\":\"" + bookrequire + "\", ";
              
                strjson = strjson + " \"intro\":\"" + bookintro + "\",";
                strjson = strjson + " \"welcomemessage\":\"" + welcomemessage + "\", ";
               
                strjson = strjson + " \"asset\":\"" + asset + "\", ";
                strjson = strjson + " \"currentroomname\":\"" + currentroomname + "\", ";
                strjson = strjson + " \"flash\":\"" + flash + "\", ";
                strjson = strjson + " \"bookid\":\"" + bookid + "\"";
                strjson = strjson + "}]";

                Response.Write(strjson);
            }
            else
            {
                // In the idle reply every booking field is "0" and bookid stays "0". Room name,
                // asset and flash still come from the category row when that row exists.
                string strjson = "[{";
                strjson = strjson + " \"ends\":\"" + 0 + "\",";
                strjson = strjson + " \"begintime\":\"" + 0 + "\",";
                strjson = strjson + " \"endtime\":\"" + 0 + "\",";
                strjson = strjson + " \"contactname\":\"" + 0 + "\", ";
                strjson = strjson + " \"contactdept\":\"" + 0 + "\", ";
                strjson = strjson + " \"contacttel\":\"" + 0 + "\", ";
                strjson = strjson + " \"numbers\":\"" + 0 + " \",";
                strjson = strjson + " \"specialrequire\":\"" + 0 + "\", ";
                strjson = strjson + " \"intro\":\"" + 0 + "\",";
                strjson = strjson + " \"welcomemessage\":\"" + currentroomname + "\", ";
                
                strjson = strjson + " \"asset\":\"" + asset + "\", ";
                strjson = strjson + " \"currentroomname\":\"" + currentroomname + "\", ";
                strjson = strjson + " \"flash\":\"" + flash + "\", ";
                strjson = strjson + " \"bookid\":\"" + bookid + "\"";
                strjson = strjson + "}]";

                Response.Write(strjson);
            }
        }
    }
}
