/*
 * Holds the mail URL, proxy and credentials for WebDAV requests. The static GetSession overloads
 * build each instance. All OLUser overloads funnel into the three-argument version, which defaults
 * the URL to empty and the proxy to null. With no URL, one NetworkCredential is used. With a URL,
 * the credential goes into a CredentialCache that binds it to that URI under the "BASIC" scheme,
 * and the domain is included only when user.Domain is non-empty.
 */
using System;
using System.Net;

namespace Sylarex.Book
{
    public class WebDavSession
    {
        private string m_UserMailUrl;
        private System.Net.ICredentials m_Credentials;
        private WebProxy m_Proxy;

        public String UserMailUrl
        {
            get { return this.m_UserMailUrl; }
            set { this.m_UserMailUrl = value; }
        }


        public WebProxy Proxy
        {
            get { return this.m_Proxy; }
            set { this.m_Proxy = value; }
        }

        public System.Net.ICredentials Credentials
        {
            get { return this.m_Credentials; }
            set { this.m_Credentials = value; }
        }

        /// <summary>
        /// Sets only Credentials, so UserMailUrl and Proxy stay null. The OLUser overloads set
        /// UserMailUrl to an empty string instead.
        /// </summary>
        public static WebDavSession GetSession(System.Net.ICredentials obj)
        {
            WebDavSession aSession = new WebDavSession();
            aSession.Credentials = obj;
            return aSession;
        }
        public static WebDavSession GetSession(OLUser user)

        {
            return GetSession(user, String.Empty);
        }

        public static WebDavSession GetSession(OLUser user, WebProxy proxy)
        {
            return GetSession(user, String.Empty, proxy);
        }

        public static WebDavSession GetSession(OLUser user, String userMailUrl)
        {
            return GetSession(user, userMailUrl, null);
        }

        public static WebDavSession GetSession(OLUser user, String userMailUrl, WebProxy proxy)
        {
            WebDavSession aSession = new WebDavSession();
            aSession.UserMailUrl = userMailUrl;
            aSession.Proxy = proxy;
            // With no URL there is no URI to key a cache on, so a plain credential is used,
            // carrying name, password and domain.
            if (String.IsNullOrEmpty(userMailUrl))
            {
                aSession.Credentials = new System.Net.NetworkCredential(user.Name, user.Password, user.Domain);
            }
            else if (user.Domain.Equals(String.Empty))
            {
                // Here the URL is non-empty and the domain empty. The cache returns this
                // credential only for requests whose URI matches the prefix and whose scheme is
                // BASIC. new Uri throws if userMailUrl is not an absolute URI.
                CredentialCache cred = new System.Net.CredentialCache();
                cred.Add(
                  new System.Uri(userMailUrl),
                  "BASIC",
                  new System.Net.NetworkCredential(user.Name, user.Password));
                aSession.Credentials = cred;
            }
            else
            {
                // Same binding as the branch above, but the credential also carries user.Domain.
                CredentialCache cred = new System.Net.CredentialCache();
                cred.Add(
                  new System.Uri(userMailUrl),
                  "BASIC",
                  new System.Net.NetworkCredential(user.Name, user.Password, user.Domain));
                aSession.Credentials = cred;
            }
            return aSession;
        }
    }
}
