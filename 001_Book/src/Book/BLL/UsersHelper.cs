/*
 * Keeps accounts in users_users and role links in users_usersinroles, and signs users in with
 * forms authentication, using the uid as the identity name. Login, LoginAd and Register all end in
 * SignIn, which writes the cookie and also sets the principal for the current request. Roles are
 * linked to users by name, not by id, so renaming or deleting a role in users_roles also has to
 * rewrite or delete the matching link rows, and it has to do that first. Each method runs its SQL
 * through DBHelper.Instance, so every call opens and closes its own connection, and no two calls
 * share a transaction.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Web;
using System.Web.Security;

namespace Book.BLL
{
    /// <summary>
    /// Users, roles and signing in and out.
    /// </summary>
    public class UsersHelper
    {
        /// <summary>
        /// The cookie is persistent (true) and holds only the uid, and it is only read back on
        /// later requests. The principal set below is what lets code running later in this same
        /// request see the user as signed in. That principal carries no roles, because role checks
        /// read users_usersinroles instead.
        /// </summary>
        private static void SignIn(int uid)
        {
            FormsAuthentication.SetAuthCookie(uid.ToString(), true);
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(uid.ToString(), "Forms"), new string[0]);
        }

        /// <summary>
        /// Signs the user in and gives the uid, or 0 when the name or password is wrong.
        /// </summary>
        public static int Login(string username, string password)
        {
            // ExeScalar gives null when no row matches both the name and the password, and that
            // null is how a failed sign-in is told apart.
            object uid = DBHelper.Instance.ExeScalar("select uid from users_users where username=@username and password=@password",
                new SqlParameter[] { new SqlParameter("@username", username), new SqlParameter("@password", password) });
            if (uid == null)
            {
                return 0;
            }
            SignIn(int.Parse(uid.ToString()));
            return int.Parse(uid.ToString());
        }

        /// <summary>
        /// Signs in the Windows user "DOMAIN\name" or "name", adding the user when missing;
        /// not a user already signed in here (whose name is a uid).
        /// </summary>
        public static void LoginAd(string name)
        {
            // Because && binds tighter than ||, this returns on an empty name, or when the current
            // user already carries a forms identity. A request with no user, or with a Windows
            // identity, goes on.
            if (string.IsNullOrEmpty(name) || HttpContext.Current.User != null && HttpContext.Current.User.Identity is FormsIdentity)
            {
                return;
            }
            // Only the part after the first backslash is kept: "DOMAIN\alice" becomes "alice", and
            // "alice" stays as it is.
            if (name.Contains("\\"))
            {
                name = name.Substring(name.IndexOf('\\') + 1);
            }
            SqlParameter[] paras = { new SqlParameter("@username", name) };
            object uid = DBHelper.Instance.ExeScalar("select uid from users_users where username=@username", paras);
            // A first visit adds a row with the name as both username and display name and with no
            // password. scope_identity() in the same batch gives the new uid, so the rest of the
            // path is the same as for an existing user.
            if (uid == null)
            {
                uid = DBHelper.Instance.ExeScalar("insert into users_users(username,displayname) values(@username,@username) select scope_identity()",
                    new SqlParameter[] { new SqlParameter("@username", name) });
            }
            SignIn(int.Parse(uid.ToString()));
        }

        public static void Logout()
        {
            // SignOut removes the cookie. Abandoning the session also drops the DataSets that
            // Helper.GetSession keeps there.
            FormsAuthentication.SignOut();
            HttpContext.Current.Session.Abandon();
        }

        /// <summary>
        /// Adds the user and signs them in; 0 when the name is taken.
        /// </summary>
        public static int Register(string username, string password, string displayname, string office, string fax, string tel,
            string email, string department, string avtor, string avtorbig, string title, string staffcode, string intro)
        {
            // AddUser already gives 0 for a taken name, so only a positive uid is signed in.
            int uid = AddUser(username, password, displayname, office, fax, tel, email, department, avtor, avtorbig, title, staffcode, intro);
            if (uid > 0)
            {
                SignIn(uid);
            }
            return uid;
        }

        /// <summary>
        /// Adds the user and gives the new uid; 0 when the name is taken.
        /// </summary>
        public static int AddUser(string username, string password, string displayname, string office, string fax, string tel,
            string email, string department, string avtor, string avtorbig, string title, string staffcode, string intro)
        {
            SqlParameter[] paras = {
                new SqlParameter("@username", username), new SqlParameter("@password", password),
                new SqlParameter("@displayname", displayname), new SqlParameter("@office", office),
                new SqlParameter("@fax", fax), new SqlParameter("@tel", tel), new SqlParameter("@email", email),
                new SqlParameter("@department", department), new SqlParameter("@avtor", avtor),
                new SqlParameter("@title", title), new SqlParameter("@staffcode", staffcode), new SqlParameter("@intro", intro) };
            // The name check is a separate call made before the insert, and a match gives 0
            // without writing anything.
            if (DBHelper.Instance.ExeScalar("select uid from users_users where username=@username", new SqlParameter[] { new SqlParameter("@username", username) }) != null)
            {
                return 0;
            }
            // The insert and scope_identity() run as one batch, so the uid returned is the one
            // this insert created.
            object uid = DBHelper.Instance.ExeScalar(@"insert into users_users(username,password,displayname,office,fax,tel,email,department,avtor,title,staffcode,intro)
values(@username,@password,@displayname,@office,@fax,@tel,@email,@department,@avtor,@title,@staffcode,@intro) select scope_identity()", paras);
            return int.Parse(uid.ToString());
        }

        /// <summary>
        /// An empty password keeps the old one.
        /// </summary>
        public static void UpdateUser(int uid, string username, string password, string email, string department, string displayname,
            string tel, string fax, string office, string title, string staffcode, string avtor, string sex, string intro,
            string ismgr, string issec, string isstaff)
        {
            // ismgr, issec and isstaff must be integer text, because int.Parse throws on anything
            // else before either update runs. A null password becomes "" here, which the check
            // below treats the same as empty.
            SqlParameter[] paras = {
                new SqlParameter("@uid", uid), new SqlParameter("@password", password ?? ""), new SqlParameter("@email", email),
                new SqlParameter("@department", department), new SqlParameter("@displayname", displayname),
                new SqlParameter("@tel", tel), new SqlParameter("@fax", fax), new SqlParameter("@office", office),
                new SqlParameter("@title", title), new SqlParameter("@staffcode", staffcode), new SqlParameter("@avtor", avtor),
                new SqlParameter("@sex", sex), new SqlParameter("@intro", intro), new SqlParameter("@ismgr", int.Parse(ismgr)),
                new SqlParameter("@issec", int.Parse(issec)), new SqlParameter("@isstaff", int.Parse(isstaff)) };
            // This statement sets every listed column except the password, which is written
            // separately below.
            DBHelper.Instance.ExeNonquery(@"update users_users set email=@email,department=@department,displayname=@displayname,tel=@tel,fax=@fax,
office=@office,title=@title,staffcode=@staffcode,avtor=@avtor,sex=@sex,intro=@intro,ismgr=@ismgr,issec=@issec,isstaff=@isstaff where uid=@uid", paras);
            if (!string.IsNullOrEmpty(password))
            {
                DBHelper.Instance.ExeNonquery("update users_users set password=@password where uid=@uid",
                    new SqlParameter[] { new SqlParameter("@password", password), new SqlParameter("@uid", uid) });
            }
        }

        public static void DeleteUser(int uid)
        {
            SqlParameter[] paras = { new SqlParameter("@uid", uid) };
            // Both deletes run in one batch with the role links first, so no link row is left
            // pointing at the removed uid.
            DBHelper.Instance.ExeNonquery("delete from users_usersinroles where uid=@uid delete from users_users where uid=@uid", paras);
        }

        public static DataTable GetUserInfoById(int uid)
        {
            // When the uid does not exist, this gives an empty table, not null.
            return DBHelper.Instance.ExeDataSet("select * from users_users where uid=@uid", new SqlParameter[] { new SqlParameter("@uid", uid) }).Tables[0];
        }

        /// <summary>
        /// Users whose name contains key.
        /// </summary>
        public static DataSet GetAllUsers(string key)
        {
            // key goes inside %...%, so null or "" matches every user. A % or _ inside key keeps
            // its LIKE meaning.
            return DBHelper.Instance.ExeDataSet("select * from users_users where username like @key order by uid",
                new SqlParameter[] { new SqlParameter("@key", "%" + (key ?? "") + "%") });
        }

        public static DataTable GetAllRoles()
        {
            return DBHelper.Instance.ExeDataSet("select * from users_roles order by id").Tables[0];
        }

        /// <summary>
        /// The user's roles joined with ";".
        /// </summary>
        public static string GetUserRolesString(int uid)
        {
            DataTable dt = DBHelper.Instance.ExeDataSet("select rolename from users_usersinroles where uid=@uid",
                new SqlParameter[] { new SqlParameter("@uid", uid) }).Tables[0];
            List<string> roles = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                roles.Add(dr["rolename"].ToString());
            }
            // A user with no roles gives "", which splits on ";" into one empty entry.
            // UserHelper.IsInAnyRoles never matches that entry, because it skips blank roles.
            return string.Join(";", roles.ToArray());
        }

        public static void UpdateUserRoles(int uid, string[] roles)
        {
            // All the old links are removed first, then there is one insert per entry, so the
            // result is exactly roles and an empty array leaves the user with no roles. Each
            // statement is its own call, so a failure part way through leaves only the entries
            // inserted before it.
            DBHelper.Instance.ExeNonquery("delete from users_usersinroles where uid=@uid", new SqlParameter[] { new SqlParameter("@uid", uid) });
            foreach (string role in roles)
            {
                DBHelper.Instance.ExeNonquery("insert into users_usersinroles(uid,rolename) values(@uid,@rolename)",
                    new SqlParameter[] { new SqlParameter("@uid", uid), new SqlParameter("@rolename", role) });
            }
        }

        public static void CreateRoles(string rolename)
        {
            // A role added here always gets issystem 0.
            DBHelper.Instance.ExeNonquery("insert into users_roles(rolename,issystem) values(@rolename,0)",
                new SqlParameter[] { new SqlParameter("@rolename", rolename) });
        }

        /// <summary>
        /// Renames the role; the users in it keep it under the new name.
        /// </summary>
        public static void UpdateRoles(int id, string rolename)
        {
            SqlParameter[] paras = { new SqlParameter("@id", id), new SqlParameter("@rolename", rolename) };
            // The link rows are renamed first because their subquery reads the old name from
            // users_roles. Run after the second statement, it would find the new name and match
            // nothing.
            DBHelper.Instance.ExeNonquery(@"update users_usersinroles set rolename=@rolename where rolename=(select rolename from users_roles where id=@id)
update users_roles set rolename=@rolename where id=@id", paras);
        }

        public static void DeleteRoles(int id)
        {
            SqlParameter[] paras = { new SqlParameter("@id", id) };
            // The order is the same as in UpdateRoles: the links are found by the role's current
            // name, which is gone once the users_roles row is deleted.
            DBHelper.Instance.ExeNonquery(@"delete from users_usersinroles where rolename=(select rolename from users_roles where id=@id)
delete from users_roles where id=@id", paras);
        }
    }
}
