/*
 * Holds a user name, password and domain. The constructor is private, so instances come only from
 * the two GetUser factories. All three properties can still be changed after creation.
 */
namespace Sylarex.Book
{
    public class OLUser
    {
        private string m_Domain;
        private string m_Name;
        private string m_Password;

        private OLUser(string name, string password, string domain)
        {
            this.m_Name = name;
            this.m_Password = password;
            this.m_Domain = domain;
        }

        /// <summary>
        /// The two-argument form sets the domain to string.Empty rather than null.
        /// </summary>
        public static OLUser GetUser(string name, string password)
        {
            return new OLUser(name, password, string.Empty);
        }

        public static OLUser GetUser(string name, string password, string domain)
        {
            return new OLUser(name, password, domain);
        }

        public string Domain
        {
            get
            {
                return this.m_Domain;
            }
            set
            {
                this.m_Domain = value;
            }
        }

        public string Name
        {
            get
            {
                return this.m_Name;
            }
            set
            {
                this.m_Name = value;
            }
        }

        public string Password
        {
            get
            {
                return this.m_Password;
            }
            set
            {
                this.m_Password = value;
            }
        }
    }
}
