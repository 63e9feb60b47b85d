using System;
using System.Data.SqlClient;
using System.Web;
using Book.BLL;

/// <summary>
/// The signed-in user: forms authentication keeps the user's uid as the identity name.
/// </summary>
public class UserHelper
{
    /// <summary>
    /// The uid of the signed-in user, 0 when nobody is signed in.
    /// </summary>
    public static int GetUserId
    {
        get
        {
            HttpContext context = HttpContext.Current;
            int uid = 0;
            if (context != null && context.User != null && context.User.Identity.IsAuthenticated)
            {
                int.TryParse(context.User.Identity.Name, out uid);
            }
            return uid;
        }
    }

    public static string GetUserName
    {
        get
        {
            object name = DBHelper.Instance.ExeScalar("select username from users_users where uid=@uid", new SqlParameter[] { new SqlParameter("@uid", GetUserId) });
            return name == null ? "" : name.ToString();
        }
    }

    public static bool IsInRole(string role)
    {
        return IsInAnyRoles(role);
    }

    /// <summary>
    /// True when the user has one of the roles in roles, separated by ";".
    /// </summary>
    public static bool IsInAnyRoles(string roles)
    {
        int uid = GetUserId;
        if (uid <= 0)
        {
            return false;
        }
        string[] userroles = UsersHelper.GetUserRolesString(uid).Split(';');
        foreach (string role in (roles ?? "").Split(';'))
        {
            foreach (string userrole in userroles)
            {
                if (role.Trim() != "" && string.Equals(role.Trim(), userrole, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
