/*
 * Calls the BLL helpers and the booking service directly, with no page in between, and checks what
 * they store and return. Bookings go through one wrapper that varies only the user, room, times
 * and process. Random user ids, random room ids and suffixed names keep each test's rows apart in
 * the shared database. The assembly attribute turns off parallel test runs across every class.
 */
using System;
using System.Data;
using Book.BLL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The data calls of part 1 against the SQL Server stand-in.
/// </summary>
[Collection("site")]
public class DataTests
{
    static string Unique(string name)
    {
        // Adds eight hex characters of a new GUID to the name.
        return name + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    static int Book(string user, int roomid, DateTime start, DateTime end, BookProcess bp)
    {
        // Every booking carries the same contact, department, phone, head count and subject
        // values, and uid 7. The date is passed as yyyy-MM-dd, and the start and end go through
        // DateTime.ToString in the current culture.
        object id = Booklisthelper.InsertBooklist(user, start.ToString("yyyy-MM-dd"), start.ToString(), end.ToString(), "张三", "IT", "123",
            "a@x", "5", "周会", "A", roomid.ToString(), "无需笔记本", "0", "无需投影仪", "0", "茶水", "", "a@x", "无", bp, 7, "欢迎", "20", "宋体", "red", "");
        return Convert.ToInt32(id);
    }

    [Fact]
    public void Booking_InsertReturnsIdThenUpdateAndCancel()
    {
        // The process column stores Normal as 1, UserUpdate as 3 and AdminCancel as 4. Cancelling
        // keeps the row, so it is still listed under uid 7.
        string user = Unique("u");
        DateTime start = DateTime.Today.AddDays(3).AddHours(9);
        int id = Book(user, 900001, start, start.AddHours(1), BookProcess.Normal);
        DataRow row = Booklisthelper.GetBooklistById(id).Tables[0].Rows[0];
        Assert.Equal(user, row["username"]);
        Assert.Equal(start, (DateTime)row["begintime"]);
        Assert.Equal(1, Convert.ToInt32(row["process"]));

        Booklisthelper.UpdateBooklist(id, start.ToString("yyyy-MM-dd"), start.AddHours(1).ToString(), start.AddHours(2).ToString(), "李四", "HR", "9", "b@x", "8",
            "月会", "A", "900001", "无需笔记本", "0", "无需投影仪", "0", "", "", "", "", BookProcess.UserUpdate, "", "20", "宋体", "red", "");
        row = Booklisthelper.GetBooklistById(id).Tables[0].Rows[0];
        Assert.Equal("李四", row["contactname"]);
        Assert.Equal(start.AddHours(2), (DateTime)row["endtime"]);
        Assert.Equal(3, Convert.ToInt32(row["process"]));

        Booklisthelper.DeleteBooklist(id, BookProcess.AdminCancel);
        Assert.Equal(4, Convert.ToInt32(Booklisthelper.GetBooklistById(id).Tables[0].Rows[0]["process"]));
        Assert.Contains(Booklisthelper.GetBooklistByUid(7).Tables[0].Select("id=" + id), r => true);
    }

    [Fact]
    public void Category_BothInsertsAndListByTypeInOrder()
    {
        // The longer overload stores feature flags and num, and the shorter one leaves
        // hasprojector reading "0". "first" comes back ahead of "second" even though it was
        // inserted later. A type value containing quotes matches nothing.
        string type = Unique("t");
        CategoryHelper.InsertCategory("second", "2", "all roles", type, "1", "0", "1", "0", 12, "0", "1", "u", "p", "d", "http://127.0.0.1:8081/x/");
        CategoryHelper.InsertCategory("first", "1", "audit", type, "u", "p", "d", "http://127.0.0.1:8081/y/");
        DataTable dt = CategoryHelper.GetCategoryBycattype(type).Tables[0];
        Assert.Equal(2, dt.Rows.Count);
        Assert.Equal("first", dt.Rows[0]["catname"]);
        Assert.Equal("0", dt.Rows[0]["hasprojector"].ToString());
        Assert.Equal("1", dt.Rows[1]["hastc"].ToString());
        Assert.Equal(12, Convert.ToInt32(dt.Rows[1]["num"]));
        Assert.Empty(CategoryHelper.GetCategoryBycattype("x' or '1'='1").Tables[0].Rows);
    }

    [Fact]
    public void Schedule_InsertMoveRenameDeleteAndCountInWindow()
    {
        // The entry runs from now+5 to now+35 minutes, so it starts inside the window of now−15 to
        // now+15 and is counted once. After it is moved two hours ahead, the count for that window
        // is 0.
        int uid = new Random().Next(1000000, 2000000);
        DateTime now = DateTime.Now;
        SchedularHelper.InsertLogData("会", now.AddMinutes(5), now.AddMinutes(35), uid);
        DataRow row = SchedularHelper.GetSchedularData(uid, now.AddMinutes(-15), now.AddMinutes(15)).Tables[0].Rows[0];
        int id = Convert.ToInt32(row["id"]);
        Assert.Equal(1, SchedularHelper.GetSchedularCount(uid, now.AddMinutes(-15), now.AddMinutes(15)));

        SchedularHelper.UpdateLogDateData(id, now.AddHours(2), now.AddHours(3), uid);
        Assert.Equal(0, SchedularHelper.GetSchedularCount(uid, now.AddMinutes(-15), now.AddMinutes(15)));
        SchedularHelper.UpdateLogContentsData(id, "改名", uid);
        Assert.Equal("改名", SchedularHelper.GetSchedularData(uid, now.AddHours(1), now.AddHours(4)).Tables[0].Rows[0]["title"]);

        // A delete that carries another uid leaves the row in place, so it is still counted; a
        // delete with the owner's uid removes it.
        SchedularHelper.DeleteLogData(id, uid + 1);
        Assert.Equal(1, SchedularHelper.GetSchedularCount(uid, now.AddHours(1), now.AddHours(4)));
        SchedularHelper.DeleteLogData(id, uid);
        Assert.Equal(0, SchedularHelper.GetSchedularCount(uid, now.AddHours(1), now.AddHours(4)));
    }

    [Fact]
    public void OutlookCalendarFromDb_JoinsTitleAndLeavesOutCancelled()
    {
        // Of the four bookings, one is cancelled by the user, one by an admin, and one lies a day
        // before the query's start. Only the kept booking returns, with a title joined from the
        // booking's department, contact and phone, head count, subject and remark.
        int room = new Random().Next(900100, 999999);
        DateTime start = DateTime.Today.AddDays(2).AddHours(14);
        int kept = Book(Unique("u"), room, start, start.AddHours(1), BookProcess.Normal);
        Book(Unique("u"), room, start.AddHours(2), start.AddHours(3), BookProcess.UserCancel);
        Book(Unique("u"), room, start.AddHours(4), start.AddHours(5), BookProcess.AdminCancel);
        Book(Unique("u"), room, start.AddDays(-1), start.AddDays(-1).AddHours(1), BookProcess.Normal);
        DataTable dt = MOService.GetOutlookCalendarFromDb(room, start.AddHours(-1), "room");
        Assert.Single(dt.Rows);
        Assert.Equal(kept, Convert.ToInt32(dt.Rows[0]["id"]));
        Assert.Equal("联系部门 IT 联系人 张三(123): 共5人 周会 无", dt.Rows[0]["title"]);
    }

    [Fact]
    public void BookService_GetBookListGivesTodaysOpenBookingsAsHHmm()
    {
        // Three bookings are made: one running now (−30 to +30 minutes), one already ended, and
        // one cancelled. Only the running one returns, with its start as HH:mm and the status
        // "current".
        int room = new Random().Next(900100, 999999);
        DateTime now = DateTime.Now;
        Book(Unique("u"), room, now.AddMinutes(-30), now.AddMinutes(30), BookProcess.Normal);
        Book(Unique("u"), room, now.AddMinutes(-90), now.AddMinutes(-60), BookProcess.Normal);
        Book(Unique("u"), room, now.AddMinutes(-20), now.AddMinutes(40), BookProcess.UserCancel);
        DataTable dt = new global::Book.Book.BookService().GetBookList(room.ToString());
        Assert.Single(dt.Rows);
        Assert.Equal(now.AddMinutes(-30).ToString("HH:mm"), dt.Rows[0]["begintime"].ToString());
        Assert.Equal("current", dt.Rows[0]["status"].ToString());
    }
}
