/*
 * Static helpers for a booking site. They read the signed-in user's name, format dates, and load
 * per-category XML settings from app_data. They also read and write the book_categories,
 * book_booklist and book_schedular tables through DBHelper.Instance. The book_schedular writers
 * send the change and a select in one batch, so the first table returned holds the user's rows
 * after the change. Booking removal only changes status, and GetBooklistByUid hides rows whose
 * status is '2' or '4'.
 */
using System;
using System.IO;
using System.Runtime;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Sylarex.GalvatraDAL;

namespace Sylarex.Book
{
    public class BookHelper
    {
        public static string GetUserName()
        {
            string un = System.Web.HttpContext.Current.User.Identity.Name;

            if (un.Contains(@"\"))
            {
                return un.Split('\\')[1];
            }
            else
            {
                return un;
            }
        }
        /// <summary>
        /// Subtracts a fixed 8 hours, whatever inDate.Kind or the machine's zone is. Month, day,
        /// hour and minute are zero-padded to two digits, and the seconds are always written as
        /// 00.000. Example: 2011-10-03 03:07:45 becomes 2011-10-02 19:07 and then
        /// "2011-10-02T19:07:00.000Z".
        /// </summary>
        public static string FormatDate(DateTime inDate)
        {
            inDate = inDate.AddHours(-8);
            //2011-10-02T10:36:08.000Z   ///8个小时的差值
            string sdate = "";
            sdate += inDate.Year + "-";
            if (inDate.Month < 10)
                sdate += "0" + inDate.Month + "-";
            else sdate += inDate.Month + "-";
            if (inDate.Day < 10)
                sdate += "0" + inDate.Day + "T";
            else sdate += inDate.Day + "T";
            if (inDate.Hour < 10)
                sdate += "0" + inDate.Hour + ":";
            else sdate += inDate.Hour + ":";
            if (inDate.Minute < 10)
                sdate += "0" + inDate.Minute + ":00.000Z";
            else sdate += inDate.Minute + ":00.000Z";
            return sdate;
        }
        /// <summary>
        /// The body is empty, so the list control is left as it was passed in.
        /// </summary>
        public static void BindCat(ListControl cb, string cattype)
        {

        }
        #region 房间设备的配置
        public static DataSet GetConfig(string cattype)
        {
            // The full path is normalised to end in exactly one separator. This means the prefix
            // check below cannot match a sibling folder such as "app_data2".
            string basepath = Path.GetFullPath(HttpContext.Current.Server.MapPath("~/app_data/"))
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // cattype is used as a file name. Path.GetFullPath resolves any ".." segments, so the
            // check below sees the real target.
            string filepath = Path.GetFullPath(Path.Combine(basepath, cattype + ".xml"));
            // A cattype whose resolved file lies outside app_data, such as "..\web", returns null
            // without reading anything.
            if (!filepath.StartsWith(basepath, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            DataSet ds = new DataSet();
            // A missing file makes ReadXml throw rather than return null.
            ds.ReadXml(filepath);
            // XML that yields no tables also gives null, so callers must handle null for both a
            // rejected path and an empty file.
            if (ds.Tables.Count > 0)
            {
                return ds;
            }
            else
                return null;
        }
        #endregion
        #region 取得预定的地点
        /// <summary>
        /// 取得预定的地点列表
        /// </summary>
        /// <param name="cattype">auditroom地点预约 pc电脑设备预约 projector投影设备预约 </param>
        /// <returns></returns>
        public static DataSet BookcategoriesGet(string cattype)
        {
            string sql = " select  * from book_categories where cattype=@cattype   order by orderid asc   ";
            // A null cattype is sent as an empty string, so the query matches only rows whose
            // cattype is empty. Rows come back in ascending orderid.
            SqlParameter[] prams ={ new SqlParameter("@cattype", cattype ?? string.Empty) };
            return DBHelper.Instance.ExeDataSet(sql, prams);
        }
        #endregion
        #region 删除 地点
        public static void BookcategoryDelete(int id)
        {
            // Removes the row itself, even though inserts keep an isdelete column. id is an int,
            // so its decimal form is appended: 12 gives "where id=12".
            DBHelper.Instance.ExeNonquery(@"  delete  from  book_categories where id=" + id);
        }
        #endregion

        #region 新增地点
        public static void BookcategoryInsert(string catname, int orderid, string allowroles, string cattype,
            string url, string username, string password, string domain)
        {
            // isdelete is always written as 0. Parameters are bound by name, so their order in the
            // array need not follow the column list.
            string sql = @" insert into book_categories (catname,orderid,allowroles,cattype,isdelete,url,username,password,domain)
          values(@catname,@orderid,@allowroles,@cattype,0,@url,@username,@password,@domain) ";
            SqlParameter[] prams ={ new SqlParameter("@catname", catname),
            new SqlParameter("@allowroles", allowroles),
            new SqlParameter("@orderid", orderid),
            new SqlParameter("@cattype", cattype),
            new SqlParameter("@url", url),
            new SqlParameter("@username", username),
            new SqlParameter("@password", password),
            new SqlParameter("@domain", domain)};
            DBHelper.Instance.ExeNonquery(sql, prams);
        }
        #endregion
        #region 更改 地点
        public static void BookcategoryUpdate(int id, string catname, string allowroles, int orderid,
            string url, string username, string password, string domain)
        {
            // Leaves cattype and isdelete as they were.
            string sql = " update book_categories set catname=@catname,allowroles=@allowroles, orderid=@orderid,url=@url,username=@username,password=@password,domain=@domain where id=@id";
            SqlParameter[] prams ={ 
             new SqlParameter("@catname", catname),
            new SqlParameter("@allowroles", allowroles),
            new SqlParameter("@orderid", orderid),
            new SqlParameter("@id", id),
             new SqlParameter("@url", url),
            new SqlParameter("@username", username),
            new SqlParameter("@password", password),
            new SqlParameter("@domain", domain)
            };
            DBHelper.Instance.ExeNonquery(sql, prams);
        }
        #endregion

        #region 保存日志
        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="username"></param>
        public static void InsertLog(string contents, string username)
        {
        }
        #endregion
        #region 插入正常的预约记录
        /// <summary>
        /// Every value except userid is passed as a string, so dates and times are stored in
        /// whatever text form the caller supplies.
        /// </summary>
        public static void InsertBooklist(string username, string createdate, string bookdate, string begintime, string endtime,
            string contactname, string contactdept, string contacttel, string contactemail, string numbers, string intro,
            string roomname, string roomid, string pcname, string pcid, string projectorname, string projectorid, string others1, string others2, string cc, string specialrequire,
            string process, string status, string guid, int userid)
        {
            string sql = @"
insert into book_booklist(username,createdate,bookdate,begintime,endtime,
contactname, contactdept,  contacttel, contactemail, numbers,intro,
roomname,roomid,pcname,pcid,projectorname,projectorid,others1,others2,cc,specialrequire,
process,status,guid,userid
)
values
(
@username,@createdate,@bookdate,@begintime,@endtime,
@contactname, @contactdept,  @contacttel, @contactemail, @numbers,@intro,
@roomname,@roomid,@pcname,@pcid,@projectorname,@projectorid,@others1,@others2,@cc,@specialrequire,
@process,@status,@guid,@userid)

 

";
            // Binding is by name, which is why @contactemail coming before @contacttel here does
            // not matter.
            SqlParameter[] param ={   
            new SqlParameter("@username", username),
new SqlParameter("@createdate", createdate),
new SqlParameter("@bookdate", bookdate),
new SqlParameter("@begintime", begintime),
new SqlParameter("@endtime", endtime),
new SqlParameter("@contactname", contactname),
new SqlParameter("@contactdept", contactdept),
new SqlParameter("@contactemail", contactemail),
new SqlParameter("@contacttel", contacttel),
new SqlParameter("@numbers", numbers),
new SqlParameter("@intro", intro),
new SqlParameter("@roomname", roomname),
new SqlParameter("@roomid", roomid),
new SqlParameter("@pcname", pcname),
new SqlParameter("@pcid", pcid),
new SqlParameter("@projectorname", projectorname),
new SqlParameter("@projectorid", projectorid),
new SqlParameter("@others1", others1),
new SqlParameter("@others2", others2),
new SqlParameter("@cc", cc),
new SqlParameter("@specialrequire", specialrequire),
new SqlParameter("@process", process),
new SqlParameter("@status", status),
new SqlParameter("@guid", guid),
new SqlParameter("@userid", userid)
            };

            DBHelper.Instance.ExeNonquery(sql, param);
        }
        #endregion

        #region 更改预约信息
        public static void UpdateBooklist(int id, string bookdate, string begintime, string endtime,
            string contactname, string contactdept, string contacttel, string contactemail, string numbers, string intro,
            string roomname, string roomid, string pcname, string pcid, string projectorname, string projectorid, string others1, string others2, string cc, string specialrequire,
            string status)
        {
            // username, createdate, process, guid and userid are not changed by this update.
            string sql = @"
update  book_booklist
set bookdate=@bookdate,
begintime=@begintime,
endtime=@endtime,
contactname=@contactname,
contactdept=@contactdept, 
contacttel=@contacttel,
contactemail=@contactemail,
numbers=@numbers,
intro=@intro,
roomname=@roomname,
roomid=@roomid,
pcname=@pcname,
pcid=@pcid,
projectorname=@projectorname,
projectorid=@projectorid,
others1=@others1,
others2=@others2,
cc=@cc,
specialrequire=@specialrequire,
status=@status
where id=@id

";
            SqlParameter[] param ={   
           
new SqlParameter("@id", id),
new SqlParameter("@bookdate", bookdate),
new SqlParameter("@begintime", begintime),
new SqlParameter("@endtime", endtime),
new SqlParameter("@contactname", contactname),
new SqlParameter("@contactdept", contactdept),
new SqlParameter("@contactemail", contactemail),
new SqlParameter("@contacttel", contacttel),
new SqlParameter("@numbers", numbers),
new SqlParameter("@intro", intro),
new SqlParameter("@roomname", roomname),
new SqlParameter("@roomid", roomid),
new SqlParameter("@pcname", pcname),
new SqlParameter("@pcid", pcid),
new SqlParameter("@projectorname", projectorname),
new SqlParameter("@projectorid", projectorid),
new SqlParameter("@others1", others1),
new SqlParameter("@others2", others2),
new SqlParameter("@cc", cc),
new SqlParameter("@specialrequire", specialrequire),

new SqlParameter("@status", status)
            };

            DBHelper.Instance.ExeNonquery(sql, param);
        }
        #endregion






        #region 取得预约列表
        public static DataSet GetBooklist()
        {

            // Returns every booking whatever its status, newest id first.
            string sql = " select * from book_booklist  order by id desc ";


            return DBHelper.Instance.ExeDataSet(sql);
        }
        #endregion

        #region 删除预约
        public static void DeleteBooklist(int id, string status)
        {
            SqlParameter[] prams ={ new SqlParameter("@status", status) };
            // The row is kept, and only its status is set to the value given. If that value is '2'
            // or '4', GetBooklistByUid will no longer return the row.
            DBHelper.Instance.ExeNonquery(" update book_booklist set status=@status where id=" + id, prams);
        }
        #endregion
        #region
        public static DataSet GetBooklistById(int id)
        {

            // The result may hold zero rows if no booking has that id.
            return DBHelper.Instance.ExeDataSet(" select * from book_booklist where id=" + id + " order by id desc");
        }
        #endregion
        #region 取得所有预定
        public static DataSet GetBooklistByUid(string uid)
        {
            // "0" selects bookings of all users. Any other value filters on the username column,
            // not on userid. A null uid is sent as an empty string.
            if (uid == "0")
            {
                return DBHelper.Instance.ExeDataSet(" select * from  book_booklist  where status<>'2' and status<>'4' order by id desc");
            }
            else
            {
                SqlParameter[] prams ={ new SqlParameter("@username", uid ?? string.Empty) };
                return DBHelper.Instance.ExeDataSet(" select * from  book_booklist where username=@username and status<>'2' and status<>'4' order by id desc", prams);
            }
        }
        #endregion




        public static void DelData(string id, int userId, DateTime begin)
        {

            // The row is removed only if both its id and its uid match, so an id that belongs to
            // another userId deletes nothing.
            string sql = "  delete from book_schedular where uid=@uid and id=@id ; ";
            SqlParameter[] prams ={
             new SqlParameter("@id",id),
             new SqlParameter("@uid",userId)
            };
            DBHelper.Instance.ExeNonquery(sql, prams);

        }


        /// <summary>
        /// 更改时间范围
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="uid"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DataTable UpdateDateTime(DateTime begin, DateTime end, string uid, string id)
        {
            // The batch updates the row, then reselects the user's entries that begin after one
            // day before the new begin. Example: a begin of 2011-10-05 09:00 gives a cutoff of
            // '2011-10-04 09:00:00'.
            string sql = " update book_schedular set begintime=@begintime,endtime=@endtime   where uid=@uid and id=@id   ;  select * from book_schedular  where uid=@uid and begintime>'" + begin.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss") + "' ";
            SqlParameter[] prams ={
             new SqlParameter("@begintime",begin.ToString("yyyy-MM-dd HH:mm:ss")),
             new SqlParameter("@endtime",end.ToString("yyyy-MM-dd HH:mm:ss")),
             new SqlParameter("@uid",uid),
             new SqlParameter("@id",id)
            };
            DataSet ds = DBHelper.Instance.ExeDataSet(sql, prams);
            // Unlike the other scheduler writers, this one also stores the reselected table in the
            // session under "mycld".
            HttpContext.Current.Session["mycld"] = ds.Tables[0];
            return ds.Tables[0];
        }
        public static DataTable UpdateData(DateTime begin, DateTime end, string uid, string title, string id)
        {
            // Same batch as UpdateDateTime, but it also sets title and does not touch the session.
            string sql = " update book_schedular set begintime=@begintime,endtime=@endtime ,title=@title where uid=@uid and id=@id ;   select * from book_schedular  where uid=@uid and begintime>'" + begin.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss") + "' ";
            SqlParameter[] prams ={
             new SqlParameter("@begintime",begin.ToString("yyyy-MM-dd HH:mm:ss")),
             new SqlParameter("@endtime",end.ToString("yyyy-MM-dd HH:mm:ss")),
             new SqlParameter("@uid",uid),
              new SqlParameter("@title",title),
             new SqlParameter("@id",id)
            };
            DataSet ds = DBHelper.Instance.ExeDataSet(sql, prams);
            return ds.Tables[0];
        }

        public static DataTable InsertData(DateTime begin, DateTime end, string uid, string title)
        {
            // The reselect window here reaches back 10 days: a begin of 2011-10-15 08:00 gives a
            // cutoff of '2011-10-05 08:00:00'.
            string sql = " insert into book_schedular(begintime,endtime,uid,title) values(@begintime,@endtime,@uid,@title)  ; select * from book_schedular  where uid=@uid and begintime>'" + begin.AddDays(-10).ToString("yyyy-MM-dd HH:mm:ss") + "' ";
            SqlParameter[] prams ={
             new SqlParameter("@begintime",begin.ToString("yyyy-MM-dd HH:mm:ss")),
             new SqlParameter("@endtime",end.ToString("yyyy-MM-dd HH:mm:ss")),
             new SqlParameter("@uid",uid),
             new SqlParameter("@title",title)
            };
            DataSet ds = DBHelper.Instance.ExeDataSet(sql, prams);
            return ds.Tables[0];
        }

        public static DataTable GetData(string dt, string uid)
        {
            // DateTime.Parse reads dt with the current culture and throws on unparseable text. The
            // parsed value is rewritten in the same pattern the writers use. The comparison is
            // strict, so a row whose begintime equals dt is left out.
            string sql = " select * from book_schedular  where uid=@uid and begintime>'" + DateTime.Parse(dt).ToString("yyyy-MM-dd HH:mm:ss") + "' ";
            SqlParameter[] prams ={ new SqlParameter("@uid", uid) };
            DataSet ds = DBHelper.Instance.ExeDataSet(sql, prams);
            return ds.Tables[0];
        }


    }
}
