using System;
using System.Text;
using System.Security;
using System.Net;
using System.IO;
using System.Xml;

namespace Sylarex.Book
{
	/// <summary> 
	/// Let WebDav react with the Microsoft  Exchange server 
	/// </summary> 
	public class WebExchange {
		private WebDavSession m_Session;
		private string m_Url;
		private System.Text.Encoding m_Encode;

		/// <summary>
		/// Every method overwrites these shared fields, so one instance must not run two requests
		/// at the same time.
		/// </summary>
		private HttpWebRequest objRequest;    // Use it to add new item 
		private WebResponse objResponse;

		/// <summary> 
		///  The web exchange server's Session 
		/// </summary> 
		public WebDavSession Session 
		{
			// Creates a default WebDavSession on first use, so callers of Session never get null.
			get {
			if(m_Session==null)
			{
			m_Session=new WebDavSession();
			}
			return m_Session; }
			set { m_Session = value; }
		}

		/// <summary> 
		/// The exchange server's url 
		/// </summary> 
		public string Url {
			// Returned unchanged. CreateCalendarItem and CreateFolder add "/" before the name
			// themselves, so a stored Url should not end with one.
			get {
				if(  m_Url!=null  )
				{
					if(m_Url.LastIndexOf("/")==m_Url.Length-1){
					}
				}
				return m_Url; }
			set { m_Url = value; }
		}

		/// <summary> 
		///  The codepage of output 
		/// </summary> 
		public System.Text.Encoding Encode {
			// Defaults to UTF-8. Every request body is encoded with this, and ContentLength is
			// taken from the encoded bytes.
			get {
			if(m_Encode==null)
			{
			m_Encode=new UTF8Encoding();
			}
			return m_Encode; }
			set { m_Encode = value; }
		}

		/// <summary> 
		/// Constructor 
		/// </summary> 
		/// <param name="webDavSession"> An establish WebDavSession object </param> 
		public WebExchange(WebDavSession webDavSession ) {
			// A null session throws here, because its UserMailUrl is read at once.
			m_Session=webDavSession;
			m_Url=webDavSession.UserMailUrl;
		}
		public WebExchange(WebDavSession webDavSession,string url ) {
			m_Session=webDavSession;
			m_Url=url;
		}
        public WebExchange(string url)
        {
            // Leaves the session unset; only members that go through Session will create one.
            m_Url = url;
        }

		/// <summary> 
		/// Craete an Appointment 
		/// </summary> 
		/// <param name="itemInfo"> It tell the information about the appointment </param> 
		public void CreateCalendarItem(CalendarItemInfo itemInfo) {
			byte[] postData=null;
			Stream strmPost=null, strmResponse=null;

			string AttendeeName="attendee";
			string bodyHead="";

			try {
				objRequest = (HttpWebRequest)WebRequest.Create(Url+"/"+( itemInfo.Name ));

				objRequest.Credentials = Session.Credentials;
				objRequest.Method = "PROPPATCH";    
				// Prefixes used by the element names below: g for DAV, cal for calendar
				// properties, dt for the typed values, mail and header for the message fields.
				bodyHead="xmlns:g=\"DAV:\" xmlns:e=\"http://schemas.microsoft.com/exchange/\" xmlns:mapi=\"http://schemas.microsoft.com/mapi/\" xmlns:mapit=\"http://schemas.microsoft.com/mapi/proptag/\" xmlns:x=\"xml:\" xmlns:cal=\"urn:schemas:calendar:\" xmlns:dt=\"urn:uuid:c2f41010-65b3-11d1-a29f-00aa00c14882/\" xmlns:header=\"urn:schemas:mailheader:\" xmlns:mail=\"urn:schemas:httpmail:\"";


				string strBodyTime="<cal:location>"+SecurityElement.Escape(itemInfo.Location)+"</cal:location><cal:dtstart dt:dt=\"dateTime.tz\">"+global::Book.BLL.BookHelper.FormatDate(itemInfo.BeginTime)+"</cal:dtstart><cal:dtend dt:dt=\"dateTime.tz\">"+global::Book.BLL.BookHelper.FormatDate(itemInfo.EndTime)+"</cal:dtend><cal:instancetype dt:dt=\"int\">"+(itemInfo.InstanceType)+"</cal:instancetype><cal:busystatus>"+(itemInfo.BusyStatus)+"</cal:busystatus><cal:meetingstatus>"+(itemInfo.MeetingStatus)+"</cal:meetingstatus><cal:alldayevent dt:dt=\"boolean\">"+( itemInfo.GetBoolInt(itemInfo.IsAllDayEvent))+"</cal:alldayevent><cal:responserequested dt:dt=\"boolean\">"+( itemInfo.GetBoolInt(itemInfo.ResponseRequested))+"</cal:responserequested><cal:reminderoffset dt:dt=\"int\">"+( itemInfo.ReminderOffset)+"</cal:reminderoffset>";
				string strBodyTo="<header:to>"+SecurityElement.Escape(itemInfo.MailToListMust)+"</header:to>";
				string strBodyDescription="<mail:subject>"+SecurityElement.Escape(itemInfo.Subject)+"</mail:subject><mail:htmldescription>"+SecurityElement.Escape(itemInfo.HtmlDescription)+"</mail:htmldescription>";

                // The content class and message class make the server treat the new resource as an
                // appointment rather than a plain item.
                string xmlBody = "<?xml version=\"1.0\"?><g:propertyupdate "  + bodyHead + "><g:set><g:prop><g:contentclass>urn:content-classes:appointment</g:contentclass><e:outlookmessageclass>IPM.Appointment</e:outlookmessageclass>" + strBodyDescription + strBodyTime + strBodyTo + "<mapi:finvited dt:dt=\"boolean\">"+( itemInfo.GetBoolInt(itemInfo.IsFinvited))+"</mapi:finvited></g:prop></g:set></g:propertyupdate>";
				postData = Encode.GetBytes(xmlBody);
				objRequest.ContentType = "text/xml";
				objRequest.ContentLength = postData.Length;
				// Get the Request's Stream and write  data to strmPost use strmPost.Write(); .
				strmPost = objRequest.GetRequestStream();
				strmPost.Write(postData, 0, postData.Length);
				strmPost.Close();     // if not use this sentnece will not send the information to web server . 

				objResponse = objRequest.GetResponse();
				strmResponse = objResponse.GetResponseStream();
				// The body is not read. GetResponse throws a WebException on an error status, so
				// reaching this line means the request succeeded.
				objResponse.Close();
				strmResponse.Close();
				
			} 
			catch(Exception ex) {
				// mangle the exception error message to indicate which function is at fault
				throw new Exception("can't create item " + ex.ToString()) ;
			}
			finally {
				if (strmPost != null) strmPost.Close();
				if (strmResponse != null) strmResponse.Close();
			}
		}

        /// <summary>
        /// Sends the item to calendarUri as given, not under Url. startdate and enddate are put in
        /// as they are, so they must already be in the form FormatDate returns.
        /// </summary>
        public void CreateCalendarItem(string bid, string username, string calendarUri, string subject, string startdate, string enddate)
        {
            byte[] postData = null;
            Stream strmPost = null, strmResponse = null;
            string AttendeeName = username;
            try
            {
                objRequest = (HttpWebRequest)WebRequest.Create(calendarUri);

                objRequest.Credentials = Session.Credentials;
                //Microsoft Exchange
                objRequest.Method = "PROPPATCH";
                string bodyHead = "xmlns:g=\"DAV:\" xmlns:e=\"http://schemas.microsoft.com/exchange/\" xmlns:mapi=\"http://schemas.microsoft.com/mapi/\" xmlns:mapit=\"http://schemas.microsoft.com/mapi/proptag/\" xmlns:x=\"xml:\" xmlns:cal=\"urn:schemas:calendar:\" xmlns:dt=\"urn:uuid:c2f41010-65b3-11d1-a29f-00aa00c14882/\" xmlns:header=\"urn:schemas:mailheader:\" xmlns:mail=\"urn:schemas:httpmail:\"";
                // Fixed values: busy, confirmed, not all-day, response requested, and a reminder
                // offset of 900 seconds (15 minutes).
                string strBodyTime = "<cal:location> </cal:location><cal:dtstart dt:dt=\"dateTime.tz\">" + startdate + "</cal:dtstart><cal:dtend dt:dt=\"dateTime.tz\">" + enddate + "</cal:dtend><cal:instancetype dt:dt=\"int\">0</cal:instancetype><cal:busystatus>BUSY</cal:busystatus><cal:meetingstatus>CONFIRMED</cal:meetingstatus><cal:alldayevent dt:dt=\"boolean\">0</cal:alldayevent><cal:responserequested dt:dt=\"boolean\">1</cal:responserequested><cal:reminderoffset dt:dt=\"int\">900</cal:reminderoffset>";


                // The username is the only recipient in the to header.
                string strBodyTo = "<header:to>" + SecurityElement.Escape(AttendeeName) + "</header:to>";
                string strBodyDescription = "<mail:subject>" + SecurityElement.Escape(subject) + "</mail:subject><mail:htmldescription>【DEMO】" + SecurityElement.Escape(subject) + "</mail:htmldescription>";
                string xmlBody = "<?xml version=\"1.0\"?><g:propertyupdate " + bodyHead + "><g:set><g:prop><g:contentclass>urn:content-classes:appointment</g:contentclass><e:outlookmessageclass>IPM.Appointment</e:outlookmessageclass>" + strBodyDescription + strBodyTime + strBodyTo + "<mapi:finvited dt:dt=\"boolean\">1</mapi:finvited></g:prop></g:set></g:propertyupdate>";
              
                postData = Encode.GetBytes(xmlBody);
                objRequest.ContentType = "text/xml";
                // This must be the byte count, not xmlBody.Length. "【DEMO】" is 6 characters but 10
                // bytes in UTF-8, because each bracket takes 3 bytes.
                objRequest.ContentLength = postData.Length;
                // Get the Request's Stream and write  data to strmPost use strmPost.Write(); .
                strmPost = objRequest.GetRequestStream();
                strmPost.Write(postData, 0, postData.Length);
                strmPost.Close();     // if not use this sentnece will not send the information to web server . 
                objResponse = objRequest.GetResponse();
                strmResponse = objResponse.GetResponseStream();
                objResponse.Close();
                strmResponse.Close();
               
            }
            catch (Exception ex)
            {
                // mangle the exception error message to indicate which function is at fault
                throw new Exception("can't create item " + ex.ToString());
            }
            finally
            {
                if (strmPost != null) strmPost.Close();
                if (strmResponse != null) strmResponse.Close();
            }
        }
		/// <summary> 
		/// Get Information of Login user // it can't use now 
		/// </summary>
		public void GetInfo() {
		}
	
		/// <summary> 
		/// Search all items by conditions as to the parameter 
		/// </summary> 
		/// <param name="xmlSearchBody"> Condition of search </param> 
		/// <returns> The result of Searching. </returns> 
		public XmlDocument SearchItems(string xmlSearchBody) {
			byte[] postData=null;
			Stream strmPost=null, strmResponse=null;
			XmlDocument result=null;
		
			try {
				objRequest = (HttpWebRequest)WebRequest.Create(Url);

				objRequest.Credentials = Session.Credentials ;
				objRequest.Method = "SEARCH";
				postData = Encode.GetBytes(xmlSearchBody);
				objRequest.ContentType = "text/xml";
				objRequest.ContentLength = postData.Length;
				strmPost = objRequest.GetRequestStream();
				strmPost.Write(postData, 0, postData.Length);
				strmPost.Close();     // if not use this sentnece will not send the information to web server . 

				objResponse = objRequest.GetResponse();
				strmResponse = objResponse.GetResponseStream();
				result=new XmlDocument();
				// With no resolver, DTDs and external entities named in the reply are not fetched
				// while loading.
				result.XmlResolver = null;
				result.Load(strmResponse);
				strmResponse.Close();
				objResponse.Close();
				return result ;

			} 
			catch(Exception ex) {
				throw new  Exception("Can't get the data" + ex.ToString());
			}
			finally {
				if (strmPost != null) strmPost.Close();
				if (strmResponse != null) strmResponse.Close();
			}
			
		}

		/// <summary> 
		/// Get fields in Items 
		/// </summary> 
		/// <param name="strBody"></param> 
		/// <returns> Return the Fields as the strBody specifies . </returns> 
		public XmlDocument GetItemFieldValue(string  strBody) {
			byte[] postData=null;
			Stream strmPost=null, strmResponse=null;
			XmlDocument result=null;
		
			try {
				objRequest = (HttpWebRequest)WebRequest.Create(Url);

				objRequest.Credentials = Session.Credentials ;
				objRequest.Method = "PROPFIND";
				postData = Encode.GetBytes(strBody);
				objRequest.ContentType = "text/xml";
				objRequest.ContentLength = postData.Length;
				strmPost = objRequest.GetRequestStream();
				strmPost.Write(postData, 0, postData.Length);
				strmPost.Close();     // if not use this sentnece will not send the information to web server . 

				objResponse = objRequest.GetResponse();
				strmResponse = objResponse.GetResponseStream();
				result=new XmlDocument();
				result.XmlResolver = null;
				result.Load(strmResponse);
				strmResponse.Close();
				objResponse.Close();

				return result ;
			} 
			catch(Exception ex) {
				throw new  Exception("Can't get the data" + ex.ToString());
			}
			finally {
				if (strmPost != null) strmPost.Close();
				if (strmResponse != null) strmResponse.Close();
			}
		}
		
		/// <summary> 
		/// Delete the item as url specifies. 
		/// </summary> 
		/// <param name="url"></param> 
		public void DeleteItem(String url ) {
			try {
				objRequest = (HttpWebRequest)WebRequest.Create(url);

				objRequest.Credentials = Session.Credentials ;
				objRequest.Method = "DELETE";
				objResponse = objRequest.GetResponse();
				objResponse.Close();
			} 
			catch(Exception ex) {
				throw new  Exception("Can't delete the item" + ex.ToString());
			}
		}

		/// <summary> 
		/// Create a Folder in the mailbox 
		/// </summary> 
		/// <param name="folderName"> The Folder Name As user wants </param> 
		public void CreateFolder(string folderName) {
			try {
				objRequest = (HttpWebRequest)WebRequest.Create(Url+"/"+folderName);
				objRequest.Credentials = Session.Credentials ;
				objRequest.Method = "MKCOL";
				objResponse = objRequest.GetResponse();
				objResponse.Close();
			} 
			catch(Exception ex) {
				throw new  Exception("Can't create the foder" + ex.ToString());
			}
		}
	
	}
}
