/*
 * Exercises BookHelper's static calls against the database, and runs the calls that read the web
 * request inside a separate ASP.NET application domain. The hosted test builds a throwaway site
 * folder and copies the test assembly and its references into its bin folder. It then calls
 * Hosted.Run through a cross-domain proxy and checks the user name, the config lookup and the
 * session-held schedule in one returned string. The other tests work on categories, bookings and
 * schedule rows directly, keyed by GUID or random values so rows from earlier runs don't change
 * the counts.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Sylarex.Book;
using Xunit;

/// <summary>
/// Part 2's Sylarex.Book.BookHelper public calls against the SQL Server stand-in.
/// </summary>
public class BookHelperTests
{
    /// <summary>
    /// Runs the calls that need a web request inside an ASP.NET host rooted at a scratch folder.
    /// </summary>
    public class Hosted : MarshalByRefObject
    {
        /// <summary>
        /// Runs inside the hosted domain. The current context, the principal and the session are
        /// set by hand because no real request arrives. It returns the user name, the config value,
        /// whether the lookup outside the folder gave null, and the moved row's begin hour, joined
        /// by '|'.
        /// </summary>
        public string Run(string user)
        {
            // A bare worker request is enough to give BookHelper a current context, and its output
            // is discarded.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("x.aspx", "", TextWriter.Null));
            // The principal's name keeps any domain prefix, and GetUserName must strip it.
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(user), null);
            // Without this container the context's Session stays null, and the 'mycld' lookup
            // below would have nothing to read.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The site's app_data/room.xml supplies the value 'b'.
            DataSet room = BookHelper.GetConfig("room");
            DataTable dt = BookHelper.InsertData(DateTime.Today.AddHours(8), DateTime.Today.AddHours(9), "77", "t");
            // The newly inserted row is taken to be the table's last one.
            string id = dt.Rows[dt.Rows.Count - 1]["id"].ToString();
            // Moves the row for user 77 from 8:00–9:00 to 10:00–11:00.
            BookHelper.UpdateDateTime(DateTime.Today.AddHours(10), DateTime.Today.AddHours(11), "77", id);
            // The session table is read after the move, so an hour of 10 shows that UpdateDateTime
            // changed the session copy.
            DataTable moved = (DataTable)HttpContext.Current.Session["mycld"];
            // Removes the row again so repeated runs don't pile up entries for user 77.
            BookHelper.DelData(id, 77, DateTime.Today);
            // '../secret' would reach secret.xml in the site root, so the expected 'True' means
            // lookups stay inside app_data.
            return BookHelper.GetUserName() + "|" + room.Tables[0].Rows[0]["value"] + "|" + (BookHelper.GetConfig("../secret") == null)
                + "|" + ((DateTime)moved.Select("id=" + id)[0]["begintime"]).Hour;
        }
    }

    /// <summary>
    /// With a domain-qualified name the whole returned string is checked, and with a plain name
    /// only the user part.
    /// </summary>
    [Fact]
    public void WebCalls_ConfigStaysInAppDataUserNameDropsDomainTimeChangeKeptInSession()
    {
        // The GUID suffix gives each run its own site folder.
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "site" + Guid.NewGuid().ToString("N"))).FullName;
        Directory.CreateDirectory(Path.Combine(dir, "app_data"));
        Directory.CreateDirectory(Path.Combine(dir, "bin"));
        File.WriteAllText(Path.Combine(dir, "app_data", "room.xml"), "<NewDataSet><item><name>a</name><value>b</value></item></NewDataSet>");
        File.WriteAllText(Path.Combine(dir, "secret.xml"), "<NewDataSet><item><name>a</name><value>s</value></item></NewDataSet>");
        // The test assembly's config becomes web.config, so the hosted domain reads the same
        // settings.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScanBook.Tests.dll.config"), Path.Combine(dir, "web.config"));
        // ApplicationHost loads Hosted from the site's bin folder, so the assembly holding it and
        // the assemblies it references must be there.
        foreach (string f in new[] { "ScanBook.Tests.dll", "ScanBook.exe", "xunit.core.dll", "xunit.abstractions.dll" })
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(dir, "bin", f));
        }
        // Creates a new application domain rooted at dir and returns a proxy. Run executes inside
        // that domain because Hosted derives from MarshalByRefObject.
        Hosted host = (Hosted)ApplicationHost.CreateApplicationHost(typeof(Hosted), "/", dir);
        Assert.Equal("bob|b|True|10", host.Run("DOM\\bob"));
        Assert.StartsWith("bob|", host.Run("bob"));
    }

    /// <summary>
    /// Both categories share a fresh type, so the list holds only them. B is inserted with order 1
    /// and A with order 2, so B comes first; updating A to order 0 moves it to the top.
    /// </summary>
    [Fact]
    public void Places_InsertUpdateListDelete()
    {
        string type = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
        BookHelper.BookcategoryInsert("A", 2, "all roles", type, "http://127.0.0.1:8081/a/", "u", "p", "d");
        BookHelper.BookcategoryInsert("B", 1, "audit", type, "", "", "", "");
        DataTable dt = BookHelper.BookcategoriesGet(type).Tables[0];
        Assert.Equal("B", dt.Rows[0]["catname"]);
        int id = Convert.ToInt32(dt.Rows[1]["id"]);
        // The update takes no type argument, and the next check shows the type stays as inserted.
        BookHelper.BookcategoryUpdate(id, "A2", "administrators", 0, "http://127.0.0.1:8081/a2/", "u2", "p2", "d2");
        dt = BookHelper.BookcategoriesGet(type).Tables[0];
        Assert.Equal("A2", dt.Rows[0]["catname"]);
        Assert.Equal(type, dt.Rows[0]["cattype"]);
        BookHelper.BookcategoryDelete(id);
        // Deleting A by id leaves only B.
        Assert.Single(BookHelper.BookcategoriesGet(type).Tables[0].Rows);
    }

    /// <summary>
    /// Three bookings are made for a fresh user. The per-user list puts intro0, the first one
    /// inserted, third, so first and second are the two later bookings.
    /// </summary>
    [Fact]
    public void Bookings_InsertUpdateStatusAndListByUserWithoutCancelled()
    {
        string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
        for (int i = 0; i < 3; i++)
        {
            BookHelper.InsertBooklist(user, DateTime.Now.ToString(), "2026-12-20", "2026-12-20 09:00", "2026-12-20 10:00", "c", "d", "t", "e", "3", "intro" + i,
                "R", "1", "P", "0", "J", "0", "", "", "", "", "1", "1", "g", 5);
        }
        DataTable mine = BookHelper.GetBooklistByUid(user).Tables[0];
        Assert.Equal(3, mine.Rows.Count);
        int first = Convert.ToInt32(mine.Rows[0]["id"]), second = Convert.ToInt32(mine.Rows[1]["id"]);
        // Moves the booking to 11:00–12:00 on the next day and replaces its intro.
        BookHelper.UpdateBooklist(first, "2026-12-21", "2026-12-21 11:00", "2026-12-21 12:00", "c2", "d", "t", "e", "3", "new", "R", "1", "P", "0", "J", "0", "", "", "", "", "3");
        DataRow row = BookHelper.GetBooklistById(first).Tables[0].Rows[0];
        Assert.Equal("new", row["intro"]);
        Assert.Equal(11, ((DateTime)row["begintime"]).Hour);
        // Status 2 and status 4 both drop a booking from the per-user list.
        BookHelper.DeleteBooklist(first, "2");
        BookHelper.DeleteBooklist(second, "4");
        mine = BookHelper.GetBooklistByUid(user).Tables[0];
        Assert.Single(mine.Rows);
        Assert.Equal("intro0", mine.Rows[0]["intro"]);
        // The full list holds the first booking, if at all, only with status 2.
        Assert.Empty(BookHelper.GetBooklist().Tables[0].Select("id=" + first + " and status<>'2'"));
    }

    /// <summary>
    /// A random user id from 3000000 to 3999999 keeps other runs' rows out of GetData. The row,
    /// moved from 9:00 to 11:00, must survive DelData under a different user id and go under its
    /// own.
    /// </summary>
    [Fact]
    public void Schedule_InsertUpdateAndDeleteOnlyForItsOwner()
    {
        string uid = new Random().Next(3000000, 4000000).ToString();
        DateTime begin = DateTime.Today.AddDays(1).AddHours(9);
        DataTable dt = BookHelper.InsertData(begin, begin.AddHours(1), uid, "计划");
        string id = dt.Rows[0]["id"].ToString();
        dt = BookHelper.UpdateData(begin.AddHours(2), begin.AddHours(3), uid, "改", id);
        Assert.Equal("改", dt.Rows[0]["title"]);
        // Reading from a day before the booking finds the row at its new 11:00 start.
        Assert.Equal(begin.AddHours(2), (DateTime)BookHelper.GetData(begin.AddDays(-1).ToString(), uid).Rows[0]["begintime"]);
        // The user id is off by one, so nothing is deleted.
        BookHelper.DelData(id, int.Parse(uid) + 1, begin);
        Assert.Single(BookHelper.GetData(begin.AddDays(-1).ToString(), uid).Rows);
        BookHelper.DelData(id, int.Parse(uid), begin);
        Assert.Empty(BookHelper.GetData(begin.AddDays(-1).ToString(), uid).Rows);
    }
}
