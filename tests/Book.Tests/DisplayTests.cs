/*
 * Checks the room display pages, the two Ajax feeds and BookService.asmx against rows the tests
 * write directly into book_categories, book_cache and book_booklist. Each instance appends its own
 * tag to room names, cache subjects and booking intros, and Dispose deletes every row ending with
 * that tag. The feeds are fed book_cache rows, while the Wap pages and the service are fed
 * book_booklist rows. One test runs the ScanBook program to fill book_cache from calendar
 * appointments. At keeps every time inside today, so HH:mm comparisons stay on the same day.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Book.BLL;
using Xunit;

/// <summary>Room display pages, the JSON feeds and BookService.asmx (jobs 23-25).</summary>
[Collection("site")]
public class DisplayTests : IDisposable
{
    /// <summary>
    /// Ticks give each test instance a different tag.
    /// </summary>
    private readonly string tag = "p5" + DateTime.Now.Ticks;

    /// <summary>Removes the test's rooms and entries, so other pages do not list them.</summary>
    public void Dispose()
    {
        // The pattern '%' plus the tag matches only values that end with this instance's tag.
        Sql("delete from book_categories where catname like @t delete from book_cache where subject like @t delete from book_booklist where intro like @t", "@t", "%" + tag);
    }

    private static object Sql(string sql, params object[] kv)
    {
        // Items alternate between name and value, so ("@id", 5, "@r", 2) gives two parameters.
        SqlParameter[] ps = new SqlParameter[kv.Length / 2];
        for (int i = 0; i < ps.Length; i++) ps[i] = new SqlParameter((string)kv[2 * i], kv[2 * i + 1]);
        return DBHelper.Instance.ExeScalar(sql, ps);
    }

    /// <summary>Now plus minutes, whole minutes, kept within today.</summary>
    private static DateTime At(int minutes)
    {
        DateTime t = DateTime.Now.AddMinutes(minutes), today = DateTime.Today;
        // Seconds and milliseconds are removed so the page's HH:mm text matches the expected
        // values.
        t = t.AddSeconds(-t.Second).AddMilliseconds(-t.Millisecond);
        // The clamp keeps the time on today; at 23:50, At(30) becomes 23:59, and at 00:10, At(-30)
        // becomes 00:00.
        return t < today ? today : t > today.AddMinutes(1439) ? today.AddMinutes(1439) : t;
    }

    private int Room(string name)
    {
        // hasprojector and prev2 are set, and the feeds report this room's asset string as two
        // items. The flash path starts with "~/".
        return Convert.ToInt32(Sql("insert into book_categories(catname,cattype,hasprojector,prev2,ip,flash) values(@n,'room',1,1,'','~/swf/a.swf') select scope_identity()", "@n", name + tag));
    }

    private void Cache(int room, int id, string subject, DateTime b, DateTime e)
    {
        Sql("insert into book_cache(id,roomid,subject,location,begintime,endtime) values(@id,@r,@s,'loc',@b,@e)",
            "@id", id, "@r", room, "@s", subject + tag, "@b", b, "@e", e);
    }

    private int Booking(int room, string intro, DateTime b, DateTime e, int process)
    {
        // Process 0 and 1 are listed by the pages and the service; 2 and 4 are left out.
        return Convert.ToInt32(Sql("insert into book_booklist(username,contactname,contactdept,intro,roomid,begintime,endtime,process) values('p5','王五','研发部',@i,@r,@b,@e,@p) select scope_identity()",
            "@i", intro + tag, "@r", room, "@b", b, "@e", e, "@p", process));
    }

    private static string[] Intros(string json)
    {
        // Returns the intro values in the order they appear in the feed.
        return Regex.Matches(json, "\"intro\":\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    [Fact]
    public void DisplayPagesShowTheRoom()
    {
        // The Outlook page puts the room id into its script and points at both Ajax feeds. The Wap
        // room page links to search, and the search page lists the running booking with its times,
        // contact and department, but not the process-2 booking.
        int r = Room("显示");
        Booking(r, "周会", At(-30), At(30), 1);
        Booking(r, "取消", At(-30), At(30), 2);
        Site s = new Site();
        s.Get("Book/Outlook.aspx?roomid=" + r);
        Assert.Equal(200, s.Status);
        Assert.Contains("encodeURIComponent('" + r + "')", s.Html);
        Assert.Contains("../GetAjaxCurrentBook.aspx", s.Html);
        Assert.Contains("../GetAjaxBookList.aspx", s.Html);
        s.Get("Wap/room.aspx?roomid=" + r);
        Assert.Contains("search.aspx?roomid=" + r, s.Html);
        Assert.Contains("'Close.aspx?roomid=' + roomid + '&bookid=' + c.bookid", s.Html);
        s.Get("Wap/search.aspx?roomid=" + r);
        Assert.Contains("<td>" + At(-30).ToString("HH:mm") + "-" + At(30).ToString("HH:mm") + "</td><td>王五</td><td>研发部</td><td>周会" + tag, s.Html);
        Assert.DoesNotContain("取消" + tag, s.Html);
    }

    // ScanBook as its users run it (README): copies every calendar into book_cache and ends.
    private static void ScanBook()
    {
        // The run gets a fresh temp directory as its working directory, so an errorlog.txt found
        // there can only come from this run.
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scan" + DateTime.Now.Ticks)).FullName;
        // xvfb-run -a starts mono under a virtual display. The program must exit on its own within
        // 120 seconds.
        ProcessStartInfo psi = new ProcessStartInfo("xvfb-run", "-a mono " + Path.GetFullPath(Site.Dir + "../../../002_Sylarex/bin/ScanBook.exe"));
        psi.WorkingDirectory = dir;
        psi.UseShellExecute = false;
        using (Process p = Process.Start(psi)) Assert.True(p.WaitForExit(120000), "ScanBook did not end by itself");
        Assert.False(File.Exists(Path.Combine(dir, "errorlog.txt")));
    }

    private static string[] Ends(int except)
    {
        // Lists the id and end time of every other booking, so the test can confirm that Close
        // changed only one row.
        return DBHelper.Instance.ExeDataSet("select id, endtime from book_booklist where id<>" + except + " order by id").Tables[0].Rows
            .Cast<DataRow>().Select(x => x["id"] + " " + x["endtime"]).ToArray();
    }

    [Fact]
    public void CloseEndsTheRunningBooking()
    {
        // The room's calendar gets the appointment under the booking's id. ScanBook copies it into
        // book_cache, wrapped in AllRooms so that rooms without a reachable calendar do not fail
        // the scan. The current-book feed then returns that id.
        int r = Room("结束");
        Sql("update book_categories set url=@u where id=@id", "@u", "http://127.0.0.1:8081/exchange/" + tag + "/Calendar/", "@id", r);
        int b = Booking(r, "会", At(-30), At(30), 1);
        MOService.CreateNewAppoint(r, b, "会" + tag, BookHelper.FormatDate(At(-30)), BookHelper.FormatDate(At(30)));
        string[] others = Ends(b);
        CalendarTests.AllRooms(ScanBook);
        Site s = new Site();
        string bookid = Regex.Match(s.Get("GetAjaxCurrentBook.aspx?roomid=" + r), "\"bookid\":\"([^\"]*)\"").Groups[1].Value;
        Assert.Equal(b.ToString(), bookid);
        s.Get("Wap/Close.aspx?roomid=" + r + "&bookid=" + bookid);
        // Posting the page's lk link ends the booking: it goes back to the room page and sets the
        // end time within the last minute.
        s.Postback("ctl00$ContentPlaceHolder1$lk", "");
        Assert.EndsWith("/Wap/room.aspx?roomid=" + r, s.Url, StringComparison.OrdinalIgnoreCase);
        DateTime end = (DateTime)Sql("select endtime from book_booklist where id=@id", "@id", b);
        Assert.InRange(end, DateTime.Now.AddMinutes(-1), DateTime.Now);
        Assert.Equal(others, Ends(b));
    }

    [Fact]
    public void FeedsGiveTodaysAndCurrentEntries()
    {
        // Three cache rows are added: one starting later, one running now and one ended. The list
        // feed returns the current row, then the later one, with HH:mm times. The current feed
        // returns only the running row, with HH:mm:ss times, its id as bookid, and the flash path
        // rewritten from "~/" to "../".
        int r = Room("源");
        Cache(r, 0, "later", At(5), At(10));
        Cache(r, 7, "now", At(-30), At(30));
        Cache(r, 0, "ended", At(-90), At(-60));
        Site s = new Site();
        s.Get("GetAjaxBookList.aspx?roomid=" + r);
        Assert.Equal(new[] { "now" + tag, "later" + tag }, Intros(s.Html));
        Assert.Contains("\"begintime\":\"" + At(-30).ToString("HH:mm") + "\",\"endtime\":\"" + At(30).ToString("HH:mm") + "\"", s.Html);
        s.Get("GetAjaxCurrentBook.aspx?roomid=" + r);
        Assert.Equal(new[] { "now" + tag }, Intros(s.Html));
        Assert.Contains("\"begintime\":\"" + At(-30).ToString("HH:mm:ss"), s.Html);
        Assert.Contains("\"asset\":\" 投影仪,音响,\",  \"currentroomname\":\"源" + tag + "\",  \"flash\":\"../swf/a.swf\",  \"bookid\":\"7\"", s.Html);
    }

    [Fact]
    public void WebServiceGivesTodaysListAndCurrentBooking()
    {
        // The list gives process 1 as "current" and process 0 as "will", leaving out the cancelled
        // and ended rows. The SOAP GetCurrentBook call returns three tables: the booking, the room
        // row and the asset string.
        int r = Room("服务");
        Booking(r, "later", At(5), At(10), 0);
        Booking(r, "now", At(-30), At(30), 1);
        Booking(r, "cancel2", At(5), At(10), 2);
        Booking(r, "cancel4", At(5), At(10), 4);
        Booking(r, "ended", At(-90), At(-60), 1);
        Site s = new Site();
        s.Get("Book/BookService.asmx/GetBookList?roomid=" + r);
        XElement[] rows = XDocument.Parse(s.Html).Descendants("Table").ToArray();
        Assert.Equal(new[] { "now" + tag, "later" + tag }, rows.Select(t => (string)t.Element("intro")));
        Assert.Equal(new[] { "current", "will" }, rows.Select(t => (string)t.Element("status")));
        Assert.Equal(At(-30).ToString("HH:mm"), (string)rows[0].Element("begintime"));
        XElement ds = XDocument.Parse(Soap("GetCurrentBook", r.ToString())).Descendants("NewDataSet").Single();
        Assert.Equal("now" + tag, (string)ds.Elements("Table").Single().Element("intro"));
        Assert.Equal("服务" + tag, (string)ds.Element("Table1").Element("catname"));
        Assert.Equal(" 投影仪,音响,", (string)ds.Element("Table2").Element("asset"));
    }

    private static string Soap(string method, string roomid)
    {
        // Sends a SOAP 1.1 request whose SOAPAction header is the quoted namespace plus the method
        // name.
        WebClient wc = new WebClient { Encoding = Encoding.UTF8 };
        wc.Headers["Content-Type"] = "text/xml; charset=utf-8";
        wc.Headers["SOAPAction"] = "\"http://tempuri.org/" + method + "\"";
        return wc.UploadString(Site.Root + "Book/BookService.asmx", "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
            + method + " xmlns=\"http://tempuri.org/\"><roomid>" + roomid + "</roomid></" + method + "></soap:Body></soap:Envelope>");
    }

    [Fact]
    public void IdleOrUnknownRoomGivesTheEmptyForms()
    {
        // A room with only ended entries gets the empty form: intro "0", the room name as the
        // welcome message, and bookid "0". Its list feed is an empty string. An unknown room id
        // gets empty names.
        int r = Room("空");
        Cache(r, 0, "ended", At(-90), At(-60));
        Booking(r, "ended", At(-90), At(-60), 1);
        Site s = new Site();
        s.Get("GetAjaxCurrentBook.aspx?roomid=" + r);
        Assert.Contains("\"intro\":\"0\", \"welcomemessage\":\"空" + tag + "\",  \"asset\":\" 投影仪,音响,\",  \"currentroomname\":\"空" + tag + "\"", s.Html);
        Assert.Contains("\"bookid\":\"0\"", s.Html);
        Assert.Equal("", s.Get("GetAjaxBookList.aspx?roomid=" + r));
        s.Get("GetAjaxCurrentBook.aspx?roomid=abc");
        Assert.Contains("\"currentroomname\":\"\",  \"flash\":\"\",  \"bookid\":\"0\"", s.Html);
        s.Get("Book/BookService.asmx/GetBookList?roomid=" + r);
        Assert.Empty(XDocument.Parse(s.Html).Descendants("Table"));
        // GetCurrentBook needs the room row: an unknown room is a SOAP fault.
        WebException ex = Assert.Throws<WebException>(() => Soap("GetCurrentBook", "abc"));
        Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)ex.Response).StatusCode);
    }

    [Fact]
    public void PagesAndFeedsFindTheRoomByTheCallersAddress()
    {
        int r = Room("地址");
        int cur = Booking(r, "周会", At(-30), At(30), 1);
        Cache(r, cur, "now", At(-30), At(30));
        // The test records which rooms hold the loopback address, hands that address to this room
        // only, and restores the others in finally, even if an assertion fails.
        DataTable held = DBHelper.Instance.ExeDataSet("select id from book_categories where ip='127.0.0.1'").Tables[0];
        try
        {
            Sql("update book_categories set ip='' where ip='127.0.0.1' update book_categories set ip='127.0.0.1' where id=@id", "@id", r);
            Site s = new Site();
            // With no room id in the query, each page and feed picks the room whose ip matches the
            // caller's address.
            Assert.Contains("encodeURIComponent('" + r + "')", s.Get("Book/Outlook.aspx"));
            Assert.Contains("search.aspx?roomid=" + r + "\"", s.Get("Wap/room.aspx"));
            Assert.Contains("周会" + tag, s.Get("Wap/search.aspx"));
            Assert.Contains("\"bookid\":\"" + cur + "\"", s.Get("GetAjaxCurrentBook.aspx"));
            Assert.Equal(new[] { "now" + tag }, Intros(s.Get("GetAjaxBookList.aspx")));
            // an address that no room is registered with
            Sql("update book_categories set ip='' where id=@id", "@id", r);
            // Once no room has the address, both requests still answer 200.
            foreach (string page in new[] { "Book/Outlook.aspx", "GetAjaxBookList.aspx" })
            {
                s.Get(page);
                Assert.Equal(200, s.Status);
            }
        }
        finally
        {
            Sql("update book_categories set ip='' where id=@id", "@id", r);
            foreach (DataRow row in held.Rows) Sql("update book_categories set ip='127.0.0.1' where id=@id", "@id", row["id"]);
        }
    }
}
