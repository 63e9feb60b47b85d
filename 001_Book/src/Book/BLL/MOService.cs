/*
 * Checks booking time ranges for clashes and keeps Exchange calendars, reached over WebDAV, in
 * step with bookings. Clash checks take a table with begintime and endtime columns, built either
 * from book_booklist by GetOutlookCalendarFromDb or from an Exchange SEARCH by the three-argument
 * GetOutlookCalendar. IsRoomFree cuts a changed booking down to the time it adds and passes those
 * pieces to ValidDateIsOk. Each book_categories row supplies a calendar url plus NTLM username,
 * password and domain, read again on every call. CreateNewAppoint writes an item named after the
 * booking id plus ".eml", and DeleteCalendar rebuilds that same URL to remove it.
 */
using System;
using System.Text;
using System.Xml;
using System.Net;
using System.IO;
using System.Data;
using System.Xml.XPath;
using System.Security;
using Sylarex.Book;
namespace Book.BLL
{
    /// <summary>
    /// Every member is static, and each call reads what it needs from the database, so there is no
    /// state shared between calls.
    /// </summary>
    public class MOService
    {
        /// <summary>
        /// 判断预定表中的日期是否合法
        /// </summary>
        /// <param name="dtstart"></param>
        /// <param name="dtend"></param>
        /// <returns></returns>
        public static bool ValidDateIsOk(DateTime dtstart,DateTime  dtend,DataTable dt)
        {

            // Returns true only when the range [dtstart, dtend] overlaps no row. A row is clear
            // when the range starts at or after the row's endtime, or ends at or before its
            // begintime, so back-to-back bookings are allowed. With a row from 09:00 to 10:00, a
            // request from 10:00 to 11:00 passes, while 09:00:30 to 10:30 meets neither test and
            // returns false at once. A null table counts as not free; an empty table counts as
            // free.
            if (dt != null)
            {
                bool bl = true;
                foreach (DataRow dr in dt.Rows)
                {
                    // Convert.ToDateTime parses each row's value, so both the string columns of
                    // CreateDataTable and date columns from the database work here; a DBNull or
                    // unparsable value throws instead of counting as clear.
                    if (dtstart >= Convert.ToDateTime(dr["endtime"]) || dtend <= Convert.ToDateTime(dr["begintime"]))
                    {
                        bl = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return bl;

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks whether a booking moved from the old range [oStart, oEnd] to the new range
        /// [nStart, nEnd] clashes with rows in datatable. Only the parts of the new range that lie
        /// outside the old range are tested, so rows overlapping just the time both ranges share
        /// are not counted. The cases are tried in order and the first match returns. When the
        /// ranges overlap and neither range starts after it ends, cases three to six between them
        /// cover every layout.
        /// </summary>
        public static bool IsRoomFree(DateTime oStart, DateTime oEnd, DateTime nStart, DateTime nEnd, DataTable datatable)
        {
            //1
            if (nEnd <= oStart)
            {
                // Cases one and two: the ranges do not overlap, so the whole new range is checked.
                return ValidDateIsOk(nStart, nEnd, datatable);
            }
            //2
            if (nStart >= oEnd)
            {
                return ValidDateIsOk(nStart, nEnd, datatable);
            }
            //3
            if ((nEnd >= oStart) && (nEnd <= oEnd) && (nStart <= oStart))
            {
                // With old 10:00–12:00 and new 09:00–11:00, only 09:00–10:00 is checked. A new
                // range identical to the old one also lands here and checks the zero-length range
                // at oStart, which fails only for a row that starts before oStart and ends after
                // it.
                return ValidDateIsOk(nStart, oStart, datatable);
            }
            //4
            if ((nStart >= oStart) && (nStart <= oEnd) && (nEnd >= oEnd))
            {
                // With old 10:00–12:00 and new 11:00–13:00, only 12:00–13:00 is checked.
                return ValidDateIsOk(oEnd, nEnd, datatable);
            }
            //5
            if ((nStart >= oStart) && (nEnd <= oEnd))
            {
                // The new range lies inside the old one and adds no time, so the table is not
                // consulted.
                return true;
            }
            //6
            if ((nStart <= oStart) && (oEnd <= nEnd))
            {
                // The new range covers the old one on both sides. With old 10:00–12:00 and new
                // 09:00–13:00, it checks 09:00–10:00 and 12:00–13:00, and both must be clear.
                return (ValidDateIsOk(nStart, oStart, datatable) && ValidDateIsOk(oEnd, nEnd, datatable));
            }
            return false;
        }

        /// <summary>
        /// 得到一个房间的全部的会议
        /// </summary>
        /// <param name="catid"> book_categories表的ID</param>
        /// <returns></returns>
        public static DataTable GetOutlookCalendar(int catid,string cattype)
        {
            string strDate = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss");
            
            // Reads the Exchange calendar starting two days before now. cattype is passed as the
            // third argument of that overload, so it ends up in each row's guid column.
            return GetOutlookCalendar(catid, DateTime.Now.AddDays(-2),cattype);
        }
        public static DataTable GetOutlookCalendar(int catid)
        {
            // Costs one extra query to read the category's cattype before delegating.
            string cattype = DBHelper.Instance.ExeScalar(" select cattype from book_categories where id=" + catid).ToString();
            return GetOutlookCalendar(catid,cattype);
        }
        /// <summary>
        /// 得到一个房间的全部的会议
        /// </summary>
        /// <param name="catid"> book_categories表的ID</param>
        /// <param name="dt">起始日期</param>
        /// <returns></returns>
        public static DataTable GetOutlookCalendarFromDb(int catid, DateTime dt, string cattype)
        {
            
            // The start date is formatted as text and compared with begintime inside a quoted SQL
            // literal, so only bookings that start strictly after dt are returned.
            string strDate = dt.ToString("yyyy-MM-dd HH:mm:ss");

            // The title column joins contact department, contact name, phone, head count, intro
            // and special requirements into one display string per booking.
            string strsql = " select book_booklist.id, book_booklist.begintime, book_booklist.endtime, \r\n "
                + "                      '联系部门 ' + book_booklist.contactdept + ' 联系人 ' + book_booklist.contactname + '(' + book_booklist.contacttel + '): 共' + book_booklist.numbers + '人 '\r\n"
                + "                       + book_booklist.intro + ' ' + book_booklist.specialrequire AS title ";

            // cattype chooses which id column is filtered: roomid, pcid or projectorid. Only these
            // three values append a FROM and WHERE clause. Bookings cancelled by the user or by an
            // admin are excluded through the process codes EnumHelper gives for those two states.
            if (cattype=="room")
            {
                strsql = strsql + " from book_booklist   where begintime>'" + strDate + "' and roomid=" + catid + " and process<>'" + EnumHelper.GetNumberByEnum<BookProcess>(BookProcess.UserCancel) + "' and process<>'" + EnumHelper.GetNumberByEnum<BookProcess>(BookProcess.AdminCancel) + "'    ";
            }
            if (cattype=="pc")
            {
                strsql = strsql + " from book_booklist   where begintime>'" + strDate + "' and pcid=" + catid + "  and process<>'" + EnumHelper.GetNumberByEnum<BookProcess>(BookProcess.UserCancel) + "' and process<>'" + EnumHelper.GetNumberByEnum<BookProcess>(BookProcess.AdminCancel) + "' ";
            }
            if (cattype=="projector")
            {
                strsql = strsql + " from book_booklist   where begintime>'" + strDate + "' and projectorid=" + catid + "  and process<>'" + EnumHelper.GetNumberByEnum<BookProcess>(BookProcess.UserCancel) + "' and process<>'" + EnumHelper.GetNumberByEnum<BookProcess>(BookProcess.AdminCancel) + "' ";
            }
            
            // Only the first result table is returned. Its begintime and endtime columns are what
            // ValidDateIsOk reads.
            DataSet ds=DBHelper.Instance.ExeDataSet(strsql);
            return ds.Tables[0];
        }
        public static DataTable GetOutlookCalendar(int id, DateTime dt)
        {
            // Same Exchange lookup, with the guid column filled with the fixed text "000-000".
            return GetOutlookCalendar(id, dt, "000-000");
        }

        /// <summary>
        /// Reads the calendar of book_categories row id from Exchange and returns it in the
        /// CreateDataTable layout, one row per appointment starting at or after dt. Each row
        /// carries roomid set to id and the given guid. Returns null when the category row does not
        /// exist.
        /// </summary>
        public static DataTable GetOutlookCalendar(int id, DateTime dt,string guid)
        {


            DataTable dtret = new DataTable();
            string calurl = "";
            string username = "";
            string password = "";
            string domain = "";
            //--1=get user name,pwd
            DataTable dt1 = DBHelper.Instance.ExeDataSet(" select * from book_categories where id=" + id).Tables[0];

            if (dt1.Rows.Count > 0)
            {
                DataRow dr = dt1.Rows[0];
                calurl = dr["url"].ToString();
                username = dr["username"].ToString();
                password = dr["password"].ToString();
                domain = dr["domain"].ToString();
            }
            else
            {
                return null;
            }
            // OLUser, WebDavSession and WebExchange carry the category's credentials and calendar
            // url into the SEARCH request.
            OLUser user = OLUser.GetUser(username, password, domain);
            WebDavSession oSession = WebDavSession.GetSession(user, calurl);
            WebExchange objWebExchangeTool = new WebExchange(oSession);
            StringBuilder sbsql = new StringBuilder();
            // The WebDAV SEARCH body holds an SQL-like query that lists the DAV:,
            // urn:schemas:calendar: and urn:schemas:httpmail: properties to return. Each one is
            // copied into a column below.
            sbsql.Append(" <?xml version=\"1.0\"?>");
            sbsql.Append(" <D:searchrequest xmlns:D = \"DAV:\" >");
            sbsql.Append(" <D:sql>");
            sbsql.Append(" SELECT \"DAV:displayname\"");
            sbsql.Append(" ,\"DAV:href\" ");
            sbsql.Append(",\"urn:schemas:calendar:dtstart\" ");
            sbsql.Append(",\"urn:schemas:calendar:dtend\" ");
            sbsql.Append(" ,\"urn:schemas:calendar:location\"");
            sbsql.Append(",\"urn:schemas:calendar:busystatus\" ");
            sbsql.Append(",\"urn:schemas:httpmail:subject\"");
            sbsql.Append(" ,\"urn:schemas:httpmail:htmldescription\"");

            sbsql.Append(" FROM  \"" + calurl + "\"");
            // dt is written as yyyy/MM/dd HH:mm:ss, with dashes swapped for slashes, and compared
            // with each item's dtstart.
            sbsql.Append(" WHERE \"urn:schemas:calendar:dtstart\" >= '" + dt.ToString("yyyy-MM-dd HH:mm:ss").Replace('-', '/') + "' ");
            sbsql.Append(" </D:sql></D:searchrequest> ");

            XmlDocument oResult = objWebExchangeTool.SearchItems(sbsql.ToString());
            DataTable oTable = MOService.CreateDataTable();
            XPathNavigator oNav = oResult.CreateNavigator();
            // Every prop element of the multistatus reply is one appointment. Prefix a is bound to
            // DAV: through SetContext before the select, because an XPath expression that uses
            // prefixes needs a namespace context to resolve them.
            XPathExpression allNodes = oNav.Compile("//a:multistatus/a:response/a:propstat/a:prop");
            XmlNamespaceManager oManager = new XmlNamespaceManager(oNav.NameTable);
            oManager.AddNamespace("a", "DAV:");
            oManager.AddNamespace("d", "urn:schemas:calendar:");

            allNodes.SetContext(oManager);
            XPathNodeIterator itr = oNav.Select(allNodes);
            DataRow dr1;
            while (itr.MoveNext())
            {
                dr1 = oTable.NewRow();
                dr1["roomid"] = id;
                dr1["guid"] = guid;
                // Each property loop copies the value of the last matching child. A property
                // absent from the reply leaves that column DBNull.
                XPathNodeIterator itr1 = itr.Current.SelectChildren("displayname", "DAV:");
                while (itr1.MoveNext())
                {
                    dr1["displayname"] = itr1.Current.Value;
                }
                itr1 = null;
                itr1 = itr.Current.SelectChildren("href", "DAV:");
                while (itr1.MoveNext())
                {
                    dr1["href"] = itr1.Current.Value;
                }
                itr1 = null;
                itr1 = itr.Current.SelectChildren("dtstart", "urn:schemas:calendar:");
                while (itr1.MoveNext())
                {
                    // dtstart and dtend are parsed with Convert.ToDateTime and stored into string
                    // columns, which hold them as text; ValidDateIsOk parses that text back later.
                    dr1["begintime"] = Convert.ToDateTime(itr1.Current.Value);
                }
                itr1 = null;
                itr1 = itr.Current.SelectChildren("dtend", "urn:schemas:calendar:");
                while (itr1.MoveNext())
                {
                    dr1["endtime"] = Convert.ToDateTime(itr1.Current.Value);
                }
                itr1 = null;
                itr1 = itr.Current.SelectChildren("location", "urn:schemas:calendar:");
                while (itr1.MoveNext())
                {
                    dr1["location"] = itr1.Current.Value;
                }
                itr1 = null;
                itr1 = itr.Current.SelectChildren("busystatus", "urn:schemas:calendar:");
                while (itr1.MoveNext())
                {
                    dr1["busystatus"] = itr1.Current.Value;
                }
                itr1 = null;
                itr1 = itr.Current.SelectChildren("subject", "urn:schemas:httpmail:");
                while (itr1.MoveNext())
                {
                    dr1["title"] = itr1.Current.Value;
                }
                itr1 = null;
                itr1 = itr.Current.SelectChildren("htmldescription", "urn:schemas:httpmail:");
                while (itr1.MoveNext())
                {
                    dr1["htmldescription"] = itr1.Current.Value;
                }
                // Items without dtend are dropped, so every returned row has an endtime for the
                // overlap checks. NewRow has already drawn an id from the auto-increment column,
                // so a dropped item leaves a gap in the id sequence.
                if (dr1["endtime"].ToString() != "")
                {
                    oTable.Rows.Add(dr1);
                }
            }

            return oTable;
        }
        /// <summary>
        /// 设计表结构
        /// </summary>
        public static DataTable CreateDataTable()
        {
            // Builds the empty table layout that the Exchange reader fills. id is an
            // auto-increment counter starting at 1, read-only and unique; roomid is an Int32;
            // every other column, begin and end times included, is a string. The names begintime
            // and endtime must match what ValidDateIsOk reads.
            DataTable myDataTable = new DataTable("calendar");
            DataColumn myDataColumn;
            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.Int32");
            myDataColumn.ColumnName = "id";
            myDataColumn.AutoIncrementSeed = 1;
            myDataColumn.AutoIncrement = true;
            myDataColumn.ReadOnly = true;
            myDataColumn.Unique = true;
            myDataTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "title";
            myDataColumn.AutoIncrement = false;
            myDataColumn.Caption = "title";
            myDataColumn.ReadOnly = false;
            myDataColumn.Unique = false;
            myDataTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "location";
            myDataColumn.AutoIncrement = false;
            myDataColumn.Caption = "location";
            myDataColumn.ReadOnly = false;
            myDataColumn.Unique = false;
            myDataTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "begintime";
            myDataColumn.AutoIncrement = false;
            myDataColumn.Caption = "begintime";
            myDataColumn.ReadOnly = false;
            myDataColumn.Unique = false;
            myDataTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "endtime";
            myDataColumn.AutoIncrement = false;
            myDataColumn.Caption = "endtime";
            myDataColumn.ReadOnly = false;
            myDataColumn.Unique = false;
            myDataTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "busystatus";
            myDataColumn.AutoIncrement = false;
            myDataColumn.Caption = "busystatus";
            myDataColumn.ReadOnly = false;
            myDataColumn.Unique = false;
            myDataTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "href";
            myDataColumn.AutoIncrement = false;
            myDataColumn.Caption = "href";
            myDataColumn.ReadOnly = false;
            myDataColumn.Unique = false;
            myDataTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "displayname";
            myDataColumn.AutoIncrement = false;
            myDataColumn.Caption = "displayname";
            myDataColumn.ReadOnly = false;
            myDataColumn.Unique = false;
            myDataTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "htmldescription";
            myDataColumn.AutoIncrement = false;
            myDataColumn.Caption = "htmldescription";
            myDataColumn.ReadOnly = false;
            myDataColumn.Unique = false;
            myDataTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "instancetype";
            myDataColumn.AutoIncrement = false;
            myDataColumn.Caption = "instancetype";
            myDataColumn.ReadOnly = false;
            myDataColumn.Unique = false;
            myDataTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.Int32");
            myDataColumn.ColumnName = "roomid";
            myDataColumn.AutoIncrement = false;
            myDataColumn.Caption = "roomid";
            myDataColumn.ReadOnly = false;
            myDataColumn.Unique = false;
            myDataTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "guid";
            myDataColumn.AutoIncrement = false;
            myDataColumn.Caption = "guid";
            myDataColumn.ReadOnly = false;
            myDataColumn.Unique = false;

            myDataTable.Columns.Add(myDataColumn);


            DataColumn[] PrimaryKeyColumns = new DataColumn[2];
            PrimaryKeyColumns[0] = myDataTable.Columns["id"];
            myDataTable.PrimaryKey = PrimaryKeyColumns;
            return myDataTable;

        }

        #region 在创建和删除会议之后,创建日程

        /// <summary>
        /// 创建outlook上的预约
        /// </summary>
        /// <param name="id">book_categories中表的id</param>
        /// <param name="bid">bookid</param>
        /// <param name="subject">subject</param>
        /// <param name="startdate">startdate</param>
        /// <param name="enddate">enddate</param>
        public static void CreateNewAppoint(int id, int bid, string subject, string startdate, string enddate)
        {
            
            // Creates an appointment in the calendar of book_categories row id, stored as item bid
            // plus ".eml" under the calendar url. If the category row does not exist, url,
            // username, password and domain stay empty.
            string calurl = "";
            string username = "";
            string password = "";
            string domain = "";
            //--1=get user name,pwd
            DataTable dt = DBHelper.Instance.ExeDataSet(" select * from book_categories where id=" + id).Tables[0];

            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                calurl = dr["url"].ToString();
                username = dr["username"].ToString();
                password = dr["password"].ToString();
                domain = dr["domain"].ToString();
            }
            string saccount = "";
            string method = "";
            string username1 = "";
            string mysdomain = "";
            string url = "";
            string mypassword = "";
            string soap = "";
            string sto = "";
            string sbody = "";
            string xmlbuf = "";

            HttpWebRequest myReq = null;
            WebResponse wResp = null;
            CredentialCache myCache = null;

            byte[] mybyte = null;
            Stream requestStream = null;

            try
            {
                saccount = username;

                // The item name comes from the booking id alone. This lets DeleteCalendar address
                // the same item later, and creating twice for one bid targets the same URL.
                sbody = bid + ".eml";

                url = calurl; //--以/结尾
                // The trailing slash keeps the item name from being joined onto the last path
                // segment of the calendar url.
                if (!url.EndsWith("/"))
                    url += "/";

                username1 = username;
                mysdomain = domain;
                mypassword = password;
                // Namespace prefixes used by the property elements below: g is DAV:, cal is the
                // calendar schema, mail is the httpmail schema and dt marks typed values.
                soap = "xmlns:g=\"DAV:\" xmlns:e=\"http://schemas.microsoft.com/exchange/\" xmlns:mapi=\"http://schemas.microsoft.com/mapi/\" xmlns:mapit=\"http://schemas.microsoft.com/mapi/proptag/\" xmlns:x=\"xml:\" xmlns:cal=\"urn:schemas:calendar:\" xmlns:dt=\"urn:uuid:c2f41010-65b3-11d1-a29f-00aa00c14882/\" xmlns:header=\"urn:schemas:mailheader:\" xmlns:mail=\"urn:schemas:httpmail:\"";
                // Every caller-supplied value goes through SecurityElement.Escape, so characters
                // such as < and & stay as text inside the XML. The start and end strings are
                // placed into the typed dateTime elements without any reformatting here.
                string soapbody = "<cal:location>VCBook</cal:location>" +
                "<cal:dtstart dt:dt=\"dateTime\">" + SecurityElement.Escape(startdate) + "</cal:dtstart>" +
                "<cal:dtend dt:dt=\"dateTime\">" + SecurityElement.Escape(enddate) + "</cal:dtend>" +
                "<cal:instancetype dt:dt=\"int\">0</cal:instancetype>" +
                "<cal:busystatus>BUSY</cal:busystatus>" + "<cal:meetingstatus>CONFIRMED</cal:meetingstatus>" +
                "<cal:alldayevent dt:dt=\"boolean\">0</cal:alldayevent>" +
                "<cal:responserequested dt:dt=\"boolean\">1</cal:responserequested>" +
                "<cal:reminderoffset dt:dt=\"int\">900</cal:reminderoffset>";


                string soapheader = "<header:to>" + SecurityElement.Escape(saccount) + "</header:to>";
                // The subject is written to both the subject and the HTML description of the
                // appointment.
                string soapdesc = "<mail:subject>" + SecurityElement.Escape(subject) + "</mail:subject>" + 
                "<mail:htmldescription>" + SecurityElement.Escape(subject) + "</mail:htmldescription>";


                // This propertyupdate body, sent with PROPPATCH to the item URL, sets the
                // appointment content class, message class and all properties above in one
                // request.
                xmlbuf = "<?xml version=\"1.0\"?>" +
                  "<g:propertyupdate " + soap + ">" +
                  "<g:set>" +
                  "<g:prop>" +
                   "<g:contentclass>urn:content-classes:appointment</g:contentclass>" +
                  "<e:outlookmessageclass>IPM.Appointment</e:outlookmessageclass>" +
                  soapdesc +
                  soapbody + soapheader
                + "<mapi:finvited dt:dt=\"boolean\">1</mapi:finvited>"
                + "</g:prop>" + "</g:set></g:propertyupdate>";

                // The NTLM credential is registered for the calendar folder URL before the item
                // name is appended. CredentialCache matches by URI prefix, so the same credential
                // also covers the item URL.
                myCache = new CredentialCache();

                //add NTLM user to CredentialCache
                myCache.Add(new Uri(url), "NTLM", new NetworkCredential(username1, mypassword, mysdomain));

                // Make the call to GetResponse()
                // after setting up the request
                url = url  + sbody;

                myReq = (HttpWebRequest)WebRequest.Create(url);
                myReq.Credentials = myCache;
                myReq.Method = "PROPPATCH";
                myReq.ContentType = "text/xml";
                // The body is sent as UTF-8. ContentLength is set from the byte count before the
                // request stream is opened, because HttpWebRequest needs it before any data is
                // written.
                mybyte = Encoding.UTF8.GetBytes(xmlbuf);
                myReq.ContentLength = mybyte.Length;
                requestStream = myReq.GetRequestStream();
                requestStream.Write(mybyte, 0, mybyte.Length);
                requestStream.Close();

                // GetResponse throws a WebException for an error status, and that exception
                // propagates to the caller.
                wResp = myReq.GetResponse();

                wResp.Close();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closing again here covers the path where an exception left the stream or the
                // response open.
                if (requestStream != null) requestStream.Close();
                if (wResp != null) wResp.Close();
            }
        }


        /// <summary>
        /// 删除与该会议相关的OUTLOOK日程安排
        /// </summary>
        /// <param name="calurl">日历地址</param>
        /// <param name="bid">bookid</param>
        /// <param name="username">用户名</param>
        /// <param name="password">密码</param>
        /// <param name="domain">域</param>
        public static void DeleteCalendar(string calurl, int bid, string username, string password, string domain)
        {
            // Sends an HTTP DELETE for the item bid plus ".eml" under calurl, which rebuilds the
            // URL that CreateNewAppoint writes to, with NTLM credentials registered for that URL.
            string sbody = "";
            string saccount = "";
            string username1 = "";
            string mysdomain = "";
            string url = "";
            string mypassword = "";
            sbody = bid + ".eml";
            saccount = username;
            username1 = username;
            mysdomain = domain;
            mypassword = password;
            url = calurl;
            if (!url.EndsWith("/"))
                url += "/";

            url = url + sbody;

            CredentialCache myCache;
            myCache = new CredentialCache();
            myCache.Add(new Uri(url), "NTLM", new NetworkCredential(username1, mypassword, mysdomain));
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.Credentials = myCache;
            myReq.Method = "DELETE";
            // An error status, such as an item that does not exist, surfaces as a WebException
            // from GetResponse.
            WebResponse wResp = myReq.GetResponse();
            wResp.Close();
        }
        /// <summary>
        /// 删除与该会议相关的OUTLOOK日程安排
        /// </summary>
        /// <param name="bid">bookid</param>
        public static void  DeleteCalendar(int bid)
        {
            // Removes the Exchange item of booking bid from the calendar of each resource it
            // references: room, then PC, then projector, each with its own category credentials. A
            // booking id with no row returns without doing anything.
            string calurl = "";
            string username = "";
            string password = "";
            string domain = "";
            int roomid = 0;
            int pcid = 0;
            int projectorid = 0;

            DataTable dt1 = DBHelper.Instance.ExeDataSet(" select roomid,pcid,projectorid from book_booklist where id=" + bid).Tables[0];
            if (dt1.Rows.Count > 0)
            {
                try
                {
                    // A NULL or non-numeric id makes int.Parse throw. The exception is caught and
                    // the id becomes 0, so that resource is skipped below.
                    roomid = int.Parse(dt1.Rows[0]["roomid"].ToString());
                }
                catch
                { roomid = 0; }

                try
                {
                    pcid = int.Parse(dt1.Rows[0]["pcid"].ToString());
                }
                catch
                { pcid = 0; }

                try
                {
                    projectorid = int.Parse(dt1.Rows[0]["projectorid"].ToString());
                }
                catch
                { projectorid = 0; }
            }
            else
            {
                return;
            }

            // Each resource's item is deleted even when an earlier delete fails, for example
            // a missing room item; the first failure is thrown afterwards.
            Exception error = null;
            // The shared credential variables are overwritten for each resource before its call,
            // so each delete uses only that resource's values.
            if (roomid > 0)
            {
                //--1=get user name,pwd
                DataTable dtroom = DBHelper.Instance.ExeDataSet(" select * from book_categories where id=" + roomid).Tables[0];

                if (dtroom.Rows.Count > 0)
                {
                    username = dtroom.Rows[0]["username"].ToString();
                    password = dtroom.Rows[0]["password"].ToString();
                    domain = dtroom.Rows[0]["domain"].ToString();
                    calurl = dtroom.Rows[0]["url"].ToString();

                    try { DeleteCalendar(calurl, bid, username, password, domain); }
                    catch (Exception ex) { error = error ?? ex; }
                }

            }
            // A category id with no book_categories row is skipped without an error.
            if (pcid > 0)
            {
                //--1=get user name,pwd
                DataTable dtpc = DBHelper.Instance.ExeDataSet(" select * from book_categories where id=" + pcid).Tables[0];

                if (dtpc.Rows.Count > 0)
                {
                    username = dtpc.Rows[0]["username"].ToString();
                    password = dtpc.Rows[0]["password"].ToString();
                    domain = dtpc.Rows[0]["domain"].ToString();
                    calurl = dtpc.Rows[0]["url"].ToString();

                    try { DeleteCalendar(calurl, bid, username, password, domain); }
                    catch (Exception ex) { error = error ?? ex; }
                }

            }
            if (projectorid > 0)
            {
                //--1=get user name,pwd
                DataTable dtprojector = DBHelper.Instance.ExeDataSet(" select * from book_categories where id=" + projectorid).Tables[0];

                if (dtprojector.Rows.Count > 0)
                {
                    username = dtprojector.Rows[0]["username"].ToString();
                    password = dtprojector.Rows[0]["password"].ToString();
                    domain = dtprojector.Rows[0]["domain"].ToString();
                    calurl = dtprojector.Rows[0]["url"].ToString();

                    try { DeleteCalendar(calurl, bid, username, password, domain); }
                    catch (Exception ex) { error = error ?? ex; }
                }
            }
            if (error != null)
                throw error;
        }
        #endregion
    }
}
