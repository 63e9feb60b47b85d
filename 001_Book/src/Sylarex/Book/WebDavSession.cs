using System;
using System.Net;

namespace Sylarex.Book
{
    /// <summary>
    /// Holds the mailbox URL, credentials and optional proxy used for WebDAV requests.
    /// </summary>
    public class WebDavSession
    {
        private string m_UserMailUrl;

        // Credentials to use.
        private ICredentials m_Credentials;
        // Will we use a proxy. This is NULL by default.
        private WebProxy m_Proxy;

        // The user's Exchange Mailbox URL.

        public string UserMailUrl
        {
            get { return m_UserMailUrl; }
            set { m_UserMailUrl = value; }
        }

        public WebProxy Proxy
        {
            get { return m_Proxy; }
            set { m_Proxy = value; }
        }

        // Gets the credentials to use when accessing resources from the Exchange Server.

        public ICredentials Credentials
        {
            get { return m_Credentials; }
            set { m_Credentials = value; }
        }

        // Create a session with the given credentials and no Proxy.
        public static WebDavSession GetSession(ICredentials obj)
        {
            WebDavSession session = new WebDavSession();
            session.Credentials = obj;
            return session;
        }

        // Creates a new instance with the credentials of the specified user.
        // A Proxy can also optionally be specified.
        public static WebDavSession GetSession(OLUser user)
        {
            // With an empty URL, the session gets a plain NetworkCredential.
            return GetSession(user, string.Empty);
        }

        public static WebDavSession GetSession(OLUser user, WebProxy proxy)
        {
            return GetSession(user, string.Empty, proxy);
        }

        public static WebDavSession GetSession(OLUser user, string userMailUrl)
        {
            return GetSession(user, userMailUrl, null);
        }

        public static WebDavSession GetSession(OLUser user, string userMailUrl, WebProxy proxy)
        {
            WebDavSession session = new WebDavSession();
            session.UserMailUrl = userMailUrl;
            session.Proxy = proxy;


            // With an empty URL, a plain credential is used. With a URL, no domain means Basic and
            // a domain means NTLM. user.Domain must not be null once a URL is given.
            if (string.IsNullOrEmpty(userMailUrl))
            {
                session.Credentials = new NetworkCredential(user.Name, user.Password, user.Domain);
            }
            else if (user.Domain.Equals(string.Empty))
            {
                CredentialCache credentials = new CredentialCache();
                // CredentialCache supplies these credentials only for requests under this URI
                // using this scheme.
                credentials.Add(new Uri(userMailUrl), "BASIC", new NetworkCredential(user.Name, user.Password));
                session.Credentials = credentials;
            }
            else
            {
                CredentialCache credentials = new CredentialCache();
                credentials.Add(new Uri(userMailUrl), "NTLM", new NetworkCredential(user.Name, user.Password, user.Domain));
                session.Credentials = credentials;
            }

            return session;
        }
    }
}
