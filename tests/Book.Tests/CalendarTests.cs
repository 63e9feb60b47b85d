/*
 * Drives the calendar pages of the booking site end to end through a Site client, checking both
 * the returned HTML and the database rows behind it. The static helpers insert users, rooms and
 * schedule entries with positional SQL parameters, or create room appointments through MOService.
 * Each test then fetches a page, posts forms or DayPilot callback strings, and asserts on Html,
 * Alerts, Status or a fresh query. A random tag is appended to every name and subject, so that
 * rows left by other tests or earlier runs cannot satisfy a Contains or DoesNotContain check.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Book.BLL;
using Xunit;

[Collection("site")]
public class CalendarTests
{
    /// <summary>
    /// Ten hex characters of a new GUID, unique enough that substring assertions match only this
    /// test's rows.
    /// </summary>
    static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 10); }
    /// <summary>
    /// Second-precision timestamp used inside callback arguments; for example, 09:30 tomorrow
    /// prints as the date followed by T09:30:00.
    /// </summary>
    static string S(DateTime d) { return d.ToString("yyyy-MM-ddTHH:mm:ss"); }

    static object Q(string sql, params object[] v)
    {
        SqlParameter[] p = new SqlParameter[v.Length];
        for (int i = 0; i < v.Length; i++) p[i] = new SqlParameter("@p" + i, v[i] ?? DBNull.Value);
        return DBHelper.Instance.ExeScalar(sql, p);
    }

    /// <summary>
    /// Used after "select scope_identity()", whose result is a decimal, to get the new identity
    /// value as an int.
    /// </summary>
    static int Int(string sql, params object[] v) { return Convert.ToInt32(Q(sql, v)); }

    /// <summary>
    /// The name serves as the login, the display name and the stem of the email address, with the
    /// fixed password 'pw'. The returned Site has fetched the login page and posted its form, so
    /// later requests run as this user.
    /// </summary>
    static Site User(string name, out int uid)
    {
        uid = Int("insert into users_users(username,password,email,displayname) values(@p0,'pw',@p1,@p0) select scope_identity()", name, name + "@t.example");
        Site s = new Site();
        s.Get("login.aspx");
        s.Post("txt_username=" + name, "txt_pwd=pw", "Button1=登录");
        return s;
    }

    static int Room(string name)
    {
        // The calendar url points at a calendar on the local test server that is named after the
        // room, so appointments created for this room stay separate from other rooms.
        return Int("insert into book_categories(catname,orderid,cattype,url,username,password,domain) values(@p0,100000,'room',@p1,'u','p','d') select scope_identity()",
            name, "http://127.0.0.1:8081/exchange/" + name + "/Calendar/");
    }

    static void Appoint(int room, int bid, string subject, DateTime start)
    {
        // Each appointment lasts exactly one hour. The bid value is the booking id that
        // viewcalendar later puts into a details link.
        MOService.CreateNewAppoint(room, bid, subject, BookHelper.FormatDate(start), BookHelper.FormatDate(start.AddHours(1)));
    }

    static int Entry(int uid, string title, DateTime start)
    {
        // Each entry lasts 30 minutes and has ispop = 1, which keeps it listed on the Tip page
        // until it is dismissed.
        return Int("insert into book_schedular(title,begintime,endtime,uid,ispop) values(@p0,@p1,@p2,@p3,1) select scope_identity()", title, start, start.AddMinutes(30), uid);
    }

    // The all-rooms pages fail on a room without a reachable calendar (other tests leave some): give those an empty one meanwhile.
    internal static void AllRooms(Action a)
    {
        // The original url of each room is kept in t, so the finally block can restore it even
        // when the action throws.
        DataTable t = DBHelper.Instance.ExeDataSet("select id, url from book_categories where cattype='room' and (url is null or url not like 'http://127.0.0.1:8081/%')").Tables[0];
        foreach (DataRow r in t.Rows) Q("update book_categories set url='http://127.0.0.1:8081/exchange/none/Calendar/' where id=@p0", r["id"]);
        try { a(); }
        finally { foreach (DataRow r in t.Rows) Q("update book_categories set url=@p1 where id=@p0", r["id"], r["url"]); }
    }

    // html from mark up to the next split.
    static string Part(string html, string mark, string split)
    {
        int i = html.IndexOf(mark);
        // When the mark is missing, the failure message shows the page with its tags stripped,
        // which makes the output readable.
        Assert.True(i >= 0, mark + Regex.Replace(html, "<[^>]*>", ""));
        // The search for split starts after mark, so a split string inside the mark itself is
        // skipped. If split does not occur again, the slice runs to the end of the page.
        int j = html.IndexOf(split, i + mark.Length);
        return j < 0 ? html.Substring(i) : html.Substring(i, j - i);
    }

    [Fact]
    public void Cld_ShowsTheRoomsAppointments_DaysAndDateChooseTheRange()
    {
        // Today's 10:00 appointment is shown by default and the one two days ahead is not.
        // Choosing 3 days brings the later one in. Posting 1 day that starts two days ahead leaves
        // only the later one.
        string t = Tag();
        int room = Room("cld" + t);
        Appoint(room, 1, "now" + t, DateTime.Today.AddHours(10));
        Appoint(room, 2, "later" + t, DateTime.Today.AddDays(2).AddHours(10));
        Site s = new Site();
        s.Get("Book/Cld.aspx?roomid=" + room);
        Assert.Contains("now" + t, s.Html);
        Assert.DoesNotContain("later" + t, s.Html);
        s.Postback("ddl_selectdays", "", "ddl_selectdays=3");
        Assert.Contains("later" + t, s.Html);
        s.Post("ddl_selectdays=1", "TextBox1=" + DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"), "Button1=查看");
        Assert.DoesNotContain("now" + t, s.Html);
        Assert.Contains("later" + t, s.Html);
    }

    [Fact]
    public void Viewcalendar_ShowsEachRoomsWeekWithDetailsLinks_AndOneChosenRoom()
    {
        // Each room's section runs from its bold name to the next "class=titles". It must hold
        // only its own appointment, and the subject's "<i>" comes back HTML-encoded inside a link
        // carrying booking id 1. After posting room b as the only chosen room, room a's name no
        // longer appears.
        string t = Tag();
        int a = Room("va" + t), b = Room("vb" + t);
        Appoint(a, 1, "ma" + t + " <i>", DateTime.Today.AddDays(1).AddHours(9));
        Appoint(b, 1, "mb" + t, DateTime.Today.AddHours(14));
        Site s = new Site();
        AllRooms(() => s.Get("Book/viewcalendar.aspx"));
        string pa = Part(s.Html, "<b>va" + t + "</b>", "class=titles");
        Assert.Contains("href=details.aspx?id=1 style='color:#ffffff'>ma" + t + " &lt;i&gt;</a>", pa);
        Assert.DoesNotContain("mb" + t, pa);
        Assert.Contains("mb" + t, Part(s.Html, "<b>vb" + t + "</b>", "class=titles"));
        AllRooms(() => s.Post("ddl_meetingroom=" + b, "Button1=查看"));
        Assert.Contains("mb" + t, s.Html);
        Assert.DoesNotContain("<b>va" + t, s.Html);
    }

    [Fact]
    public void Viewtoday_ShowsEveryRoomsMeetingsInItsRow_NavigateShowsAnotherDay()
    {
        // Each room's row is sliced from its header cell to the next "rowheader". The 20:00
        // appointment shows its time range after the subject. Tomorrow's appointment is hidden
        // until the scheduler is navigated to tomorrow, and the one from two days ago appears only
        // after navigating to that day.
        string t = Tag();
        int a = Room("ta" + t), b = Room("tb" + t);
        DateTime tomorrow = DateTime.Today.AddDays(1);
        Appoint(a, 1, "ma" + t, DateTime.Today.AddHours(9));
        Appoint(a, 2, "next" + t, tomorrow.AddHours(9));
        Appoint(b, 1, "mb" + t, DateTime.Today.AddHours(15));
        Appoint(b, 2, "late" + t, DateTime.Today.AddHours(20));
        Appoint(b, 3, "old" + t, DateTime.Today.AddDays(-2).AddHours(9));
        Site s = new Site();
        AllRooms(() => s.Get("Book/Viewtoday.aspx"));
        string ra = Part(s.Html, ">ta" + t + "</th>", "rowheader"), rb = Part(s.Html, ">tb" + t + "</th>", "rowheader");
        Assert.Contains("ma" + t, ra);
        Assert.Contains("mb" + t, rb);
        Assert.Contains("late" + t + " 20:00-21:00", rb);
        Assert.DoesNotContain("next" + t, s.Html);
        // The navigate command carries the start and end of the range to show. Every request is
        // wrapped in AllRooms because this page lists all rooms.
        AllRooms(() => s.Postback("ctl00$cont_form$DayPilotScheduler1", "Command|navigate|" + S(tomorrow) + "|" + S(tomorrow.AddDays(1))));
        Assert.Contains("next" + t, Part(s.Html, ">ta" + t + "</th>", "rowheader"));
        Assert.DoesNotContain("ma" + t, s.Html);
        AllRooms(() => s.Postback("ctl00$cont_form$DayPilotScheduler1", "Command|navigate|" + S(DateTime.Today.AddDays(-2)) + "|" + S(DateTime.Today.AddDays(-1))));
        Assert.Contains("old" + t, Part(s.Html, ">tb" + t + "</th>", "rowheader"));
    }

    [Fact]
    public void MySchedular_AddRenameMoveResizeDeleteNavigate()
    {
        int uid;
        Site s = User("ms" + Tag(), out uid);
        s.Get("Book/MySchedular.aspx");
        // The page raises an alert when it loads, and the test checks for that alert's text.
        Assert.Contains("产品已经到期", s.Alerts);
        DateTime d = DateTime.Today.AddDays(1);
        // w is an extra filter appended after the uid condition, for example " and id=5". Ordering
        // by id makes row 0 the first entry created.
        Func<string, DataTable> rows = w => DBHelper.Instance.ExeDataSet("select * from book_schedular where uid=" + uid + w + " order by id").Tables[0];
        // A double click and the Insert menu item each store an entry with the default title. That
        // is why there are two rows, with the 10:00 entry first.
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "TimeRangeDoubleClick|" + S(d.AddHours(10)) + "|" + S(d.AddHours(11)));
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "TimeRangeMenuClick|" + S(d.AddHours(14)) + "|" + S(d.AddHours(15)) + "|Insert");
        DataTable r = rows("");
        Assert.Equal(2, r.Rows.Count);
        Assert.Equal("新事件", r.Rows[0]["title"]);
        Assert.Equal(d.AddHours(10), r.Rows[0]["begintime"]);
        Assert.Contains("新事件", s.Html);
        // Selecting a range only renders an event with its time in the title attribute. The count
        // later dropping to one after deleting id2 shows that nothing was stored.
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "TimeRangeSelected|" + S(d.AddHours(16)) + "|" + S(d.AddHours(17)));
        Assert.Equal(200, s.Status);
        Assert.Contains("title=\"新的事件 16:00-17:00\"", s.Html);
        int id1 = (int)r.Rows[0]["id"], id2 = (int)r.Rows[1]["id"];
        // The entry is renamed to "review" and moved to 12:00-13:00. The resize then keeps 12:00
        // as the start and changes the end to 13:30, which the row check below confirms.
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "EventEdit|" + id1 + "|review");
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "EventMove|" + id1 + "|" + S(d.AddHours(12)) + "|" + S(d.AddHours(13)));
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "EventResize|" + id1 + "|" + S(d.AddHours(12)) + "|" + S(d.AddHours(13.5)));
        r = rows(" and id=" + id1);
        Assert.Equal("review", r.Rows[0]["title"]);
        Assert.Equal(d.AddHours(12), r.Rows[0]["begintime"]);
        Assert.Equal(d.AddHours(13.5), r.Rows[0]["endtime"]);
        Assert.Contains(">review <small>", s.Html);
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "EventMenuClick|" + id2 + "|Delete");
        Assert.Equal(1, rows("").Rows.Count);
        DateTime week = DateTime.Today.AddDays(7);
        // Navigating a week ahead shows a heading that starts with that date and " - ", and
        // tomorrow's entry drops out of view.
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "Command|navigate|" + S(week) + "|" + S(week.AddDays(7)));
        Assert.Contains(week.ToString("yyyy-MM-dd") + " - ", s.Html);
        Assert.DoesNotContain(">review <small>", s.Html);
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "EventDelete|" + id1);
        Assert.Equal(0, rows("").Rows.Count);
    }

    [Fact]
    public void MySchedular_AnotherUsersEntryIsNeitherChangedNorDeleted()
    {
        // The entry belongs to owner. Another logged-in user sends edit, move and delete for its
        // id. The entry must stay out of that user's page, and its title and start must be
        // unchanged in the database.
        string t = Tag();
        int owner, other;
        User("own" + t, out owner);
        int id = Entry(owner, "mine" + t, DateTime.Today.AddDays(1).AddHours(9));
        Site s = User("oth" + t, out other);
        s.Get("Book/MySchedular.aspx");
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "EventEdit|" + id + "|stolen");
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "EventMove|" + id + "|" + S(DateTime.Today) + "|" + S(DateTime.Today.AddHours(1)));
        s.Postback("ctl00$cont_form$DayPilotCalendar1", "EventDelete|" + id);
        Assert.DoesNotContain("mine" + t, s.Html);
        DataTable r = DBHelper.Instance.ExeDataSet("select * from book_schedular where id=" + id).Tables[0];
        Assert.Equal("mine" + t, r.Rows[0]["title"]);
        Assert.Equal(DateTime.Today.AddDays(1).AddHours(9), r.Rows[0]["begintime"]);
    }

    [Fact]
    public void MySchedularmonth_ShowsTheMonth_NavigatesAndFilters()
    {
        string t = Tag();
        int uid;
        Site s = User("mm" + t, out uid);
        // Entries are created on the first of this month and on the 15th and 16th of next month.
        // Navigating to next month swaps which ones are shown, and the filter command keeps only
        // titles that match beta plus the tag.
        DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), next = first.AddMonths(1);
        Entry(uid, "now" + t, first.AddHours(9));
        Entry(uid, "beta" + t, next.AddDays(14).AddHours(9));
        Entry(uid, "gamma" + t, next.AddDays(15).AddHours(9));
        s.Get("Book/MySchedularmonth.aspx");
        Assert.Contains("now" + t, s.Html);
        Assert.DoesNotContain("beta" + t, s.Html);
        s.Postback("ctl00$cont_form$DayPilotMonth1", "Command|navigate|" + S(next) + "|" + S(next.AddMonths(1)));
        Assert.Contains("beta" + t, s.Html);
        Assert.DoesNotContain("now" + t, s.Html);
        s.Postback("ctl00$cont_form$DayPilotMonth1", "Command|filter|beta" + t);
        Assert.Contains("beta" + t, s.Html);
        Assert.DoesNotContain("gamma" + t, s.Html);
    }

    [Fact]
    public void Tip_ListsEntriesWithinFifteenMinutes_DismissClearsIspop()
    {
        // An entry 5 minutes ahead is listed and one 2 hours ahead is not. Ticking it and
        // confirming sets ispop to 0, so the next load no longer lists it.
        string t = Tag();
        int uid;
        Site s = User("tip" + t, out uid);
        int soon = Entry(uid, "soon" + t, DateTime.Now.AddMinutes(5));
        Entry(uid, "far" + t, DateTime.Now.AddHours(2));
        s.Get("Book/Tip.aspx");
        Assert.Contains("soon" + t, s.Html);
        Assert.DoesNotContain("far" + t, s.Html);
        s.Post("CheckBox1=on", "Button1=确定");
        Assert.Contains("操作成功", s.Alerts);
        Assert.Equal(0, Int("select ispop from book_schedular where id=@p0", soon));
        s.Get("Book/Tip.aspx");
        Assert.DoesNotContain("soon" + t, s.Html);
    }

    [Fact]
    public void SearchusersAndPopup_FindUsersByName_OkReturnsTheChosenEmails()
    {
        // Searching for cc plus the tag finds both users whose names start with it, each carrying
        // its email as a value, but not the zz user. The popup lists every user before it is
        // searched. Its Close button writes script that appends ",email," to the CC field of the
        // opener window.
        string t = Tag();
        int a, b, c;
        User("cc" + t + "a", out a);
        User("cc" + t + "b", out b);
        User("zz" + t, out c);
        Site s = new Site();
        s.Get("Book/searchusers.aspx");
        s.Post("txt_search=cc" + t, "btn_search=查找");
        Assert.Contains("value=\"cc" + t + "a@t.example\"", s.Html);
        Assert.Contains("value=\"cc" + t + "b@t.example\"", s.Html);
        Assert.DoesNotContain("zz" + t, s.Html);
        s.Get("Book/popup.aspx?docid=CC");
        Assert.Contains("zz" + t, s.Html);
        s.Post("txtAD=cc" + t, "Search=查找");
        Assert.Contains("<option value=\"cc" + t + "b@t.example\">", s.Html);
        Assert.DoesNotContain("zz" + t, s.Html);
        s.Post("BhMover1=cc" + t + "b@t.example", "Close=确定");
        Assert.Contains("window.opener.document.getElementById('CC').value=window.opener.document.getElementById('CC').value+',cc" + t + "b@t.example,';window.close();", s.Html);
    }

    [Fact]
    public void Upload_SavesAnImageAndListsIt_RefusesOtherFiles()
    {
        // A real 8×8 PNG is built, so the upload page accepts it as an image.
        MemoryStream png = new MemoryStream();
        using (Bitmap bmp = new Bitmap(8, 8)) { bmp.SetPixel(1, 1, Color.Red); bmp.Save(png, ImageFormat.Png); }
        Site s = new Site();
        s.Get("Book/upload.aspx");
        s.PostFile("f", "logo.png", png.ToArray(), "Button1=上传");
        // The saved path is ~/uploads/ followed by 14 digits, 32 hex characters and .png, and the
        // page hands that path back to the opener's logo box.
        Match m = Regex.Match(s.Html, @"getElementById\('ctl00_cont_form_txt_logo'\)\.value='(~/uploads/\d{14}[0-9a-f]{32}\.png)'; window\.close\(\);");
        Assert.True(m.Success, s.Html);
        string path = m.Groups[1].Value;
        Assert.Equal(1, Int("select count(*) from logos where logopath=@p0", path));
        // Substring(2) drops the "~/" so the file is fetched relative to the site root. The logo
        // list shows the same path with only the "~" removed.
        s.Get(path.Substring(2));
        Assert.Equal(200, s.Status);
        s.Get("Book/LogoList.aspx");
        Assert.Contains("src=\"" + path.Substring(1) + "\"", s.Html);
        int before = Int("select count(*) from logos");
        s.Get("Book/upload.aspx");
        // Bytes that are not an image, even with a .png name, raise the alert and leave the number
        // of logos unchanged.
        s.PostFile("f", "fake.png", Encoding.UTF8.GetBytes("not an image"), "Button1=上传");
        Assert.Contains("请上传图片文件", s.Alerts);
        Assert.Equal(before, Int("select count(*) from logos"));
    }
}
