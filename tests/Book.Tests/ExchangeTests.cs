using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Book.BLL;
using Sylarex.Book;
using Xunit;

/// <summary>
/// The calendar calls of part 1 against the Exchange stand-in (scripts/services.sh).
/// </summary>
[Collection("site")]
public class ExchangeTests
{
    /// <summary>
    /// Appends eight hex characters of a new GUID to name, so each call gives a separate calendar
    /// folder and a rerun never sees earlier items. The trailing slash is kept here and trimmed by
    /// callers that want a base URL.
    /// </summary>
    public static string Calendar(string name)
    {
        return "http://127.0.0.1:8081/exchange/" + name + Guid.NewGuid().ToString("N").Substring(0, 8) + "/Calendar/";
    }

    static int Category(string type, string url)
    {
        string name = Guid.NewGuid().ToString("N");
        CategoryHelper.InsertCategory(name, "0", "all roles", type, "room", "pw", "", url);
        // InsertCategory is not asked for the new id. The row is found again by its GUID name,
        // which no other category shares.
        return Convert.ToInt32(DBHelper.Instance.ExeScalar("select id from book_categories where catname='" + name + "'"));
    }

    [Fact]
    public void Appointment_IsReadBackAtLocalTimesAndClashes()
    {
        int room = Category("room", Calendar("room"));
        DateTime start = DateTime.Today.AddDays(1).AddHours(9);
        MOService.CreateNewAppoint(room, 4242, "IT <周会> & more", BookHelper.FormatDate(start), BookHelper.FormatDate(start.AddHours(1)));
        // Reading from now returns the item starting tomorrow at 9:00 as one row with title, begin
        // and end times, and an href named after the booking id 4242.
        DataTable dt = MOService.GetOutlookCalendar(room, DateTime.Now, "room");
        Assert.Single(dt.Rows);
        Assert.Equal(start, DateTime.Parse(dt.Rows[0]["begintime"].ToString()));
        Assert.Equal(start.AddHours(1), DateTime.Parse(dt.Rows[0]["endtime"].ToString()));
        Assert.Equal("IT <周会> & more", dt.Rows[0]["title"]);
        Assert.EndsWith("/4242.eml", dt.Rows[0]["href"].ToString());
        // ValidDateIsOk uses the table just read: 9:30 to 11:00 overlaps the 9:00 to 10:00 item
        // and fails, while 10:00 to 11:00 only touches its end and passes.
        Assert.False(MOService.ValidDateIsOk(start.AddMinutes(30), start.AddHours(2), dt));
        Assert.True(MOService.ValidDateIsOk(start.AddHours(1), start.AddHours(2), dt));
        // Reading from 11:00 leaves out the item that ended at 10:00. An unknown category id such
        // as -1 gives null rather than an empty table.
        Assert.Empty(MOService.GetOutlookCalendar(room, start.AddHours(2), "room").Rows);
        Assert.Null(MOService.GetOutlookCalendar(-1, DateTime.Now, "room"));
    }

    [Fact]
    public void DeleteCalendar_RemovesTheBookingsItemsFromEachResource()
    {
        // The room URL has no trailing slash and the other two do, so DeleteCalendar is exercised
        // with both forms of a category URL.
        int room = Category("room", Calendar("room").TrimEnd('/')), pc = Category("pc", Calendar("pc")), proj = Category("projector", Calendar("proj"));
        DateTime start = DateTime.Today.AddDays(1).AddHours(15);
        // The booking row links the three categories. Its id becomes each item's name, and
        // DeleteCalendar is given only that id.
        object bid = Booklisthelper.InsertBooklist("u", start.ToString("yyyy-MM-dd"), start.ToString(), start.AddHours(1).ToString(), "a", "b", "c", "d", "1", "e",
            "R", room.ToString(), "P", pc.ToString(), "J", proj.ToString(), "", "", "", "", BookProcess.Normal, 1, "", "", "", "", "");
        int id = Convert.ToInt32(bid);
        foreach (int cat in new[] { room, pc, proj })
        {
            MOService.CreateNewAppoint(cat, id, "s", BookHelper.FormatDate(start), BookHelper.FormatDate(start.AddHours(1)));
        }
        MOService.DeleteCalendar(id);
        foreach (int cat in new[] { room, pc, proj })
        {
            Assert.Empty(MOService.GetOutlookCalendar(cat, DateTime.Now, "x").Rows);
        }
        // A second delete of the same booking surfaces the server's error as a WebException.
        Assert.Throws<System.Net.WebException>(() => MOService.DeleteCalendar(id));
    }

    [Fact]
    public void WebExchange_CreatesSearchesReadsDeletesItemsAndFolders()
    {
        string url = Calendar("wx").TrimEnd('/');
        WebExchange wx = new WebExchange(WebDavSession.GetSession(OLUser.GetUser("room", "pw"), url));
        DateTime start = DateTime.Today.AddDays(1).AddHours(10);
        // This overload takes the item URL explicitly. The subject holds the markup characters
        // that must be escaped in the request body.
        wx.CreateCalendarItem("1", "a<b", url + "/1.eml", "周会 <A & B>", BookHelper.FormatDate(start), BookHelper.FormatDate(start.AddHours(1)));
        CalendarItemInfo info = new CalendarItemInfo();
        info.Name = "2.eml";
        info.Subject = "info & <x>";
        info.Location = "A";
        info.BeginTime = start.AddHours(3);
        info.EndTime = start.AddHours(4);
        info.ResponseRequested = true;
        // The CalendarItemInfo overload is given a name but no URL. The search below still finds
        // the item in the same folder, with ResponseRequested read back as 1.
        wx.CreateCalendarItem(info);

        XmlDocument found = wx.SearchItems("<?xml version=\"1.0\"?><D:searchrequest xmlns:D=\"DAV:\"><D:sql>SELECT \"urn:schemas:httpmail:subject\",\"urn:schemas:calendar:dtstart\",\"urn:schemas:calendar:dtend\",\"urn:schemas:calendar:responserequested\" FROM \""
            + url + "\"</D:sql></D:searchrequest>");
        // Both items are in the folder, so the search returns two subject elements. The second
        // item's prop element is then picked out by its subject text.
        Assert.Equal(2, found.GetElementsByTagName("subject", "urn:schemas:httpmail:").Count);
        XmlElement prop = (XmlElement)found.GetElementsByTagName("subject", "urn:schemas:httpmail:").Cast<XmlNode>().First(x => x.InnerText == "info & <x>").ParentNode;
        Assert.Equal(start.AddHours(3), DateTime.Parse(prop["dtstart", "urn:schemas:calendar:"].InnerText));
        Assert.Equal(start.AddHours(4), DateTime.Parse(prop["dtend", "urn:schemas:calendar:"].InnerText));
        Assert.Equal("1", prop["responserequested", "urn:schemas:calendar:"].InnerText);

        File.Delete("C:\\jjj.xml");
        // Here the session is opened without a URL, and the item URL goes to the WebExchange
        // constructor instead. The test also expects this propfind not to leave C:\jjj.xml behind.
        XmlDocument props = new WebExchange(WebDavSession.GetSession(OLUser.GetUser("room", "pw")), url + "/1.eml").GetItemFieldValue(
            "<?xml version=\"1.0\"?><D:propfind xmlns:D=\"DAV:\"><D:allprop/></D:propfind>");
        Assert.Equal("周会 <A & B>", props.GetElementsByTagName("subject", "urn:schemas:httpmail:")[0].InnerText);
        // The raw XML must keep the subject escaped, and one property carries it with a 【DEMO】
        // prefix.
        Assert.Contains("【DEMO】周会 &lt;A &amp; B&gt;", props.OuterXml);
        Assert.False(File.Exists("C:\\jjj.xml"));

        wx.DeleteItem(url + "/1.eml");
        // Deleting a removed item and creating an existing folder each throw a plain Exception,
        // unlike DeleteCalendar's WebException.
        Assert.Throws<Exception>(() => wx.DeleteItem(url + "/1.eml"));
        wx.CreateFolder("sub");
        Assert.Throws<Exception>(() => wx.CreateFolder("sub"));
    }
}
