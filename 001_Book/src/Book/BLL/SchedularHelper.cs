/*
 * Reads and writes book_schedular rows for one user id. Both GetLogData overloads fetch through
 * Helper.GetSession with a key, and every write method calls Helper.RefreshSession(key) after
 * running its SQL. GetSchedularCount and GetSchedularData go straight to DBHelper and look only at
 * rows with ispop=1. DateTime values enter the SQL text through their default ToString.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
namespace Book.BLL
{
    public class SchedularHelper 
    {
        /// <summary>
        /// Public, static and mutable; it is the session key for GetLogData(uid) and the argument
        /// to every RefreshSession call here.
        /// </summary>
        public static string key = "myoutlook_";

        /// <summary>
        /// 备忘录
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public static DataSet GetLogData(int uid)
        {
            string _sql = " select * from book_schedular where uid=" + uid;
            return (DataSet)Helper.GetSession(key, _sql);
        }

        public static DataSet GetLogData(int uid, DateTime dt)
        {
            // The window runs from four days before dt to four days after. For dt at noon on day
            // 10, a row needs begintime at or after noon on day 6 and endtime at or before noon on
            // day 14.
            DateTime fourDaysAgo = dt.AddDays(-4);
            DateTime fourDaysLater = dt.AddDays(4);
            string _sql = " select * from book_schedular where uid=" + uid + " and begintime>='" + fourDaysAgo + "' and endtime<='" + fourDaysLater + "' ";
            // This overload's key is "mate_" + uid + "myoutlook_", e.g. mate_7myoutlook_ for uid
            // 7, which differs from the key passed to RefreshSession.
            return (DataSet)Helper.GetSession("mate_" + uid + key, _sql);
        }

        public static void DeleteLogData(int id, int uid)
        {
            string _sql = " delete from book_schedular  where id=" + id + " and uid=" + uid;
            DBHelper.Instance.ExeNonquery(_sql);
            Helper.RefreshSession(key);
        }

        public static void UpdateLogDateData(int id, DateTime start, DateTime end, int uid)
        {
            string _sql = " update book_schedular set begintime='" + start + "' , endtime='" + end + "' where id=" + id + " and uid=" + uid;
            DBHelper.Instance.ExeNonquery(_sql);
            Helper.RefreshSession(key);
        }

        public static void UpdateLogContentsData(int id, string contents, int uid)
        {

            string _sql = " update book_schedular set title=@title where id=" + id + " and uid=" + uid;
            // A null contents value writes SQL NULL to title.
            SqlParameter[] paras = { new SqlParameter("@title", (object)contents ?? DBNull.Value) };
            DBHelper.Instance.ExeNonquery(_sql, paras);
            Helper.RefreshSession(key);
        }

        public static void InsertLogData(string name, DateTime starttime, DateTime endtime, int uid)
        {
            string _sql = "insert into book_schedular(title,begintime,endtime,uid) values(@title,'" + starttime + "','" + endtime + "','" + uid + "')";
            // A null name is stored as an empty string, not as NULL as in UpdateLogContentsData.
            SqlParameter[] paras = { new SqlParameter("@title", (object)name ?? "") };
            DBHelper.Instance.ExeNonquery(_sql, paras);
            Helper.RefreshSession(key);
        }

        public static int GetSchedularCount(int uid, DateTime begin, DateTime end)
        {
            // NOT(end <= begin OR start >= end) keeps any row that overlaps the window. A 9:00 to
            // 10:00 row matches a 9:30 to 11:00 window, but not a window that starts at 10:00.
            string sql = "select count(*) from book_schedular where (uid=" + uid + ") and (ispop=1) and  NOT (([endtime] <= '" + begin + "') OR ([begintime] >= '" + end + "'))";
            // The scalar goes through ToString and int.Parse, so a null result would throw rather
            // than return 0.
            return int.Parse(DBHelper.Instance.ExeScalar(sql).ToString());
        }

        public static DataSet GetSchedularData(int uid, DateTime begin, DateTime end)
        {
            string sql = "select *  from book_schedular where (uid=" + uid + ") and (ispop=1) and  NOT (([endtime] <= '" + begin + "') OR ([begintime] >= '" + end + "'))";
            return DBHelper.Instance.ExeDataSet(sql);
        }
    }
}
