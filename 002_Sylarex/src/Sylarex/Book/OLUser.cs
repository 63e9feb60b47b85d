/*
 * Holds a user's name, password and domain. Code outside the class can only create one through the
 * GetUser factories, because the constructor is private, and the properties stay writable
 * afterwards.
 */
namespace Sylarex.Book
{
	public class OLUser
	{
		private string m_Name;
		private string m_Password;
		private string m_Domain;

		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}
		public string Password
		{
			get { return m_Password; }
			set { m_Password = value; }
		}
		public string Domain
		{
			get { return m_Domain; }
			set { m_Domain = value; }
		}

		private OLUser(string name, string password, string domain)
		{
			m_Name = name;
			m_Password = password;
			m_Domain = domain;
		}
		public static OLUser GetUser(string name, string password, string domain)
		{
			return new OLUser(name, password, domain);
		}
		public static OLUser GetUser(string name, string password)
		{
			// The two-argument overload stores string.Empty as the domain, not null.
			return new OLUser(name, password, string.Empty);
		}
	}
}
