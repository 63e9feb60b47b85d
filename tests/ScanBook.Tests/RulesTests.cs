/*
 * Checks FormatDate's eight-hour shift, dropped seconds and padded output.
 */
using System;
using Sylarex.Book;
using Xunit;

public class RulesTests
{
    [Fact]
    public void FormatDate_ShiftsEightHoursBackAndPads()
    {
        Assert.Equal("2011-10-02T10:36:00.000Z", BookHelper.FormatDate(new DateTime(2011, 10, 2, 18, 36, 8)));
        // The shift crosses midnight: 04:05 becomes 20:05 the previous day.
        Assert.Equal("2012-01-01T20:05:00.000Z", BookHelper.FormatDate(new DateTime(2012, 1, 2, 4, 5, 0)));
    }
}
