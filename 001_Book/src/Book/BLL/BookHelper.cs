/*
 * Static helpers for the booking pages: writing a row to book_log, formatting a DateTime as the
 * timestamp text that WebExchange writes into dateTime.tz properties, filling drop-down lists with
 * font sizes, font families and categories, reading the isusewelcomeword switch, and turning a
 * booking status into an image tag. BindCat combines three sources: labels read from
 * RoomProperty.xml, category rows from CategoryHelper, and the current user's roles checked
 * through UserHelper.
 */
using Microsoft.VisualBasic;
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.Odbc;

namespace Book.BLL
{
    public class BookHelper
    {
        /// <summary>
        /// Opens a new connection from the "connectionstring" entry on each call and inserts one
        /// book_log row, with both values passed as command parameters rather than joined into the
        /// SQL text.
        /// </summary>
        public static void InsertLog(string contents, string username)
        {
            SqlConnection sqlconn = new SqlConnection(System.Web.Configuration.WebConfigurationManager.ConnectionStrings["connectionstring"].ToString());
            SqlCommand sqlcmd = new SqlCommand();
            sqlcmd.Connection = sqlconn;
            sqlcmd.CommandText = "insert into book_log(contents,username) values(@contents,@username)";
            sqlcmd.Parameters.AddWithValue("@contents", contents);
            sqlcmd.Parameters.AddWithValue("username", username);
            sqlconn.Open();
            sqlcmd.ExecuteNonQuery();
            sqlconn.Close();
        }

        /// <summary>
        /// convert the datetime to outlook format
        /// </summary>
        /// <param name="inDate"></param>
        /// <returns></returns>
        public static string FormatDate(System.DateTime inDate)
        {
            // Shifts the time back eight hours before the result is labeled with Z, so an input of
            // 07:30 comes out as 23:30, and year, month and day follow the shift into the previous
            // day.
            inDate = inDate.AddHours(-8);
            string outdate = "";
            outdate = outdate + inDate.Year + "-";
            // Month, day, hour and minute are padded to two digits by hand, while the year is
            // written as is and the seconds are always :00.000; an hour of 9 and a minute of 5
            // give "09:05:00.000Z", and any seconds in the input are dropped.
            if (inDate.Month < 10)
            {
                outdate = outdate + "0" + inDate.Month + "-";
            }
            else
                outdate = outdate + inDate.Month + "-";
            if (inDate.Day < 10)
            {
                outdate = outdate + "0" + inDate.Day + "T";
            }
            else
                outdate = outdate + inDate.Day + "T";
            if (inDate.Hour < 10)
            {
                outdate = outdate + "0" + inDate.Hour + ":";
            }
            else
                outdate = outdate + inDate.Hour + ":";
            if (inDate.Minute < 10)
            {
                outdate = outdate + "0" + inDate.Minute + ":00.000Z";
            }
            else
                outdate = outdate + inDate.Minute + ":00.000Z";

            return outdate;

        }

        /// <summary>
        /// get config of font size
        /// </summary>
        /// <param name="ddl_fontsize"></param>
        public static void BindFontsize(System.Web.UI.WebControls.DropDownList ddl_fontsize)
        {
            // Adds the even sizes 20, 22, ... 118, which is fifty entries; items are appended, so
            // calling this twice on the same list doubles them.
            for (int i = 20; i < 120; i = i + 2)//字体20-119
            {
                ddl_fontsize.Items.Add(i.ToString());
            }
        }
        public static bool isusewelcomeword
        {
            get
            {
             
                // True only when the isusewelcomeword app setting exists and equals exactly "1"; a
                // missing key, "true", " 1" or any other value gives false.
                if (System.Web.Configuration.WebConfigurationManager.AppSettings["isusewelcomeword"] == null)
                {
                    return false;
                }
                else
                {
                    if (System.Web.Configuration.WebConfigurationManager.AppSettings["isusewelcomeword"].ToString() == "1")
                    {
                        return true;
                    }
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// get config of font family
        /// </summary>
        /// <param name="ddl_fontfamily"></param>
        public static void BindFontFamily(System.Web.UI.WebControls.DropDownList ddl_fontfamily)
        {
            // Items are appended in this fixed order, and each string serves as both the text and
            // the value of its item.
            ddl_fontfamily.Items.Add("微软雅黑");
            ddl_fontfamily.Items.Add("宋体");
            ddl_fontfamily.Items.Add("黑体");
            ddl_fontfamily.Items.Add("新宋体");
            ddl_fontfamily.Items.Add("Verdana");
            ddl_fontfamily.Items.Add("Arial");
            ddl_fontfamily.Items.Add("Courier");
            ddl_fontfamily.Items.Add("汉仪粗宋繁");
            ddl_fontfamily.Items.Add("新宋体");
            ddl_fontfamily.Items.Add("隶书");
            ddl_fontfamily.Items.Add("System");
            ddl_fontfamily.Items.Add("Dotum");
            ddl_fontfamily.Items.Add("Gulim");
            ddl_fontfamily.Items.Add("Tahoma");
        }

        /// <summary>
        /// change book status value to picture
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static string FormatEnum(string status)
        {
            // Statuses map to three images: green for Normal and Pass, yellow for UserUpdate,
            // AdminUpdate and Wait, red for UserCancel, AdminCancel and Deny. The match is
            // case-sensitive, and any other value, including null, returns an empty string so
            // nothing is drawn.
            if (status == "Normal" || status == "Pass")
            {
                // The image path is prefixed with AppHelper.GetAppPath(), and the status text goes
                // into the alt attribute.
                return "<img src=" + AppHelper.GetAppPath() + "images/green.jpg alt=" + status + " border=0px>";
            }
            else if (status == "UserUpdate" || status == "AdminUpdate" || status == "Wait")
            {
                return "<img src=" + AppHelper.GetAppPath() + "images/yellow.jpg alt=" + status + " border=0px>";
            }
            else if (status == "UserCancel" || status == "AdminCancel" || status == "Deny")
            {
                return "<img src=" + AppHelper.GetAppPath() + "images/red.jpg alt=" + status + " border=0px>";
            }
            else
                return "";
           
        }

        /// <summary>
        /// bind the categories key=roomname,value=roomcode
        /// </summary>
        /// <param name="ddl"></param>
        public static void BindCat(ListControl cb, string cattype)
        {
            // The seven labels are read from RoomProperty.xml once per call and reused for every
            // room row.
            DataTable dt = Helper.ReadConfigXml("~/app_data/RoomProperty.xml");
            string haspro = (Helper.ReadConfigValue(dt, "hasproject")).ToString();
            string haspc = (Helper.ReadConfigValue(dt, "haspc")).ToString();
            string hastc = (Helper.ReadConfigValue(dt, "hastc")).ToString();
            string hasvtc = (Helper.ReadConfigValue(dt, "hasvtc")).ToString();
            string num = (Helper.ReadConfigValue(dt, "num")).ToString();
            string prev1 = (Helper.ReadConfigValue(dt, "prev1")).ToString();
            string prev2 = (Helper.ReadConfigValue(dt, "prev2")).ToString();

            string name = "";
            string id = "";
            // Every category row of the given type is added to the list, in the order returned.
            DataSet ds = CategoryHelper.GetCategoryBycattype(cattype);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                ListItem li = new ListItem();
                name = dr["catname"].ToString();
                id = dr["id"].ToString();
                string allowroles = dr["allowroles"].ToString();
                // Only room categories get their assets in the label; other types show the bare
                // name.
                if (cattype == "room")
                {
                    // The label is built as the name, a space, and then the label of each flag
                    // equal to "1" followed by a comma, with the num label joined directly to the
                    // row's num value at the end. For example, a room with the projector and pc
                    // flags and num 12 reads name + " " + haspro + "," + haspc + "," + num + "12".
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
                    asset = asset + num + dr["num"];
                    
                    li.Text = name + asset;
                }
                else
                {
                    li.Text = name;
                }
               
                // Value holds the category id, while Text holds only the display label.
                li.Value = id;
                li.Enabled = false;
                // A row is enabled when allowroles contains "all roles" in any letter case, or
                // when UserHelper.IsInAnyRoles accepts the allowroles text. Otherwise it is still
                // added but disabled, so users see rooms they cannot pick.
                if (allowroles.ToLower().Contains("all roles"))
                {
                    li.Enabled = true;
                    cb.Items.Add(li);
                }
                else if (UserHelper.IsInAnyRoles(allowroles))
                {
                    li.Enabled = true;
                    cb.Items.Add(li);
                }
                else
                {
                    li.Enabled = false;
                    cb.Items.Add(li);
                }
            }
        }
    }
}
