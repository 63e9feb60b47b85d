/*
 * Data-access helpers for the book_categories table. Two insert overloads add a category row
 * through parameterised SQL and then call Helper.Refresh with the book_categories_ prefix. A
 * lookup returns every category of one cattype, ordered by orderid. The overloads differ only in
 * whether hasprojector, haspc, hastc, hasvtc, num, prev1 and prev2 are written; the shorter one
 * leaves those columns out of the insert. The room and calendar pages read their room lists
 * through GetCategoryBycattype.
 */
using System.Data;

namespace Book.BLL
{
    /// <summary>
    /// Stateless static helper; every method goes through DBHelper.Instance.
    /// </summary>
    public class CategoryHelper
    {
        /// <summary>
        /// 为后台提供方法：增加Categories信息
        /// </summary>
        /// <param name="catname"></param>
        /// <param name="orderid"></param>
        /// <param name="roles"></param>
        /// <param name="cattype"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="domain"></param>
        /// <param name="url"></param>
        public static void InsertCategory(string catname, string orderid, string roles, string cattype,
             string username, string password, string domain, string url)
        {
            // Each placeholder in the values list must have a same-named SqlParameter below, or
            // the command fails when executed.
            string _sql = @" insert into book_categories (catname,orderid,allowroles,cattype,username,password,domain,url)
            values(@catname,@orderid,@allowroles,@cattype,@username,@password,@domain,@url) ";
            // orderid arrives as text and is parsed with int.Parse while the array is built, so an
            // empty or non-numeric value throws FormatException before any SQL runs.
            System.Data.SqlClient.SqlParameter[] paras ={
                                                 new System.Data.SqlClient.SqlParameter("@catname",catname),
                                                 new System.Data.SqlClient.SqlParameter("@orderid",int.Parse(orderid)),
                                                new System.Data.SqlClient.SqlParameter("@allowroles",roles),
                                                   new System.Data.SqlClient.SqlParameter("@cattype", cattype),
                                                   new System.Data.SqlClient.SqlParameter("@username", username),
                                                   new System.Data.SqlClient.SqlParameter("@password", password),
                                                   new System.Data.SqlClient.SqlParameter("@domain", domain),
                                                    new System.Data.SqlClient.SqlParameter("@url", url),
                                               };
            // Refresh runs only after the insert returns; if ExeNonquery throws, the refresh is
            // skipped.
            DBHelper.Instance.ExeNonquery(_sql, paras);
            Helper.Refresh("book_categories_");
        }
        /// <summary>
        /// 为后台提供方法：增加Categories信息
        /// </summary>
        /// <param name="catname"></param>
        /// <param name="orderid"></param>
        /// <param name="roles"></param>
        /// <param name="cattype"></param>
        /// <param name="hasprojector"></param>
        /// <param name="haspc"></param>
        /// <param name="hastc"></param>
        /// <param name="hasvtc"></param>
        /// <param name="num"></param>
        /// <param name="prev1"></param>
        /// <param name="prev2"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="domain"></param>
        /// <param name="url"></param>
        public static void InsertCategory(string catname, string orderid, string roles, string cattype,
            string hasprojector, string haspc, string hastc, string hasvtc, int num, string prev1, string prev2,
             string username, string password, string domain, string url)
        {
            // Same insert as the shorter overload, with seven extra columns; num is already an
            // int, while the four has* values are passed as strings.
            string _sql = @" insert into book_categories (catname,orderid,allowroles,cattype,hasprojector,haspc,hastc,hasvtc,num,prev1, prev2,username,password,domain,url)
            values(@catname,@orderid,@allowroles,@cattype,@hasprojector,@haspc,@hastc,@hasvtc,@num,@prev1,@prev2,@username,@password,@domain,@url) ";
            // orderid is parsed here too, so bad text fails before the insert just as in the
            // shorter overload.
            System.Data.SqlClient.SqlParameter[] paras ={
                                                 new System.Data.SqlClient.SqlParameter("@catname",catname),
                                                 new System.Data.SqlClient.SqlParameter("@orderid",int.Parse(orderid)),
                                                 new System.Data.SqlClient.SqlParameter("@allowroles",roles),
                                                   new System.Data.SqlClient.SqlParameter("@cattype", cattype),
                                                   new System.Data.SqlClient.SqlParameter("@hasprojector",hasprojector),
                                                   new System.Data.SqlClient.SqlParameter("@haspc", haspc),
                                                   new System.Data.SqlClient.SqlParameter("@hastc", hastc),
                                                   new System.Data.SqlClient.SqlParameter("@hasvtc", hasvtc),
                                                   new System.Data.SqlClient.SqlParameter("@num", num),
                                                   new System.Data.SqlClient.SqlParameter("@prev1", prev1),
                                                   new System.Data.SqlClient.SqlParameter("@prev2", prev2),
                                                    new System.Data.SqlClient.SqlParameter("@username", username),
                                                   new System.Data.SqlClient.SqlParameter("@password", password),
                                                   new System.Data.SqlClient.SqlParameter("@domain", domain),
                                                    new System.Data.SqlClient.SqlParameter("@url", url),
                                               };
            DBHelper.Instance.ExeNonquery(_sql, paras);
            // Called after the insert, as in the other overload, so readers that go through the
            // book_categories_ prefix are refreshed after the new row exists.
            Helper.Refresh("book_categories_");
        }
        public static DataSet GetCategoryBycattype(string cattype)
        {
            // cattype becomes a quoted literal with each single quote doubled, and null is treated
            // as an empty string, so null and "" both query cattype=''. For example, O'Neil
            // becomes 'O''Neil'. Rows come back in ascending orderid, so the first row is the
            // lowest orderid.
            return DBHelper.Instance.ExeDataSet(" select   * from book_categories where cattype='" + (cattype ?? "").Replace("'", "''") + "'   order by orderid asc   ");
        }
    }
}
