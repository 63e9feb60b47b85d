/*
 * Sends WebDAV requests (PROPPATCH, SEARCH, PROPFIND, DELETE, MKCOL) with HttpWebRequest, using
 * the credentials of a WebDavSession and a base Url. Each public method builds a new request and
 * stores it in the shared objRequest field, writes an XML body encoded with Encode when the verb
 * needs one, then reads or closes the response kept in objResponse. SEARCH and PROPFIND parse the
 * response into an XmlDocument; the other calls discard the response body. Every failure is
 * rethrown as a plain Exception whose message carries the original exception text. Each call
 * overwrites the shared request and response fields, so they only ever hold the last exchange.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Xml;
using System.Security;

namespace Sylarex.Book {
	/// <summary> 
	/// WebExchange为WebDav访问的基本类
	/// 通过HttpWebResponse来交换代码
	/// 两个主要函数，Read 函数负责读取响应
	/// Write函数负责发送请求
	/// </summary>
	public class WebExchange {
		#region "Private Variable"

		/// <summary>
		/// Its Credentials property is attached to every request sent by this class.
		/// </summary>
		private WebDavSession m_Session;	//WebDav访问的基本session，深刻影响到cookie机制
		private string m_Url;	//请求访问的统一资源标识
		private Encoding m_Encode;   //编码格式
		private HttpWebRequest objRequest;	//Web请求
		private WebResponse  objResponse;	//Web响应

		#endregion

		#region "Public Constructor"

		/// <summary>
		/// WebDav session的属性的get set接口
		/// </summary>
		public WebDavSession Session {
			get  {
				// With the url-only constructor no session is passed, so a default WebDavSession
				// is created on first access and kept for later calls.
				if (m_Session == null) {
					m_Session = new WebDavSession();
				}
				return m_Session;
			}
			set {
				m_Session = value;
			}
		}
		//获取URL
		public string Url {
			get {
				return m_Url;
			}
			set {
				m_Url = value;
			}
		}
		//获取编码格式
		public Encoding Encode {
			get {
				// When unset, UTF-8 is created once and cached; every request body is encoded with
				// it.
				if (m_Encode == null) {
					m_Encode = new UTF8Encoding();
				}
				return m_Encode;
			}
			set {
				m_Encode = value;
			}
		}
	//构造函数
		public WebExchange(WebDavSession webDavSession) {
			m_Session = webDavSession;
			// The base URL comes from the session's UserMailUrl, so a null session throws here.
			m_Url = webDavSession.UserMailUrl;
		}
		public WebExchange(WebDavSession webDavSession, string url){
			m_Session = webDavSession;
			m_Url = url;
		}
		public WebExchange(string url){
			// m_Session stays null here and the Session getter supplies a default one.
			m_Url = url;
		}

		#endregion

		#region "Public Function"
		/// <summary>
		///根据日历项信息创建日历
		/// </summary>
		public void CreateCalendarItem(CalendarItemInfo itemInfo) {
			byte[] bytes = null;
			Stream reqstream = null;
			Stream stream = null;
			string xmlNamespace = null;

			try {
				// The item URL joins Url and itemInfo.Name with a slash, e.g. ".../Calendar" and
				// "a.eml" give ".../Calendar/a.eml"; Name is not escaped.
				objRequest = (HttpWebRequest)WebRequest.Create(Url + "/" + itemInfo.Name);
				objRequest.Credentials = Session.Credentials;
				objRequest.Method = "PROPPATCH";
				xmlNamespace = "xmlns:g=\"DAV:\" xmlns:e=\"http://schemas.microsoft.com/exchange/\" xmlns:mapi=\"http://schemas.microsoft.com/mapi/\" xmlns:mapit=\"http://schemas.microsoft.com/mapi/proptag/\" xmlns:x=\"xml:\" xmlns:cal=\"urn:schemas:calendar:\" xmlns:dt=\"urn:uuid:c2f41010-65b3-11d1-a29f-00aa00c14882/\" xmlns:header=\"urn:schemas:mailheader:\" xmlns:mail=\"urn:schemas:httpmail:\"";

				// evidently "http" are the only capital letters 
				// "e" & "g" need be lower case

				string xmlCalendarAttendee = "<cal:location>" + EscapeXml(itemInfo.Location) + "</cal:location>" +
					"<cal:dtstart dt:dt=\"dateTime.tz\">" + BookHelper.FormatDate(itemInfo.BeginTime) + "</cal:dtstart>" +
					"<cal:dtend dt:dt=\"dateTime.tz\">" + BookHelper.FormatDate(itemInfo.EndTime) + "</cal:dtend>" +
					"<cal:instancetype dt:dt=\"int\">" + EscapeXml(itemInfo.InstanceType) + "</cal:instancetype>" +
					"<cal:busystatus>" + EscapeXml(itemInfo.BusyStatus) + "</cal:busystatus>" +
					"<cal:meetingstatus>" + EscapeXml(itemInfo.MeetingStatus) + "</cal:meetingstatus>" +
					"<cal:alldayevent dt:dt=\"boolean\">" + itemInfo.GetBoolInt(itemInfo.IsAllDayEvent) + "</cal:alldayevent>" +
					"<cal:responserequested dt:dt=\"boolean\">" + itemInfo.GetBoolInt(itemInfo.ResponseRequested) + "</cal:responserequested>" +
					"<cal:reminderoffset dt:dt=\"int\">" + EscapeXml(itemInfo.ReminderOffset) + "</cal:reminderoffset>";

				// MailToListMust is written as one escaped string into header:to.
				string xmlMailAttendee = "<header:to>" + EscapeXml(itemInfo.MailToListMust) + "</header:to>";

				// User text goes through EscapeXml, so characters such as & or < in a subject
				// cannot break the XML body.
				string xmlMailDescription = "<mail:subject>" + EscapeXml(itemInfo.Subject) + "</mail:subject>" +
					"<mail:htmldescription>" + EscapeXml(itemInfo.HtmlDescription) + "</mail:htmldescription>";

				// The namespace prefixes declared in xmlNamespace must match the g, e, cal, mail,
				// header, mapi and dt prefixes used in the elements.
				string xmlBody = "<?xml version=\"1.0\"?>" +
					"<g:propertyupdate " + xmlNamespace + ">" +
					"<g:set>" +
					"<g:prop>" +
					"<g:contentclass>urn:content-classes:appointment</g:contentclass>" +
					"<e:outlookmessageclass>IPM.Appointment</e:outlookmessageclass>" +
					xmlMailDescription + xmlCalendarAttendee + xmlMailAttendee +
					"<mapi:finvited dt:dt=\"boolean\">" + itemInfo.GetBoolInt(itemInfo.IsFinvited) + "</mapi:finvited>" +
					"</g:prop>" +
					"</g:set>" +
					"</g:propertyupdate>";
					
				// ContentLength below is the byte count, not the character count; with UTF-8 a
				// character like "é" counts as two bytes.
				bytes = Encode.GetBytes(xmlBody);

				objRequest.ContentType = "text/xml";
				objRequest.ContentLength = bytes.Length;
				// ContentType and ContentLength must be set before the request stream is obtained,
				// because headers are fixed once the body starts.
				reqstream = objRequest.GetRequestStream();
				reqstream.Write(bytes, 0, bytes.Length);
				reqstream.Close();
				// For an error status GetResponse throws a WebException, which the catch below
				// wraps.
				objResponse = objRequest.GetResponse();

				stream = objResponse.GetResponseStream();
				// The response body is not read; only a successful status matters here.
				objResponse.Close();
				stream.Close();
			} catch(Exception webEx) {
				// The original exception becomes part of the message text rather than an inner
				// exception.
				throw new Exception("can't create item " + webEx.ToString());
			} finally {
				// Closes streams still open when an exception skipped the Close calls in the try
				// block.
				if (reqstream != null) reqstream.Close();
				if (stream != null) stream.Close();
			}
		}

		//用wap时间戳创建日历
		public void CreateCalendarItem(string bid, string username , string calendarUri, string subject, string startdate, string enddate)
		{
			//definition
			byte[] bytes = null;
			Stream reqstream = null;
			Stream stream = null;
			try
			{
				// The request goes to calendarUri as given, not to Url.
				objRequest = (HttpWebRequest)WebRequest.Create(calendarUri);
				objRequest.Credentials = Session.Credentials;
				objRequest.Method = "PROPPATCH";
				string xmlNamespace = "xmlns:g=\"DAV:\" xmlns:e=\"http://schemas.microsoft.com/exchange/\" xmlns:mapi=\"http://schemas.microsoft.com/mapi/\" xmlns:mapit=\"http://schemas.microsoft.com/mapi/proptag/\" xmlns:x=\"xml:\" xmlns:cal=\"urn:schemas:calendar:\" xmlns:dt=\"urn:uuid:c2f41010-65b3-11d1-a29f-00aa00c14882/\" xmlns:header=\"urn:schemas:mailheader:\" xmlns:mail=\"urn:schemas:httpmail:\"";

				// evidently "http" are the only capital letters 
				// "e" & "g" need be lower case
				string xmlCalendarAttendee= "<cal:location>"+" "	+"</cal:location>"+
					"<cal:dtstart dt:dt=\"dateTime.tz\">"+ EscapeXml(startdate)	+"</cal:dtstart>"+
					"<cal:dtend dt:dt=\"dateTime.tz\">"		+EscapeXml(enddate)+"</cal:dtend>"+
					"<cal:instancetype dt:dt=\"int\">0</cal:instancetype>"+
					"<cal:busystatus>BUSY</cal:busystatus>"+
					"<cal:meetingstatus>CONFIRMED</cal:meetingstatus>"+
					"<cal:alldayevent dt:dt=\"boolean\">0</cal:alldayevent>"+
					"<cal:responserequested dt:dt=\"boolean\">1</cal:responserequested>"+
					"<cal:reminderoffset dt:dt=\"int\">900</cal:reminderoffset>";

				// The username is used as the single recipient in header:to.
				string xmlMailAttendee = "<header:to>" + EscapeXml(username) + "</header:to>";

				// The description repeats the subject behind a fixed prefix.
				string xmlMailDescription = "<mail:subject>" + EscapeXml(subject) + "</mail:subject>" +
					"<mail:htmldescription>"+"【DEMO】"+EscapeXml(subject)+"</mail:htmldescription>";

				// Except for subject, dates and recipient, every property is fixed: location is a
				// space, instance type 0, busy, confirmed, not all-day, reply requested, reminder
				// offset 900 and invited set to 1.
				string xmlBody = "<?xml version=\"1.0\"?>" +
					"<g:propertyupdate " + xmlNamespace + ">" +
					"<g:set>" +
					"<g:prop>" +
					"<g:contentclass>urn:content-classes:appointment</g:contentclass>" +
					"<e:outlookmessageclass>IPM.Appointment</e:outlookmessageclass>" +
					xmlMailDescription + xmlCalendarAttendee + xmlMailAttendee +
					"<mapi:finvited dt:dt=\"boolean\">1</mapi:finvited>" +
					"</g:prop>" +
					"</g:set>" +
					"</g:propertyupdate>";

				bytes = Encode.GetBytes(xmlBody);

				objRequest.ContentType = "text/xml";
				objRequest.ContentLength = bytes.Length;
				reqstream = objRequest.GetRequestStream();
				reqstream.Write(bytes, 0, bytes.Length);
				reqstream.Close();
				objResponse = objRequest.GetResponse();

				stream = objResponse.GetResponseStream();
				objResponse.Close();
				stream.Close();
			}
			catch (Exception webEx)
			{
				throw new Exception("can't create item "+ webEx.ToString());
			}
			finally
			{
				if (reqstream != null) reqstream.Close();
				if (stream != null) stream.Close();
			}
		}

		public void GetInfo(){
		}

		/// <summary>
		/// Convert.ToString turns null into an empty string, and SecurityElement.Escape replaces
		/// &lt;, &gt;, &amp;, " and ', e.g. "A&amp;B" becomes "A&amp;amp;B".
		/// </summary>
		private static string EscapeXml(object value) {
			return SecurityElement.Escape(Convert.ToString(value));
		}

		//发送REST请求
		public XmlDocument SearchItems (string xmlSearchBody)
		{
			byte[] bytes = null;
			Stream reqstream = null;
			Stream stream = null;
			XmlDocument doc = null;
			//定义SEARCH请求,用于检索文件夹中的文件属性

			try{
				// SEARCH is sent to Url, and the caller supplies the whole query body.
				objRequest = (HttpWebRequest)WebRequest.Create(Url);
				objRequest.Credentials = Session.Credentials;
				objRequest.Method = "SEARCH";

				bytes = Encode.GetBytes(xmlSearchBody);
				objRequest.ContentType = "text/xml";
				objRequest.ContentLength = bytes.Length;
				reqstream = objRequest.GetRequestStream();
				//获取请求的流，写入
				reqstream.Write( bytes,0, bytes.Length);
				reqstream.Close();
				objResponse = objRequest.GetResponse();

				//获取响应的流，然后加载xml返回
				stream = objResponse.GetResponseStream();
				
				doc = new XmlDocument();//创建xml
				// Load reads the whole stream; a response that is not well-formed XML throws and
				// is wrapped by the catch.
				doc.Load(stream);
				stream.Close();
				objResponse.Close();
				// The finally block still runs after this return and closes both streams again.
				return doc;
			} catch (System.Exception webEx){
				throw new Exception("Can't get the data" + webEx.ToString());
			} finally {
				if (reqstream != null) reqstream.Close();
				if (stream != null) stream.Close();
			}
		}

		//发送REST请求
		public XmlDocument GetItemFieldValue(string strBody)
		{
			//定义
			byte[] bytes = null;
			Stream reqstream = null;
			Stream stream = null;
			XmlDocument doc = null;
			//定义PROPFIND请求
			try{
				// PROPFIND targets Url; the caller's strBody chooses which properties come back.
				objRequest = (HttpWebRequest)WebRequest.Create(Url);
				objRequest.Credentials = Session.Credentials;
				objRequest.Method = "PROPFIND";

				//获取xml，写入到请求的流中
				bytes = Encode.GetBytes(strBody);
				objRequest.ContentType = "text/xml";
				objRequest.ContentLength = bytes.Length;
				reqstream = objRequest.GetRequestStream();
				reqstream.Write( bytes,0, bytes.Length);
				reqstream.Close();
				objResponse = objRequest.GetResponse();

				//获取响应，载入并返回xml
				stream = objResponse.GetResponseStream();
				doc = new XmlDocument();
				doc.Load (stream);
				stream.Close();
				objResponse.Close();
				return doc;
			} catch (System.Exception webEx){
				throw new Exception("Can't get the data" + webEx.ToString());
			} finally {
				if (reqstream != null) reqstream.Close();
				if (stream != null) stream.Close();
			}
		}



		//发送REST请求
		public void DeleteItem (string url)
		{
			try{
				//定义删除请求，删除指定URL的items
				objRequest = (HttpWebRequest)WebRequest.Create(url);
				objRequest.Credentials =  Session.Credentials;
				objRequest.Method = "DELETE";
				objResponse = objRequest.GetResponse();
				objResponse.Close();
			} catch (System.Exception webEx){
				throw new Exception("Can't delete the item" + webEx.ToString());
			}
		}


		//发送REST请求
		public void CreateFolder (string folderName)
		{
			try {
				//定义MKCOL请求，在指定的目录创建文件夹
				objRequest = (HttpWebRequest)WebRequest.Create(Url + "/" + folderName);
				objRequest.Credentials = Session.Credentials;
				objRequest.Method = "MKCOL";
				objResponse = objRequest.GetResponse();
				objResponse.Close();
			} catch (System.Exception webEx){
				throw new Exception("Can't create the foder" + webEx.ToString());
			}
		}

		#endregion

	}
}
