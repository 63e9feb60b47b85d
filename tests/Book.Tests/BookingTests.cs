using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using Book.BLL;
using Xunit;

[Collection("site")]
public class BookingTests
{
    static readonly string Tag = DateTime.Now.Ticks.ToString("x");
    static readonly DateTime D = DateTime.Today.AddDays(20);
    static int n;

    static object Scalar(string sql, params object[] v)
    {
        return DBHelper.Instance.ExeScalar(sql, v.Select((x, i) => new SqlParameter("@p" + i, x)).ToArray());
    }

    static string Name(string p) { return p + Tag + (++n); }

    static int Cat(string type)
    {
        string name = Name(type);
        CategoryHelper.InsertCategory(name, "0", "all roles", type, "0", "0", "0", "0", 10, "0", "0", "u", "p", "d",
            "http://127.0.0.1:8081/exchange/" + name + "/Calendar/");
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
        Site s = new Site();
        s.Get("login.aspx");
        s.Post("txt_username=" + u.Item2, "txt_pwd=pw", "Button1=登录");
        return s;
    }

    static DateTime T(string t) { return t.Length > 5 ? DateTime.Parse(t) : D + TimeSpan.Parse(t); }

    // AddBook.Button1_Click past its expiry check: conflict checks, insert, one appointment per calendar.
    static int Book(Tuple<int, string> u, int room, string from, string to, int pc = 0, int proj = 0, string cc = "")
    {
        DateTime s = T(from), e = T(to);
        foreach (var c in new[] { Tuple.Create(room, "room"), Tuple.Create(pc, "pc"), Tuple.Create(proj, "projector") })
            if (c.Item1 > 0 && !MOService.ValidDateIsOk(s, e, MOService.GetOutlookCalendar(c.Item1, s.AddHours(-48), c.Item2))) return 0;
        int id = Convert.ToInt32(Booklisthelper.InsertBooklist(u.Item2, s.ToString("yyyy-MM-dd"), s.ToString(), e.ToString(),
            "联系人" + u.Item2, "研发部", "123", u.Item2 + "@ex.com", "5", "主题" + u.Item2, "会议室" + room, room.ToString(),
            "笔记本", pc.ToString(), "投影仪", proj.ToString(), "茶水;水果", "", cc, "白板", BookProcess.Normal, u.Item1, "欢迎", "20", "宋体", "red", ""));
        foreach (int c in new[] { room, pc, proj })
            if (c > 0) MOService.CreateNewAppoint(c, id, "预定了ID为" + id + "的会议室", BookHelper.FormatDate(s), BookHelper.FormatDate(e));
        return id;
    }

    // The appointment start times of booking id in a calendar.
    static DateTime[] Items(int cat, int id)
    {
        return MOService.GetOutlookCalendar(cat, D.AddDays(-1), "x").Rows.Cast<DataRow>()
            .Where(r => r["href"].ToString().EndsWith("/" + id + ".eml")).Select(r => DateTime.Parse(r["begintime"].ToString())).ToArray();
    }

    static object Col(int id, string col) { return Scalar("select " + col + " from book_booklist where id=@p0", id); }

    [Fact]
    public void AddBook_ExpiredPageStaysEmpty_LogicChecksCalendarsInsertsAndWritesAppointments()
    {
        var a = User();
        Site s = SignIn(a);
        s.Get("Book/Addbook.aspx");
        Assert.Contains(s.Alerts, m => m.StartsWith("使用已经到期"));
        Assert.DoesNotContain("rbl_room$0", s.Html);
        Assert.Matches("<input type=\"text\" name=\"[^\"]*txt_startdate\" id=", s.Html);

        int room = Cat("room"), pc = Cat("pc"), proj = Cat("projector");
        int id = Book(a, room, "09:00", "10:00", pc, proj);
        Assert.True(id > 0);
        Assert.Equal(a.Item1, Convert.ToInt32(Col(id, "userid")));
        Assert.Equal(1, Convert.ToInt32(Col(id, "process")));
        foreach (int c in new[] { room, pc, proj }) Assert.Equal(new[] { T("09:00") }, Items(c, id));
        s.Get("Book/MyBook.aspx");
        Assert.Contains("Details.aspx?id=" + id + "\"", s.Html);

        Assert.Equal(0, Book(a, room, "09:30", "10:30"));
        Assert.Equal(0, Book(a, Cat("room"), "08:00", "09:30", 0, proj));
        Assert.True(Book(a, room, "10:00", "11:00") > 0);
    }

    [Fact]
    public void EditBook_OwnerOnly_FreeCheck_UpdateRewritesCalendarsAndSchedulesCc()
    {
        var a = User(); var b = User();
        int room = Cat("room"), room2 = Cat("room");
        int id = Book(a, room, "09:00", "10:00");
        Book(b, room, "11:00", "12:00");
        Site sb = SignIn(b);
        sb.Get("Book/Editbook.aspx?id=" + id);
        Assert.EndsWith("/Book/deny.aspx", sb.Url);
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
        Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from book_schedular where meetingid=@p0 and uid=@p1 and begintime=@p2", id, b.Item1, T("13:00"))));

        // moving to another room takes the item out of the old room's calendar
        s.Get("Book/Editbook.aspx?id=" + id);
        s.Post("rbl_room=" + room2, "btn_submit=x");
        Assert.Contains("更新成功", s.Alerts);
        Assert.Empty(Items(room, id));
        Assert.Equal(new[] { T("13:00") }, Items(room2, id));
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
        Assert.Equal(2, Convert.ToInt32(Col(id, "process")));
        Assert.Empty(Items(room, id));
        Assert.Empty(Items(pc, id));

        Site sa = SignIn(adm);
        sa.Get("Book/Delete.aspx?id=" + id2);
        sa.Post("Button1=x");
        Assert.Equal(4, Convert.ToInt32(Col(id2, "process")));
        Assert.Empty(Items(room, id2));
        Assert.True(Book(b, room, "09:00", "11:00") > 0);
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
        s.Post("txt_id=" + idb, "Button3=x");
        Assert.Equal(new[] { idb.ToString() }, Regex.Matches(s.Html, "Details.aspx\\?id=(\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
        string d = D.ToString("yyyy-MM-dd");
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
        Assert.Contains("<a href=addbook.aspx?date=" + d + "&from=09%3a00&to=10%3a00&roomid=" + free + ">快速预定</a>", s.Html);
    }
}
