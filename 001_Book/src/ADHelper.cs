using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;

public class ADUserInfo
{
    public string DisplayName { get; set; }
    public string Email { get; set; }
}

/// <summary>
/// Searches the directory named in app_data/ad.xml (rows "path", "username", "password": the
/// LDAP address with its search base and the account that reads it).
/// </summary>
public class ADHelper
{
    /// <summary>
    /// The people whose name, display name or e-mail address contains key; null when none is found.
    /// </summary>
    public static List<ADUserInfo> SearchAdUsers(string key)
    {
        DataTable dt = Helper.ReadConfigXml(BookConst.Adpath);
        string k = (key ?? "").Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29");
        k = k == "" ? "*" : "*" + k + "*";
        List<ADUserInfo> users = new List<ADUserInfo>();
        using (DirectoryEntry root = new DirectoryEntry(Helper.ReadConfigValue(dt, "path").ToString(),
            Helper.ReadConfigValue(dt, "username").ToString(), Helper.ReadConfigValue(dt, "password").ToString()))
        using (DirectorySearcher searcher = new DirectorySearcher(root, "(&(objectClass=person)(|(cn=" + k + ")(displayName=" + k + ")(mail=" + k + ")))"))
        {
            searcher.PropertiesToLoad.Add("displayName");
            searcher.PropertiesToLoad.Add("mail");
            foreach (SearchResult sr in searcher.FindAll())
            {
                ADUserInfo user = new ADUserInfo();
                user.DisplayName = First(sr, "displayName");
                user.Email = First(sr, "mail");
                users.Add(user);
            }
        }
        return users.Count > 0 ? users : null;
    }

    // Mono gives null for an attribute the entry lacks.
    private static string First(SearchResult sr, string name)
    {
        ResultPropertyValueCollection values = sr.Properties[name];
        return values != null && values.Count > 0 ? values[0].ToString() : "";
    }
}
