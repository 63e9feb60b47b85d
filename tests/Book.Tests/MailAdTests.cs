/*
 * Tests outgoing mail and directory sign-in end to end against the running site, a local SMTP
 * server that stores each message as a file, and an LDAP server. Each test creates its own
 * database user with a unique tag, signs in through the login form, and drives pages through Site.
 * Settings in web.config or app_data/ad.xml are changed on disk and written back in finally
 * blocks. Each write restarts the site, so the tests sleep and then poll a page until the
 * restarted site shows the new setting. Mail is checked by scanning the drop folder and decoding
 * headers and bodies before matching text.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Security;
using Book.BLL;
using Xunit;

// Needs scripts/mailad.sh start: SMTP on 127.0.0.1:25 (one file a message in /tmp/book-services/mail/new)
// and slapd on 127.0.0.1:389 with scripts/ldap/people.ldif.
[Collection("site")]
public class MailAdTests
{
    static readonly string Root = Site.Dir;
    /// <summary>
    /// The hex ticks taken at class load keep names unique across runs, and the counter n keeps
    /// them unique within a run, e.g. mu + tag + 1, then mu + tag + 2.
    /// </summary>
    static readonly string Tag = DateTime.Now.Ticks.ToString("x");
    static int n;

    static string Name(string p) { return p + Tag + (++n); }

    static object Scalar(string sql, params object[] v)
    {
        // Each value becomes @p0, @p1 and so on by its position, so the SQL text must name the
        // parameters in argument order.
        return DBHelper.Instance.ExeScalar(sql, v.Select((x, i) => new SqlParameter("@p" + i, x)).ToArray());
    }

    static Tuple<int, string> User(bool admin)
    {
        string name = Name("mu");
        int uid = UsersHelper.AddUser(name, "pw", "联系" + name, "", "", "123", name + "@ex.com", "研发部", "", "", "", "", "");
        // The administrators role is needed for the Admin pages the tests open.
        if (admin) UsersHelper.UpdateUserRoles(uid, new[] { "administrators" });
        return Tuple.Create(uid, name);
    }

    static Site SignIn(string name)
    {
        Site s = new Site();
        s.Get("login.aspx");
        // Posts the login form fetched by the preceding Get, so its hidden fields go back with the
        // credentials. The Site keeps the auth cookie for all later requests.
        s.Post("txt_username=" + name, "txt_pwd=pw", "Button1=登录");
        return s;
    }

    // Sets an appSettings value of the site's web.config, runs a, restores the file. The site restarts
    // on each change; a request that comes while it unloads may hang, so wait for the restart to begin.
    static void With(string key, string value, Action a)
    {
        string path = Root + "web.config", old = File.ReadAllText(path);
        try
        {
            // Only the value attribute right after the matching key is replaced, e.g.
            // key="issendmail" value="0" becomes value="1". If the key is absent, the file is
            // written back unchanged.
            File.WriteAllText(path, Regex.Replace(old, "(key=\"" + key + "\" value=\")[^\"]*", "${1}" + value));
            Thread.Sleep(2000);
            a();
        }
        finally
        {
            // The original text is restored even when a throws, so a failed assertion does not
            // leave the setting switched on.
            File.WriteAllText(path, old);
            Thread.Sleep(2000);
        }
    }

    // Gets page until the restarted site shows there what ready looks for.
    static void Await(Site s, string page, Func<string, bool> ready)
    {
        // Tries up to 300 times, 200 ms apart, which is about a minute. It returns silently on
        // timeout, so the assertions that follow report the failure.
        for (int i = 0; i < 300 && !ready(s.Get(page)); i++) Thread.Sleep(200);
    }

    // The message to rcpt whose subject contains subject, as text with its body decoded.
    static string Mail(string rcpt, string subject)
    {
        // Makes up to 50 passes, 200 ms apart (about ten seconds), rescanning every file each
        // pass. A null result means nothing matched in that time.
        for (int i = 0; i < 50; i++, Thread.Sleep(200))
            foreach (string f in Directory.GetFiles("/tmp/book-services/mail/new"))
            {
                // First joins folded encoded-word lines, then decodes each UTF-8 Q encoded word.
                // An underscore becomes a space, =XX becomes that byte, and any other character is
                // taken as its own byte, e.g. a_=3D_b gives a = b.
                string m = Regex.Replace(File.ReadAllText(f).Replace("\r", "").Replace("?=\n =?", "?==?"), @"=\?utf-8\?Q\?([^?]*)\?=", x => Encoding.UTF8.GetString(
                    Regex.Matches(x.Groups[1].Value.Replace('_', ' '), "=(..)|.").Cast<Match>().Select(c => c.Groups[1].Success ? Convert.ToByte(c.Groups[1].Value, 16) : (byte)c.Value[0]).ToArray()), RegexOptions.IgnoreCase);
                // The first blank line ends the headers. With base64 transfer encoding, everything
                // after it is decoded as a single UTF-8 body.
                int body = m.IndexOf("\n\n");
                if (m.Contains("Content-Transfer-Encoding: base64"))
                    m = m.Substring(0, body) + Encoding.UTF8.GetString(Convert.FromBase64String(m.Substring(body)));
                // The recipient is matched on the X-RcptTo header, and the subject as literal text
                // anywhere in the Subject line.
                if (m.Contains("X-RcptTo: " + rcpt) && Regex.IsMatch(m, "Subject: [^\n]*" + Regex.Escape(subject))) return m;
            }
        return null;
    }

    static void LoginAd()
    {
        // Runs inside the app domain made by Site.InSite, where a[0] is the login name. The pair
        // stored back under key a is the current user's name and the name inside the issued
        // .BOOKAUTH cookie, each empty when absent.
        string[] a = Site.Args();
        UsersHelper.LoginAd(a[0]);
        HttpResponse r = HttpContext.Current.Response;
        AppDomain.CurrentDomain.SetData("a", new[] { HttpContext.Current.User == null ? "" : HttpContext.Current.User.Identity.Name,
            r.Cookies.AllKeys.Contains(".BOOKAUTH") ? FormsAuthentication.Decrypt(r.Cookies[".BOOKAUTH"].Value).Name : "" });
    }

    [Fact]
    public void Mail_BookingMadeEditedCancelled_SendsTheFilledTemplate()
    {
        var u = User(true);
        string room = Name("房间"), cc = u.Item2 + "@ex.com";
        // The category URL points the room at a calendar folder named after the room.
        CategoryHelper.InsertCategory(room, "0", "all roles", "room", "0", "0", "0", "0", 10, "0", "0", "u", "p", "d", "http://127.0.0.1:8081/exchange/" + room + "/Calendar/");
        int roomId = Convert.ToInt32(Scalar("select id from book_categories where catname=@p0", room));
        DateTime s = DateTime.Today.AddDays(30).AddHours(9), e = s.AddHours(1);
        Site site = SignIn(u.Item2);
        // The whole booking flow runs inside With so mail is sent. It first waits until
        // Emailconfig shows the issendmail box checked.
        With("issendmail", "1", () =>
        {
            Await(site, "Admin/Emailconfig.aspx", x => Regex.IsMatch(x, "cb_issendmail\"[^>]*checked"));
            int id = BookingTests.Add(u, roomId, s, e, 0, 0, cc).Item2;
            string m = Mail(cc, "[New]:Room Application/Conference ID " + id);
            Assert.Contains("<td>会议室</td><td>会议室" + roomId + "</td>", m);
            // No $name$ placeholder of the template may be left unfilled.
            Assert.DoesNotMatch(@"\$\w+\$", m);

            site.Get("Book/Editbook.aspx?id=" + id);
            // Moves the booking to 14:00 to 15:30 with a new intro. The update mail must show the
            // new times on the booking's date along with every other filled field.
            site.Post("ddl_starttime=14:00", "ddl_endtime=15:30", "txt_intro=改期评审", "btn_submit=x");
            Assert.Contains("更新成功", site.Alerts);
            m = Mail(cc, "[Update]:用户" + u.Item2 + "更新了ID为 " + id + " 会议室");
            foreach (string t in new[] { "<td>开始时间</td><td>" + s.ToString("yyyy-MM-dd") + " 14:00:00", "<td>结束时间</td><td>" + s.ToString("yyyy-MM-dd") + " 15:30:00",
                "<td>会议内容</td><td>改期评审</td>", "<td>会议室</td><td>" + room, "<td>联系人</td><td>联系人" + u.Item2 + "</td>", "<td>抄送</td><td>" + cc + "</td>" })
                Assert.Contains(t, m);
            Assert.DoesNotMatch(@"\$\w+\$", m);

            site.Get("Book/Delete.aspx?id=" + id);
            site.Post("Button1=x");
            Assert.Contains("操作成功", site.Alerts);
            Assert.Contains("会议室已经取消", Mail(cc, "用户" + u.Item2 + "取消了ID为" + id + "会议室"));
        });
    }

    [Fact]
    public void Mail_EmailconfigTestMailArrives()
    {
        var u = User(true);
        Site s = SignIn(u.Item2);
        s.Get("Admin/Emailconfig.aspx");
        string to = u.Item2 + "@test.example.com";
        // Button2 sends a test mail to the address in txt_testemail. The sender is expected as
        // book@localhost.
        s.Post("txt_testemail=" + to, "Button2=x");
        Assert.Equal(200, s.Status);
        string m = Mail(to, "预定测试邮件");
        Assert.Contains("您收到此邮件说明邮件配置正确", m);
        Assert.Contains("X-MailFrom: book@localhost", m);
    }

    [Fact]
    public void Ad_UsersComeFromTheDirectory_ProfileEditsRefused_OffRestoresDatabaseUsers()
    {
        var u = User(true);
        Site s = SignIn(u.Item2);
        // Both files are read before any change, so finally can write them back even when an
        // assertion fails.
        string config = File.ReadAllText(Root + "web.config"), ad = File.ReadAllText(Root + "app_data/ad.xml");
        try
        {
            // AD mode on through AdConfig's own save, its text box posted back as a browser does
            s.Get("Admin/AdConfig.aspx");
            // Raises the usead box's postback, then saves. The save must leave ad.xml unchanged.
            s.Postback("usead", "", "usead=on");
            s.Post("Button1=保存");
            Assert.Contains("操作成功", s.Alerts);
            Assert.Equal(ad, File.ReadAllText(Root + "app_data/ad.xml"));
            Thread.Sleep(2000);
            // the restarted site's new session (Global.Session_Start) keeps the signed-in user
            Await(s, "Book/searchusers.aspx", x => x.Contains("zhangsan@example.com"));
            Assert.Contains("张三 &lt;zhangsan@example.com&gt;", s.Html);
            Assert.Contains("Wang Wu &lt;&gt;", s.Html);
            // In AD mode the user search lists directory entries instead of database users, and
            // filters them by the search text. An entry without mail shows empty angle brackets.
            Assert.DoesNotContain(u.Item2, s.Html);
            s.Post("txt_search=li", "btn_search=x");
            Assert.Contains("Li Si &lt;lisi@example.com&gt;", s.Html);
            Assert.DoesNotContain("zhangsan", s.Html);
            s.Post("txt_search=nobody", "btn_search=x");
            Assert.Contains("找不到相关信息", s.Alerts);

            s.Get("Book/popup.aspx?docid=CC");
            Assert.Contains("zhangsan@example.com", s.Html);
            s.Post("BhMover1=zhangsan@example.com,lisi@example.com", "Close=x");
            // The popup's close script appends the chosen addresses, comma separated, to the CC
            // field of the opener.
            Assert.Contains("document.getElementById('CC').value+',zhangsan@example.com,lisi@example.com,'", s.Html);

            s.Get("MyProfile.aspx");
            Assert.Contains("value=\"" + u.Item2 + "\"", s.Html);
            Assert.Null(Scalar("select uid from users_users where username=@p0", u.Item1.ToString()));
            s.Post("txt_displayname=改名", "submit=x");
            // Profile edits and admin edits are both refused in AD mode, and the database display
            // name stays as it was.
            Assert.Contains("AD模式下，请联系管理员到Windows Server上修改", s.Alerts);
            s.Get("Admin/EditUser.aspx?id=" + u.Item1);
            s.Post("txt_displayname=改名", "update=x");
            Assert.Contains("AD模式下，请联系管理员到Windows Server上修改", s.Alerts);
            Assert.Equal("联系" + u.Item2, Scalar("select displayname from users_users where uid=@p0", u.Item1));

            // a new anonymous session: the empty Windows name signs nobody in
            Site anon = new Site();
            anon.Get("MyProfile.aspx");
            // A fresh anonymous session ends up on the login page.
            Assert.Contains("login.aspx", anon.Url);
        }
        finally
        {
            File.WriteAllText(Root + "app_data/ad.xml", ad);
            File.WriteAllText(Root + "web.config", config);
            Thread.Sleep(2000);
        }
        // Once the files are restored, the search lists database users again, including this
        // test's user.
        Await(s, "Book/searchusers.aspx", x => !x.Contains("zhangsan"));
        Assert.Contains(u.Item2 + "@ex.com", s.Html);
    }

    [Fact]
    public void LoginAd_DomainNameAddsOrFindsTheUser_EmptyNameSignsNobodyIn()
    {
        string name = Name("ad");
        // A DOMAIN\name login and the plain name resolve to the same user, and it is added only
        // once. Both the context user and the cookie carry the uid as text, and an empty name sets
        // neither.
        string[] r = Site.InSite(LoginAd, "EXAMPLE\\" + name);
        object uid = Scalar("select uid from users_users where username=@p0", name);
        Assert.Equal(new[] { uid.ToString(), uid.ToString() }, r);
        Assert.Equal(new[] { uid.ToString(), uid.ToString() }, Site.InSite(LoginAd, name));
        Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from users_users where username=@p0", name)));
        Assert.Equal(new[] { "", "" }, Site.InSite(LoginAd, ""));
    }
}
