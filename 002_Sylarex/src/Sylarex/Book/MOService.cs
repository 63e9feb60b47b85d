/*
 * Refreshes the book_cache table from remote calendars. For each place row in book_categories
 * whose url starts with http, it opens a session with that row's username, password and domain,
 * sends a WebDAV search written as SQL text, and reads the multistatus XML reply. The place's
 * cached rows are deleted only after the search has returned, and then one row is inserted for
 * each event found.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Sylarex.GalvatraDAL;

namespace Sylarex.Book
{
    public class MOService
    {
        /// <summary>
        /// Copies the calendar of every place with a calendar (http) url into book_cache, replacing that
        /// place's earlier rows. The calendars are read from two days before now on. A row's id is the booking id
        /// that names the site's item ("6.eml" is booking 6); an item named otherwise gets 0.
        /// </summary>
        public static void WriteCalendarToDb()
        {
            DataTable places = DBHelper.Instance.ExeDataSet(" select * from book_categories where url like 'http%' ").Tables[0];
            foreach (DataRow place in places.Rows)
            {
                string url = place["url"].ToString();
                WebDavSession session = WebDavSession.GetSession(OLUser.GetUser(place["username"].ToString(), place["password"].ToString(), place["domain"].ToString()), url);
                // The lower bound is local time two days back, written as "yyyy/MM/dd HH:mm:ss"
                // inside the query. The place's url is both the search target and the FROM scope.
                XmlDocument result = new WebExchange(session).SearchItems("<?xml version=\"1.0\"?><D:searchrequest xmlns:D=\"DAV:\"><D:sql>"
                    + " SELECT \"DAV:href\",\"urn:schemas:calendar:dtstart\",\"urn:schemas:calendar:dtend\",\"urn:schemas:calendar:location\",\"urn:schemas:httpmail:subject\""
                    + " FROM \"" + url + "\" WHERE \"urn:schemas:calendar:dtstart\" >= '" + DateTime.Now.AddDays(-2).ToString("yyyy/MM/dd HH:mm:ss") + "' </D:sql></D:searchrequest>");
                // The reply's elements are namespaced, so the XPath needs these prefixes: a, c and
                // m stand for DAV:, the calendar schema and the httpmail schema.
                XmlNamespaceManager ns = new XmlNamespaceManager(result.NameTable);
                ns.AddNamespace("a", "DAV:");
                ns.AddNamespace("c", "urn:schemas:calendar:");
                ns.AddNamespace("m", "urn:schemas:httpmail:");
                SqlParameter[] prams = { new SqlParameter("@roomid", place["id"]) };
                // The delete and each insert are separate calls, so a failure during the inserts
                // leaves the place with only the rows written so far.
                DBHelper.Instance.ExeNonquery(" delete from book_cache where roomid=@roomid ", prams);
                foreach (XmlNode prop in result.SelectNodes("//a:multistatus/a:response/a:propstat/a:prop", ns))
                {
                    XmlNode end = prop.SelectSingleNode("c:dtend", ns);
                    // Entries without an end time are skipped.
                    if (end == null)
                    {
                        continue;
                    }
                    string href = Text(prop, "a:href", ns);
                    int bookid;
                    // An href ending ".../6.eml" gives "6", so the booking is 6. One ending
                    // ".../meeting.eml" fails TryParse and leaves 0.
                    int.TryParse(System.IO.Path.GetFileNameWithoutExtension(href), out bookid);
                    SqlParameter[] item = {
                        new SqlParameter("@id", bookid),
                        new SqlParameter("@roomid", place["id"]),
                        new SqlParameter("@subject", Text(prop, "m:subject", ns)),
                        new SqlParameter("@location", Text(prop, "c:location", ns)),
                        new SqlParameter("@begintime", Convert.ToDateTime(Text(prop, "c:dtstart", ns))),
                        new SqlParameter("@endtime", Convert.ToDateTime(end.InnerText)),
                        new SqlParameter("@href", href) };
                    DBHelper.Instance.ExeNonquery(" insert into book_cache(id,roomid,subject,location,begintime,endtime,href) values(@id,@roomid,@subject,@location,@begintime,@endtime,@href) ", item);
                }
            }
        }

        /// <summary>
        /// Gives "" for a property that the reply leaves out.
        /// </summary>
        private static string Text(XmlNode prop, string name, XmlNamespaceManager ns)
        {
            XmlNode node = prop.SelectSingleNode(name, ns);
            return node == null ? "" : node.InnerText;
        }
    }
}
