/*
 * Starts the ScanBook executable as a child process under Mono on a virtual display, then checks
 * the database cache and the web feeds it fills. It also drives WebExchange directly against the
 * calendar server. In each ScanBook test, calendar items and categories are set up first, and
 * ScanBook is started in a fresh working folder and waited on. Its errorlog.txt in that folder is
 * the result: empty on success, and holding a header and a message when a server can't be reached.
 * Parallel test runs are switched off for the assembly.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using Sylarex.Book;
using Sylarex.GalvatraDAL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// ScanBook run as its users run it (Mono under Xvfb), and part 2's library calls.
/// </summary>
public class ScanBookTests
{
    /// <summary>
    /// Appends eight hex digits of a new GUID so names and URLs differ from run to run.
    /// </summary>
    static string Unique(string name)
    {
        return name + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    /// <summary>
    /// Adds a room category pointing at url and returns its id by matching the unique name in the
    /// room list, or 0 if no row matches.
    /// </summary>
    static int Place(string name, string url)
    {
        BookHelper.BookcategoryInsert(name, 0, "all roles", "room", url, "room", "pw", "");
        foreach (DataRow dr in BookHelper.BookcategoriesGet("room").Tables[0].Rows)
        {
            if (dr["catname"].ToString() == name) return Convert.ToInt32(dr["id"]);
        }
        return 0;
    }

    static string RunScanBook(string dir)
    {
        // The executable is found three folders above the test output.
        string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../002_Sylarex/bin/ScanBook.exe"));
        // xvfb-run -a takes a free display number, which gives the Mono-run program a screen
        // without a real one.
        ProcessStartInfo psi = new ProcessStartInfo("xvfb-run", "-a mono " + exe);
        // ScanBook writes errorlog.txt into its working folder, so each run gets its own folder.
        psi.WorkingDirectory = dir;
        psi.UseShellExecute = false;
        using (Process p = Process.Start(psi))
        {
            // Waits up to two minutes, and ScanBook must exit without being stopped.
            Assert.True(p.WaitForExit(120000), "ScanBook did not end by itself");
        }
        string log = Path.Combine(dir, "errorlog.txt");
        // A missing log file counts as an empty log.
        return File.Exists(log) ? File.ReadAllText(log) : "";
    }

    static string Fetch(string url)
    {
        using (WebClient wc = new WebClient())
        {
            // UTF-8 decoding keeps the non-ASCII subjects intact for the Contains checks.
            wc.Encoding = System.Text.Encoding.UTF8;
            return wc.DownloadString(url);
        }
    }

    /// <summary>
    /// Room A gets an item running now. Room B gets one starting in a minute, one that ended ten
    /// minutes ago, and a far-past cache row. After the run, the rows by start time are the ended
    /// item (id 0), 1.eml (id 1) and 2.eml (id 2), so the old row is gone while ended items stay
    /// cached.
    /// </summary>
    [Fact]
    public void ScanBook_CopiesEachCalendarIntoTheCacheAndTheFeedsShowIt()
    {
        string urlA = "http://127.0.0.1:8081/exchange/" + Unique("a") + "/Calendar/", urlB = "http://127.0.0.1:8081/exchange/" + Unique("b") + "/Calendar/";
        int roomA = Place(Unique("A"), urlA), roomB = Place(Unique("B"), urlB);
        DateTime now = DateTime.Now;
        // Built on A's URL, but each item goes to the URL passed, so two items land in B's
        // calendar.
        WebExchange wx = new WebExchange(urlA);
        wx.CreateCalendarItem("1", "room", urlA + "1.eml", "当前会议", BookHelper.FormatDate(now.AddMinutes(-5)), BookHelper.FormatDate(now.AddMinutes(5)));
        wx.CreateCalendarItem("2", "room", urlB + "2.eml", "稍后会议", BookHelper.FormatDate(now.AddMinutes(1)), BookHelper.FormatDate(now.AddMinutes(2)));
        wx.CreateCalendarItem("3", "room", urlB + "ended.eml", "结束的会议", BookHelper.FormatDate(now.AddMinutes(-20)), BookHelper.FormatDate(now.AddMinutes(-10)));
        // This row is missing from the expected three, which shows the run removed room B's
        // earlier cache rows.
        DBHelper.Instance.ExeNonquery("insert into book_cache(roomid,subject,begintime,endtime) values(" + roomB + ",'old','2000-01-01','2000-01-01')");

        // calendars that other tests left on servers that do not exist are set aside for this run
        DataTable others = DBHelper.Instance.ExeDataSet("select id, url from book_categories where url like 'http%' and url not like 'http://127.0.0.1:8081/%'").Tables[0];
        // An unreachable calendar makes ScanBook write errorlog.txt, as the next test shows, and
        // that would fail the empty-log check.
        foreach (DataRow r in others.Rows) DBHelper.Instance.ExeNonquery("update book_categories set url='' where id=" + r["id"]);
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Unique("scan"))).FullName;
        try { Assert.Equal("", RunScanBook(dir)); }
        finally
        {
            foreach (DataRow r in others.Rows)
                DBHelper.Instance.ExeNonquery("update book_categories set url=@url where id=" + r["id"], new[] { new System.Data.SqlClient.SqlParameter("@url", r["url"]) });
        }

        DataTable cache = DBHelper.Instance.ExeDataSet("select * from book_cache where roomid in (" + roomA + "," + roomB + ") order by begintime").Tables[0];
        Assert.Equal(3, cache.Rows.Count);
        // the booking id from the item's name; an item named otherwise (made outside the site) gets 0
        Assert.Equal(new[] { 0, 1, 2 }, cache.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["id"])));
        Assert.Equal("当前会议", cache.Select("roomid=" + roomA)[0]["subject"]);
        // Compared to the minute because FormatDate drops seconds.
        Assert.Equal(now.AddMinutes(-5).ToString("yyyy-MM-dd HH:mm"), ((DateTime)cache.Select("roomid=" + roomA)[0]["begintime"]).ToString("yyyy-MM-dd HH:mm"));

        Assert.Contains("\"intro\":\"当前会议\"", Fetch("http://127.0.0.1:8080/GetAjaxCurrentBook.aspx?roomid=" + roomA));
        // The cache still holds the ended item, yet the list feed leaves it out.
        string list = Fetch("http://127.0.0.1:8080/GetAjaxBookList.aspx?roomid=" + roomB);
        Assert.Contains("稍后会议", list);
        Assert.DoesNotContain("结束的会议", list);
    }

    /// <summary>
    /// A calendar that can't be reached must make ScanBook log the error and exit. The category is
    /// deleted afterwards so later runs don't meet it.
    /// </summary>
    [Fact]
    public void ScanBook_LogsTheErrorAndEndsWhenTheCalendarServerIsUnreachable()
    {
        int dead = Place(Unique("dead"), "http://127.0.0.1:9/exchange/dead/Calendar/");
        try
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Unique("scan"))).FullName;
            string log = RunScanBook(dir);
            // The log carries a fixed header plus the read-failure message.
            Assert.Contains("错误日志", log);
            Assert.Contains("Can't get the data", log);
        }
        finally
        {
            BookHelper.BookcategoryDelete(dead);
        }
    }

    /// <summary>
    /// Item text containing '&lt;' and '&amp;' must survive creation and come back unescaped from
    /// both search and property reads.
    /// </summary>
    [Fact]
    public void WebExchange_CreatesSearchesReadsDeletesWithEscapedText()
    {
        string url = "http://127.0.0.1:8081/exchange/" + Unique("p2") + "/Calendar";
        // These session credentials carry a domain, while the later property read uses none.
        WebExchange wx = new WebExchange(WebDavSession.GetSession(OLUser.GetUser("room", "pw", "DOM"), url));
        DateTime start = DateTime.Today.AddDays(1).AddHours(10);
        wx.CreateCalendarItem("1", "a<b", url + "/1.eml", "A<B & C 会议", BookHelper.FormatDate(start), BookHelper.FormatDate(start.AddHours(1)));
        CalendarItemInfo info = new CalendarItemInfo();
        info.Name = "2.eml";
        info.Subject = "x & y";
        info.BeginTime = start.AddHours(3);
        info.EndTime = start.AddHours(4);
        info.ResponseRequested = true;
        // Creates the second item through an info object, which also sets ResponseRequested.
        wx.CreateCalendarItem(info);

        // The '>=' is written as '&gt;=' because the query sits inside XML, and the lower bound is
        // today in slash-separated form.
        XmlDocument found = wx.SearchItems("<?xml version=\"1.0\"?><D:searchrequest xmlns:D=\"DAV:\"><D:sql>SELECT \"urn:schemas:httpmail:subject\",\"urn:schemas:calendar:dtstart\",\"urn:schemas:calendar:dtend\",\"urn:schemas:calendar:responserequested\" FROM \""
            + url + "\" WHERE \"urn:schemas:calendar:dtstart\" &gt;= '" + DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss") + "'</D:sql></D:searchrequest>");
        XmlNodeList subjects = found.GetElementsByTagName("subject", "urn:schemas:httpmail:");
        Assert.Equal(2, subjects.Count);
        Assert.Equal("A<B & C 会议", subjects[0].InnerText);
        XmlElement prop = (XmlElement)subjects[1].ParentNode;
        Assert.Equal("x & y", prop["subject", "urn:schemas:httpmail:"].InnerText);
        Assert.Equal(start.AddHours(3), DateTime.Parse(prop["dtstart", "urn:schemas:calendar:"].InnerText));
        Assert.Equal(start.AddHours(4), DateTime.Parse(prop["dtend", "urn:schemas:calendar:"].InnerText));
        // A true ResponseRequested comes back as '1'.
        Assert.Equal("1", prop["responserequested", "urn:schemas:calendar:"].InnerText);

        // Removed first so the later check shows that GetItemFieldValue wrote no file there.
        File.Delete("C:\\jjj.xml");
        XmlDocument props = new WebExchange(WebDavSession.GetSession(OLUser.GetUser("room", "pw")), url + "/2.eml").GetItemFieldValue(
            "<?xml version=\"1.0\"?><D:propfind xmlns:D=\"DAV:\"><D:allprop/></D:propfind>");
        Assert.Equal("x & y", props.GetElementsByTagName("subject", "urn:schemas:httpmail:")[0].InnerText);
        Assert.False(File.Exists("C:\\jjj.xml"));
        wx.DeleteItem(url + "/1.eml");
        // Assert.Throws matches the exact type, so deleting a missing item must raise plain
        // Exception, not a subclass. The same holds for creating 'sub' a second time.
        Assert.Throws<Exception>(() => wx.DeleteItem(url + "/1.eml"));
        wx.CreateFolder("sub");
        Assert.Throws<Exception>(() => wx.CreateFolder("sub"));
    }
}
