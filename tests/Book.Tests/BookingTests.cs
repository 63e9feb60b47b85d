using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Book.BLL;
using Book.Book;
using Xunit;

/// <summary>
/// Shares the "site" collection with the other test classes, so none of them runs at the same time
/// as another against the one database and server.
/// </summary>
[Collection("site")]
public class BookingTests
{
    /// <summary>
    /// Run-unique tag in hex, so names made here never match rows left by earlier runs; Cat relies
    /// on this when it looks a category up by name.
    /// </summary>
    static readonly string Tag = DateTime.Now.Ticks.ToString("x");
    /// <summary>
    /// All short times such as "09:00" fall on this day, twenty days ahead.
    /// </summary>
    static readonly DateTime D = DateTime.Today.AddDays(20);
    static int n;

    static object Scalar(string sql, params object[] v)
    {
        return DBHelper.Instance.ExeScalar(sql, v.Select((x, i) => new SqlParameter("@p" + i, x)).ToArray());
    }

    /// <summary>
    /// Tag plus a running counter: two calls in one run give "room&lt;tag&gt;1" and then
    /// "room&lt;tag&gt;2".
    /// </summary>
    static string Name(string p) { return p + Tag + (++n); }

    static int Cat(string type, string url = null)
    {
        string name = Name(type);
        CategoryHelper.InsertCategory(name, "0", "all roles", type, "0", "0", "0", "0", 10, "0", "0", "u", "p", "d",
            url ?? "http://127.0.0.1:8081/exchange/" + name + "/Calendar/");
        return Convert.ToInt32(Scalar("select id from book_categories where catname=@p0", name));
    }

    static Tuple<int, string> User(bool admin = false)
    {
        string name = Name("bu");
        int uid = UsersHelper.AddUser(name, "pw", name, "", "", "123", name + "@ex.com", "研发部", "", "", "", "", "");
        if (admin) UsersHelper.UpdateUserRoles(uid, new[] { "administrators" });
        return Tuple.Create(uid, name);
    }

    static Site SignIn(Tuple<int, string> u)
    {
        // The login form is fetched before the credentials are posted.
        Site s = new Site();
        s.Get("login.aspx");
        s.Post("txt_username=" + u.Item2, "txt_pwd=pw", "Button1=登录");
        return s;
    }

    // A calendar server that finds no items and fails every write and delete.
    static readonly Lazy<string> Failing = new Lazy<string>(() =>
    {
        // Built on first use and then kept for the rest of the run; its port differs from the 8081
        // server the other categories use.
        HttpListener l = new HttpListener();
        l.Prefixes.Add("http://127.0.0.1:8082/");
        l.Start();
        new Thread(() =>
        {
            // GetContext blocks until a request arrives; the background thread does not keep the
            // process alive.
            while (true)
            {
                HttpListenerContext c = l.GetContext();
                // SEARCH gets 207 with an empty multistatus, so reads find nothing. Every other
                // method gets 500.
                c.Response.StatusCode = c.Request.HttpMethod == "SEARCH" ? 207 : 500;
                byte[] b = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><a:multistatus xmlns:a=\"DAV:\"/>");
                c.Response.OutputStream.Write(b, 0, b.Length);
                c.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return "http://127.0.0.1:8082/exchange/Calendar/";
    });

    /// <summary>
    /// Strings longer than five characters are parsed in full. "HH:mm" is a time on D, so
    /// T("09:30") is D at 09:30.
    /// </summary>
    static DateTime T(string t) { return t.Length > 5 ? DateTime.Parse(t) : D + TimeSpan.Parse(t); }

    // In Site.InSite: AddBook.Button1_Click, past the page's expiry check, for the signed-in uid args[0], with the page's
    // controls made and put into a form, each "name=value" set (a list gets the chosen item "value|text"); gives back
    // the script blocks registered on the page and the user's newest booking id.
    static void AddBookClick()
    {
        string[] a = Site.Args();
        // Paths on the page resolve as if Addbook.aspx had been requested.
        HttpContext.Current.RewritePath("~/Book/Addbook.aspx");
        // The identity name is the uid as a string, with no roles.
        HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(a[0]), null);
        SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        AddBook page = new AddBook();
        HtmlForm form = new HtmlForm();
        page.Controls.Add(form);
        // Runs the form's init, which a real request would run itself.
        typeof(Control).GetMethod("OnInit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { EventArgs.Empty });
        // Every private Control field gets a new control of its declared type, with an ID equal to
        // the field name, so FindControl can reach it by that name. Controls not named in the args
        // keep their empty defaults.
        foreach (FieldInfo f in typeof(AddBook).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => typeof(Control).IsAssignableFrom(f.FieldType)))
        {
            Control c = (Control)Activator.CreateInstance(f.FieldType);
            c.ID = f.Name;
            form.Controls.Add(c);
            f.SetValue(page, c);
        }
        // The split is at the first '=' only, so a value may contain '='.
        foreach (string[] kv in a.Skip(1).Select(x => x.Split(new[] { '=' }, 2)))
        {
            string[] v = kv[1].Split('|');
            Control c = form.FindControl(kv[0]);
            // "12|会议室12" adds a selected item with value "12" and text "会议室12". Without '|', the
            // text and value are the same. A list named twice gets two selected items.
            if (c is ListControl) ((ListControl)c).Items.Add(new ListItem(v[v.Length - 1], v[0]) { Selected = true });
            else ((ITextControl)c).Text = kv[1];
        }
        typeof(AddBook).GetMethod("Button1_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { null, EventArgs.Empty });
        StringWriter w = new StringWriter();
        // The alerts are registered as client script blocks, so they are read from here.
        typeof(ClientScriptManager).GetMethod("WriteClientScriptBlocks", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page.ClientScript, new object[] { new HtmlTextWriter(w) });
        // The results go back through AppDomain data. max(id) is null for a user with no bookings,
        // and Convert.ToString turns that into "".
        AppDomain.CurrentDomain.SetData("a", new[] { w.ToString(), Convert.ToString(DBHelper.Instance.ExeScalar("select max(id) from book_booklist where userid=" + a[0])) });
    }

    // Books room (pc, proj: 0 for none) from s to e through Addbook's own handler: the alerts, and the user's newest booking.
    internal static Tuple<List<string>, int> Add(Tuple<int, string> u, int room, DateTime s, DateTime e, int pc = 0, int proj = 0, string cc = "")
    {
        string[] r = Site.InSite(AddBookClick, u.Item1.ToString(), "txt_startdate=" + s.ToString("yyyy-MM-dd"), "ddl_starttime=" + s.ToString("HH:mm"),
            "ddl_endtime=" + e.ToString("HH:mm"), "txt_contactname=联系人" + u.Item2, "txt_contactdept=研发部", "txt_contacttel=123", "txt_contactemail=" + u.Item2 + "@ex.com",
            "txt_numbers=5", "txt_intro=主题" + u.Item2, "rbl_room=" + room + "|会议室" + room, "rbl_pc=" + pc + "|笔记本", "rbl_proj=" + proj + "|投影仪",
            "cb_other1=茶水", "cb_other1=水果", "CC=" + cc, "txt_specialrequire=白板", "txt_welcomemessage=欢迎", "ddl_fontsize=20", "ddl_fontfamily=宋体", "ddl_fontcolor=red");
        // Item2 is the user's newest booking even when this add was refused, so a refusal after an
        // earlier booking returns that earlier id.
        return Tuple.Create(new Site { Html = r[0] }.Alerts, r[1] == "" ? 0 : int.Parse(r[1]));
    }

    // The booking made by Add, 0 when Addbook refused it.
    static int Book(Tuple<int, string> u, int room, string from, string to, int pc = 0, int proj = 0, string cc = "")
    {
        var r = Add(u, room, T(from), T(to), pc, proj, cc);
        return r.Item1.Contains("申请成功") ? r.Item2 : 0;
    }

    // The appointment start times of booking id in a calendar.
    static DateTime[] Items(int cat, int id)
    {
        // Reads from the day before D and keeps only this booking's items, matched by the href
        // ending, so other bookings in the same calendar are ignored.
        return MOService.GetOutlookCalendar(cat, D.AddDays(-1), "x").Rows.Cast<DataRow>()
            .Where(r => r["href"].ToString().EndsWith("/" + id + ".eml")).Select(r => DateTime.Parse(r["begintime"].ToString())).ToArray();
    }

    /// <summary>
    /// col is put into the SQL text, so expressions such as concat can be passed.
    /// </summary>
    static object Col(int id, string col) { return Scalar("select " + col + " from book_booklist where id=@p0", id); }

    [Fact]
    public void AddBook_ExpiredPageStaysEmpty_LogicChecksCalendarsInsertsAndWritesAppointments()
    {
        var a = User();
        Site s = SignIn(a);
        // A normal request stops at the expiry check: it shows the alert and no room list, though
        // the date box is still rendered. The rest of the test calls Button1_Click directly.
        s.Get("Book/Addbook.aspx");
        Assert.Contains(s.Alerts, m => m.StartsWith("使用已经到期"));
        Assert.DoesNotContain("rbl_room$0", s.Html);
        Assert.Matches("<input type=\"text\" name=\"[^\"]*txt_startdate\" id=", s.Html);

        int room = Cat("room"), pc = Cat("pc"), proj = Cat("projector");
        var r = Add(a, room, T("09:00"), T("10:00"), pc, proj);
        Assert.Equal(new[] { "申请成功" }, r.Item1);
        int id = r.Item2;
        Assert.Equal(a.Item1, Convert.ToInt32(Col(id, "userid")));
        Assert.Equal(1, Convert.ToInt32(Col(id, "process")));
        // The names come from the chosen items' texts, and the two checked extras are joined with
        // ';' in the order they were posted.
        Assert.Equal("会议室" + room + "|笔记本|投影仪|茶水;水果", Col(id, "concat(roomname,'|',pcname,'|',projectorname,'|',others1)"));
        foreach (int c in new[] { room, pc, proj }) Assert.Equal(new[] { T("09:00") }, Items(c, id));
        s.Get("Book/MyBook.aspx");
        Assert.Contains("Details.aspx?id=" + id + "\"", s.Html);

        // 09:30–10:30 overlaps the room's 09:00–10:00. The next line uses a new room with the same
        // pc, so only the pc conflicts.
        Assert.Equal(new[] { "会议室冲突" }, Add(a, room, T("09:30"), T("10:30")).Item1);
        Assert.Equal(new[] { "笔记本冲突" }, Add(a, Cat("room"), T("08:00"), T("09:30"), pc).Item1);
        r = Add(a, room, T("11:00"), T("10:00"));
        Assert.Equal(new[] { "开始时间必须小于结束时间,请重新选择时间" }, r.Item1);
        // Still the first booking's id, so the refused add inserted no row.
        Assert.Equal(id, r.Item2);
        Assert.Equal(new[] { "日期错误" }, new Site { Html = Site.InSite(AddBookClick, a.Item1.ToString(), "txt_startdate=明天")[0] }.Alerts);
        // 10:00–11:00 only touches 09:00–10:00 and is accepted.
        Assert.True(Book(a, room, "10:00", "11:00") > id);
    }

    [Fact]
    public void AddBook_CalendarWriteFails_NoBookingOrAppointmentIsKept()
    {
        var a = User();
        int room = Cat("room");
        // Only the pc calendar fails; the room calendar can be written.
        var r = Add(a, room, T("09:00"), T("10:00"), Cat("pc", Failing.Value));
        Assert.Equal(new[] { "系统写入笔记本的Outlook日历失败" }, r.Item1);
        Assert.Equal(0, r.Item2);
        // The room's calendar is empty afterwards, so no appointment remains for the refused
        // booking.
        Assert.Empty(MOService.GetOutlookCalendar(room, D.AddDays(-1), "x").Rows);
    }

    [Fact]
    public void EditBook_OwnerOnly_FreeCheck_UpdateRewritesCalendarsAndSchedulesCc()
    {
        var a = User(); var b = User();
        int room = Cat("room"), room2 = Cat("room");
        int id = Book(a, room, "09:00", "10:00");
        // b's 11:00–12:00 in the same room is what the move to 11:30 runs into.
        Book(b, room, "11:00", "12:00");
        Site sb = SignIn(b);
        sb.Get("Book/Editbook.aspx?id=" + id);
        Assert.EndsWith("/Book/deny.aspx", sb.Url);
        // An administrator may open another user's booking, and the form comes filled in.
        Site sa = SignIn(User(true));
        sa.Get("Book/Editbook.aspx?id=" + id);
        Assert.Contains("value=\"联系人" + a.Item2 + "\"", sa.Html);

        Site s = SignIn(a);
        s.Get("Book/Editbook.aspx?id=" + id);
        Assert.Contains("selected=\"selected\" value=\"09:00\"", s.Html);
        s.Post("ddl_starttime=11:30", "ddl_endtime=12:30", "btn_submit=x");
        Assert.Contains("会议室时间冲突,请重新选择时间", s.Alerts);
        Assert.Equal(T("09:00"), (DateTime)Col(id, "begintime"));

        s.Post("ddl_starttime=13:00", "ddl_endtime=14:00", "CC=" + b.Item2 + "@ex.com", "btn_submit=x");
        Assert.Contains("更新成功", s.Alerts);
        Assert.Equal(T("13:00"), (DateTime)Col(id, "begintime"));
        Assert.Equal(3, Convert.ToInt32(Col(id, "process")));
        Assert.Equal(new[] { T("13:00") }, Items(room, id));
        // Putting b's address in CC puts one entry in b's schedule at the new start time.
        Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from book_schedular where meetingid=@p0 and uid=@p1 and begintime=@p2", id, b.Item1, T("13:00"))));

        // moving to another room takes the item out of the old room's calendar
        s.Get("Book/Editbook.aspx?id=" + id);
        s.Post("rbl_room=" + room2, "btn_submit=x");
        Assert.Contains("更新成功", s.Alerts);
        Assert.Empty(Items(room, id));
        Assert.Equal(new[] { T("13:00") }, Items(room2, id));

        // the booking's room is no longer listed, so none is chosen
        Scalar("update book_categories set cattype='gone' where id=@p0", room2);
        s.Get("Book/Editbook.aspx?id=" + id);
        // Nothing changed is posted; the hidden room leaves the room list with no selection.
        s.Post("btn_submit=x");
        Assert.Contains("请选择会议室", s.Alerts);
    }

    [Fact]
    public void Cancel_OwnerGets2_AdminGets4_OthersDenied_AppointmentsGone()
    {
        var a = User(); var b = User(); var adm = User(true);
        int room = Cat("room"), pc = Cat("pc");
        int id = Book(a, room, "09:00", "10:00", pc), id2 = Book(a, room, "10:00", "11:00");
        Site sb = SignIn(b);
        sb.Get("Book/Delete.aspx?id=" + id);
        Assert.EndsWith("/Book/deny.aspx", sb.Url);

        Site s = SignIn(a);
        s.Get("Book/Delete.aspx?id=" + id);
        s.Post("Button1=x");
        Assert.Contains("操作成功", s.Alerts);
        // An owner's cancel stores 2, while the administrator's cancel below stores 4.
        Assert.Equal(2, Convert.ToInt32(Col(id, "process")));
        Assert.Empty(Items(room, id));
        Assert.Empty(Items(pc, id));

        Site sa = SignIn(adm);
        sa.Get("Book/Delete.aspx?id=" + id2);
        sa.Post("Button1=x");
        Assert.Equal(4, Convert.ToInt32(Col(id2, "process")));
        Assert.Empty(Items(room, id2));
        // Cancelled bookings no longer block the room: b gets 09:00–11:00.
        Assert.True(Book(b, room, "09:00", "11:00") > 0);

        // the calendar server fails the delete
        int id3 = Book(a, room = Cat("room"), "09:00", "10:00");
        // Moved to the failing server after booking, so only the delete fails.
        Scalar("update book_categories set url=@p0 where id=@p1", Failing.Value, room);
        s.Get("Book/Delete.aspx?id=" + id3);
        s.Post("Button1=x");
        Assert.Contains("操作失败", s.Alerts);
        Assert.DoesNotContain("操作成功", s.Alerts);
    }

    [Fact]
    public void Details_ShowsTheBookingAndItsExtras()
    {
        var a = User();
        int id = Book(a, Cat("room"), "09:00", "10:00");
        Site s = SignIn(a);
        s.Get("Book/Details.aspx?id=" + id);
        foreach (string t in new[] { "联系人" + a.Item2, "主题" + a.Item2, "09:00 - 10:00", D.ToString("yyyy-MM-dd"), "其它需求1: 茶水;水果", "Editbook.aspx?id=" + id })
            Assert.Contains(t, s.Html);
        s.Get("Book/Details.aspx?id=0");
        // An unknown id still gives status 200, with a not-found message.
        Assert.Equal(200, s.Status);
        Assert.Contains("没有找到该预定", s.Html);
    }

    [Fact]
    public void MyBookAndAllBook_OwnerSeesOwn_AuditorSeesAll_StatusImage()
    {
        var a = User(); var b = User(); var adm = User(true);
        int room = Cat("room");
        int ida = Book(a, room, "09:00", "10:00"), idb = Book(b, room, "10:00", "11:00");
        Booklisthelper.DeleteBooklist(idb, BookProcess.UserCancel);
        string ra = "Details.aspx?id=" + ida + "\"", rb = "Details.aspx?id=" + idb + "\"";
        Site s = SignIn(a);
        foreach (string page in new[] { "Book/MyBook.aspx", "Book/AllBook.aspx" })
        {
            s.Get(page);
            Assert.Contains(ra, s.Html);
            Assert.DoesNotContain(rb, s.Html);
            // Normal bookings show the green image; the administrator sees the cancelled one with
            // red.
            Assert.Matches("<td>" + ida + "</td><td><span[^>]*><img src=/images/green.jpg alt=Normal", s.Html);
        }
        Site sa = SignIn(adm);
        sa.Get("Book/AllBook.aspx");
        Assert.Contains(ra, sa.Html);
        Assert.Contains(rb, sa.Html);
        Assert.Matches("<td>" + idb + "</td><td><span[^>]*><img src=/images/red.jpg alt=UserCancel", sa.Html);
    }

    [Fact]
    public void MeetingInfo_PagesTenBookingsAPage()
    {
        var a = User();
        int room = Cat("room");
        // Twelve half-hour bookings starting 08:00 through 19:00. Page 1 holds ids[2]..ids[11] and
        // page 2 the remaining two, ten a page.
        int[] ids = Enumerable.Range(8, 12).Select(h => Book(a, room, h + ":00", h + ":30")).ToArray();
        Site s = SignIn(a);
        s.Get("Book/MeetingInfo.aspx");
        Assert.Contains("Details.aspx?id=" + ids[11] + "\"", s.Html);
        Assert.DoesNotContain("Details.aspx?id=" + ids[1] + "\"", s.Html);
        Assert.Contains("href=\"?Page=2\"", s.Html);
        s.Get("Book/MeetingInfo.aspx?Page=2");
        Assert.Contains("Details.aspx?id=" + ids[1] + "\"", s.Html);
        Assert.Contains("Details.aspx?id=" + ids[0] + "\"", s.Html);
        Assert.DoesNotContain("Details.aspx?id=" + ids[2] + "\"", s.Html);
    }

    static string Box(Site s, int cat)
    {
        // Turns the checkbox for cat into a "name=cat" post field. If there is no such box, the
        // name part is empty.
        return Regex.Match(s.Html, "name=\"([^\"]*cbl_place\\$\\d+)\" value=\"" + cat + "\"").Groups[1].Value + "=" + cat;
    }

    [Fact]
    public void Search_ById_ByUserRoomAndDates()
    {
        var a = User(); var b = User();
        int room = Cat("room"), room2 = Cat("room");
        int id = Book(a, room, "09:00", "10:00");
        Book(a, room2, "10:00", "11:00");
        Book(a, room, D.AddDays(1).ToString("yyyy-MM-dd 09:00"), D.AddDays(1).ToString("yyyy-MM-dd 10:00"));
        int idb = Book(b, room, "11:00", "12:00");
        Site s = SignIn(a);
        s.Get("Book/Search.aspx");
        // A search by id finds another user's booking too.
        s.Post("txt_id=" + idb, "Button3=x");
        Assert.Equal(new[] { idb.ToString() }, Regex.Matches(s.Html, "Details.aspx\\?id=(\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
        s.Post("txt_id=abc", "Button3=x");
        Assert.Equal(200, s.Status);
        Assert.DoesNotContain("Details.aspx?id=", s.Html);
        string d = D.ToString("yyyy-MM-dd");
        // txt_id is cleared so the other filters apply. room2, the next day and b's booking are
        // each excluded by one of them.
        s.Post("txt_id=", "username=" + a.Item2, Box(s, room), "txt_startdate=" + d, "txt_enddate=" + d, "Button3=x");
        Assert.Equal(new[] { id.ToString() }, Regex.Matches(s.Html, "Details.aspx\\?id=(\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
    }

    [Fact]
    public void FreeSearch_BusyRoomAndQuickBookingLinkForFreeRoom()
    {
        var a = User();
        int busy = Cat("room"), free = Cat("room");
        Book(a, busy, "09:00", "10:00");
        Book(a, free, "10:00", "11:00");
        Site s = SignIn(a);
        s.Get("Book/FreeSearch.aspx");
        string d = D.ToString("yyyy-MM-dd");
        s.Post("txt_startdate=" + d, "ddl_starttime=09:00", "ddl_endtime=10:00", Box(s, busy), Box(s, free), "Button3=x");
        Assert.Equal(2, Regex.Matches(s.Html, "<font color").Count);
        Assert.Matches("<td>[^<]*</td><td><font color=red>使用中Busy</font>", s.Html);
        // The times in the quick-booking link are URL-encoded, with ':' as %3a.
        Assert.Contains("<a href=addbook.aspx?date=" + d + "&from=09%3a00&to=10%3a00&roomid=" + free + ">快速预定</a>", s.Html);
    }
}
