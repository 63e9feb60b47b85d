/*
 * Tests the booking rules that need no server: clash checks against a table of booked spans, the
 * shifted time format, status images and JSON conversion. Rows builds a table of begintime and
 * endtime strings on one fixed day, and T parses an hh:mm on that same day. Every span in a test
 * therefore compares on a single date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Book.BLL;
using Xunit;

[Collection("site")]
public class RulesTests
{
    static DataTable Rows(params string[] spans)
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("begintime");
        dt.Columns.Add("endtime");
        foreach (string span in spans)
        {
            string[] p = span.Split('-');
            // Each span is start-end, e.g. 10:00-11:00 gives one row whose begintime and endtime
            // fall on the fixed day.
            dt.Rows.Add("2026-12-14 " + p[0], "2026-12-14 " + p[1]);
        }
        return dt;
    }

    static DateTime T(string hhmm)
    {
        return DateTime.Parse("2026-12-14 " + hhmm);
    }

    [Fact]
    public void ValidDateIsOk_OverlapFailsTouchingEndsPassNullTableFails()
    {
        DataTable booked = Rows("10:00-11:00");
        Assert.False(MOService.ValidDateIsOk(T("10:30"), T("11:30"), booked));
        // A new span that encloses the booked one also fails, so the check looks at overlap and
        // not only at whether an endpoint falls inside.
        Assert.False(MOService.ValidDateIsOk(T("09:00"), T("12:00"), booked));
        Assert.True(MOService.ValidDateIsOk(T("09:00"), T("10:00"), booked));
        Assert.True(MOService.ValidDateIsOk(T("11:00"), T("12:00"), booked));
        Assert.True(MOService.ValidDateIsOk(T("09:00"), T("12:00"), Rows()));
        Assert.False(MOService.ValidDateIsOk(T("09:00"), T("12:00"), null));
    }

    [Theory]
    // case 1 and 2: the whole new span is checked
    [InlineData("08:00", "09:30", "09:00-09:15", false)]
    [InlineData("13:00", "14:00", "13:30-13:45", false)]
    // case 3: only the part before the old start is checked
    [InlineData("09:00", "11:00", "10:30-11:30", true)]
    [InlineData("09:00", "11:00", "09:30-09:45", false)]
    // case 4: only the part after the old end is checked
    [InlineData("11:00", "13:00", "12:30-13:30", false)]
    [InlineData("11:00", "13:00", "11:00-11:30", true)]
    // case 5: inside the old span, the table is not read
    [InlineData("10:30", "11:30", "10:00-12:00", true)]
    // case 6: both outer pieces are checked
    [InlineData("09:00", "13:00", "12:15-12:45", false)]
    [InlineData("09:00", "13:00", "10:30-11:00", true)]
    public void IsRoomFree_ChecksOnlyThePartsOutsideTheOldSpan(string nStart, string nEnd, string row, bool free)
    {
        // The old span is always 10:00 to 12:00. For example, new 09:00 to 11:00 checks only 09:00
        // to 10:00, so a row at 10:30 to 11:30 lies within the old booking and does not block it.
        Assert.Equal(free, MOService.IsRoomFree(T("10:00"), T("12:00"), T(nStart), T(nEnd), Rows(row)));
    }

    [Fact]
    public void FormatDate_ShiftsEightHoursBackAndPads()
    {
        // Subtracts eight hours and drops the seconds: 09:05:33 gives 01:05:00.000Z. At 03:00 on
        // the first of a month, the shift crosses back to 19:00 on the previous day, here past the
        // end of February.
        Assert.Equal("2026-12-14T01:05:00.000Z", BookHelper.FormatDate(new DateTime(2026, 12, 14, 9, 5, 33)));
        Assert.Equal("2026-02-28T19:00:00.000Z", BookHelper.FormatDate(new DateTime(2026, 3, 1, 3, 0, 0)));
    }

    [Fact]
    public void FormatEnum_MapsStatusToImage()
    {
        Assert.Equal("<img src=/images/green.jpg alt=Normal border=0px>", BookHelper.FormatEnum("Normal"));
        Assert.Contains("yellow.jpg alt=Wait", BookHelper.FormatEnum("Wait"));
        Assert.Contains("red.jpg alt=AdminCancel", BookHelper.FormatEnum("AdminCancel"));
        // A status without an image gives an empty string. GetEnumbyNumber maps the text 4 to
        // AdminCancel.
        Assert.Equal("", BookHelper.FormatEnum("0"));
        Assert.Equal("AdminCancel", EnumHelper.GetEnumbyNumber<BookProcess>("4").ToString());
    }

    [DataContract]
    public class Room
    {
        [DataMember] public string name;
        [DataMember] public int seats;
    }

    [Fact]
    public void JsonHelper_RoundTripsObjectsAndTables()
    {
        string json = JsonHelper.JsonSer(new Room { name = "A \"1\"", seats = 12 });
        Room back = JsonHelper.JsonDeserialize<Room>(json);
        Assert.Equal("A \"1\"", back.name);
        Assert.Equal(12, back.seats);

        DataTable dt = new DataTable();
        dt.Columns.Add("begintime");
        dt.Columns.Add("intro");
        dt.Rows.Add("09:00", "say \"hi\"");
        dt.Rows.Add("10:00", "b\\c\r\nd");
        Assert.Equal("[{\"begintime\":\"09:00\",\"intro\":\"say \\u0027hi\\u0027\",\"index\": \"1\"},{\"begintime\":\"10:00\",\"intro\":\"b\\\\c\\r\\nd\",\"index\": \"2\"}]", JsonHelper.DateTableToJson(dt));
        Assert.Equal("", JsonHelper.DateTableToJson(new DataTable()));

        // The one key of the outer object, unquoted here, becomes TableName, and its array
        // elements become the rows.
        DataTable parsed = JsonHelper.JsonToDataTable("{rooms:[{\"id\": 1, \"name\": \"A\"},{\"id\": 2, \"name\": \"B\"}]}");
        Assert.Equal("rooms", parsed.TableName);
        Assert.Equal(2, parsed.Rows.Count);
        Assert.Equal("B", parsed.Rows[1]["name"]);
    }
}
