/*
 * xUnit tests that drive the Book site's account pages through Site objects, each used as one
 * browser session, and check the final URL, page HTML and alert texts as well as the users_users
 * rows read directly through DBHelper. Each test registers its own random user name, so tests in
 * the shared site collection do not see each other's accounts.
 */
using System;
using System.Data.SqlClient;
using Xunit;

[Collection("site")]
public class AccountTests
{
    static object Scalar(string sql, string name)
    {
        return DBHelper.Instance.ExeScalar(sql, new[] { new SqlParameter("@n", name) });
    }

    static int Uid(string name)
    {
        object o = Scalar("select uid from users_users where username=@n", name);
        // A missing user gives 0 instead of an exception.
        return o == null ? 0 : Convert.ToInt32(o);
    }

    static string NewName()
    {
        // "acc" plus the first 10 hex digits of a new GUID, 13 characters in all, so each call
        // gives a name no other test uses.
        return "acc" + Guid.NewGuid().ToString("N").Substring(0, 10);
    }

    static Site Register(string name)
    {
        Site s = new Site();
        s.Get("check.aspx");
        // Every account gets password pw1, which the login and profile tests rely on.
        s.Post("username=" + name, "password=pw1", "confirmpassword=pw1", "email=" + name + "@example.com", "txt_displayname=张三", "submit=注册");
        return s;
    }

    static Site Login(string name, string pwd)
    {
        Site s = new Site();
        s.Get("login.aspx");
        s.Post("txt_username=" + name, "txt_pwd=" + pwd, "Button1=登录");
        return s;
    }

    [Fact]
    public void Register_AddsUserAndSignsIn_NameTakenIsRefused()
    {
        string name = NewName();
        Site s = Register(name);
        Assert.EndsWith("/Book/", s.Url);
        Assert.Contains("您好,<a href='../MyProfile.aspx' class='u'>" + name + "</a>", s.Html);
        Assert.Equal(name + "@example.com", Scalar("select email from users_users where username=@n", name));

        // Registering the same name again must be refused, stay on check.aspx and leave the row
        // count at 1.
        Site again = Register(name);
        Assert.Contains("用户名存在", again.Alerts);
        Assert.Contains("check.aspx", again.Url);
        Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from users_users where username=@n", name)));
    }

    [Fact]
    public void Login_SignsIn_WrongPasswordOrNameIsRefused()
    {
        string name = NewName();
        Register(name);
        Site s = Login(name, "pw1");
        Assert.EndsWith("/Book/", s.Url);
        Assert.Contains(">" + name + "</a>", s.Html);

        // A wrong password and an unknown name give the same message, and the session stays signed
        // out, so MyProfile redirects to login.
        foreach (Site bad in new[] { Login(name, "wrong"), Login(name + "x", "pw1") })
        {
            Assert.Contains("用户名或者密码错误", bad.Alerts);
            bad.Get("MyProfile.aspx");
            Assert.Contains("/login.aspx", bad.Url);
        }
    }

    [Fact]
    public void Logout_SignsOut_MasterShowsSignInLinkAgain()
    {
        string name = NewName();
        Site s = Register(name);
        s.Get("Logout.aspx");
        Assert.EndsWith("/Book/", s.Url);
        Assert.Contains("<a href='../login.aspx'  class='u'>登陆</a>", s.Html);
        Assert.DoesNotContain(name, s.Html);
        s.Get("MyProfile.aspx");
        Assert.Contains("/login.aspx", s.Url);
    }

    [Fact]
    public void PasswordHelpPageOpens()
    {
        Site s = new Site();
        s.Get("login.aspx");
        Assert.Contains("getpassword.aspx", s.Html);
        s.Get("getpassword.aspx");
        Assert.Equal(200, s.Status);
        Assert.Contains("请联系系统管理员重置您的密码", s.Html);
    }

    [Fact]
    public void MyProfile_ShowsAndUpdates_EmptyPasswordKeepsOld_AnonymousGoesToLogin()
    {
        Site anon = new Site();
        anon.Get("MyProfile.aspx");
        Assert.Contains("/login.aspx", anon.Url);

        string name = NewName();
        Site s = Register(name);
        s.Get("MyProfile.aspx");
        Assert.Contains("value=\"" + name + "@example.com\"", s.Html);
        Assert.Contains("value=\"张三\"", s.Html);
        // No password fields are posted; the check below that the stored password is still pw1
        // shows an empty password keeps the old one.
        s.Post("email=new" + name + "@example.com", "tel=12345", "ddl_sex=女", "cb_ismgr=on", "submit=保存");
        Assert.Contains("更新成功", s.Alerts);
        Assert.Equal(1, Convert.ToInt32(Scalar("select ismgr from users_users where username=@n", name)));
        Assert.Equal("new" + name + "@example.com", Scalar("select email from users_users where username=@n", name));
        Assert.Equal("12345", Scalar("select tel from users_users where username=@n", name));
        Assert.Equal("女", Scalar("select sex from users_users where username=@n", name));
        Assert.Equal("pw1", Scalar("select password from users_users where username=@n", name));

        s.Get("MyProfile.aspx");
        Assert.Contains("value=\"12345\"", s.Html);
        s.Post("password=pw2", "confirmpassword=pw2", "submit=保存");
        Assert.Contains(">" + name + "</a>", Login(name, "pw2").Html);
        Assert.Contains("用户名或者密码错误", Login(name, "pw1").Alerts);
    }

    [Fact]
    public void Home_RedirectsToBook_ReminderPopupOnlyForNearPopEntries_HeaderShowsNameAndAdminLink()
    {
        string name = NewName();
        Site s = Register(name);
        int uid = Uid(name);
        // Inserts a schedule row for this user whose start and end are the given minutes from now,
        // with ispop as given.
        Action<int, int, int> add = (from, to, pop) => DBHelper.Instance.ExeNonquery(
            "insert into book_schedular(title,begintime,endtime,uid,ispop) values('t',@b,@e,@u,@p)",
            new[] { new SqlParameter("@b", DateTime.Now.AddMinutes(from)), new SqlParameter("@e", DateTime.Now.AddMinutes(to)),
                new SqlParameter("@u", uid), new SqlParameter("@p", pop) });

        s.Get("Default.aspx");
        Assert.EndsWith("/Book/", s.Url);
        // Comparing the whole array proves the expiry notice is the only alert on the home page.
        Assert.Equal(new[] { "产品已经到期" }, s.Alerts.ToArray());
        Assert.Contains(">" + name + "</a>", s.Html);
        Assert.DoesNotContain("../Admin/_default.aspx", s.Html);
        Assert.DoesNotContain("事件提醒", s.Html);

        // An entry in progress without ispop, one with ispop starting in 60 minutes and one that
        // ended 30 minutes ago must all leave out the reminder.
        add(-5, 30, 0);
        add(60, 120, 1);
        add(-120, -30, 1);
        s.Get("Book/Default.aspx");
        Assert.DoesNotContain("事件提醒", s.Html);

        // With ispop and starting in 10 minutes, this entry alone shows the reminder, with a count
        // of 1.
        add(10, 70, 1);
        s.Get("Book/Default.aspx");
        Assert.Contains("事件提醒", s.Html);
        Assert.Contains("你的日历当前有 <b>1</b> 个事件", s.Html);

        // A separate signed-out session grants the role, and the user's existing session shows the
        // admin link on its next page load.
        Site admin = new Site();
        admin.Get("Book/InitAdminRole.aspx");
        admin.Post("TextBox1=" + name, "Button1=设为管理员");
        s.Get("Book/Default.aspx");
        Assert.Contains("../Admin/_default.aspx", s.Html);
    }

    [Fact]
    public void InitAdminRole_TwiceForNewName_GivesOneUserAndOneAdminRow()
    {
        string name = NewName();
        Site s = new Site();
        // The first pass creates the user; the second must still report success without adding a
        // second user or role row.
        for (int i = 0; i < 2; i++)
        {
            s.Get("Book/InitAdminRole.aspx");
            s.Post("TextBox1=" + name, "Button1=设为管理员");
            Assert.Contains("设置成功", s.Alerts);
        }
        Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from users_users where username=@n", name)));
        Assert.Equal(1, Convert.ToInt32(DBHelper.Instance.ExeScalar(
            "select count(*) from users_usersinroles where uid=@u and rolename='administrators'", new[] { new SqlParameter("@u", Uid(name)) })));
    }

    [Fact]
    public void DenyPageOpens()
    {
        Site s = new Site();
        s.Get("Book/deny.aspx");
        Assert.Equal(200, s.Status);
        Assert.Contains("没有权限", s.Html);
    }
}
