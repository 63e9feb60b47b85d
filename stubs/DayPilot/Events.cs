// Stand-in for the DayPilot Lite event argument classes, enums and DayPilot.Utils.Week.
using System;
using System.Collections;
using System.Globalization;

namespace DayPilot.Utils
{
    public static class Week
    {
        // Start of the week holding d, by the current culture's first day of week.
        public static DateTime FirstDayOfWeek(DateTime d) =>
            d.Date.AddDays(-(((int)d.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7));
    }
}

namespace DayPilot.Web.Ui.Enums
{
    public enum CallBackUpdateType { Full, ContentOnly }
    public enum HeightSpecEnum { BusinessHours, BusinessHoursNoScroll, Full }
    public enum TimeFormat { Clock24Hours, Clock12Hours }
}

namespace DayPilot.Web.Ui.Events
{
    public class DayPilotEventArgs : EventArgs { public string Value { get; set; } }
    public class EventDeleteEventArgs : DayPilotEventArgs { }
    public class EventEditEventArgs : DayPilotEventArgs { public string NewText { get; set; } }
    public class EventMenuClickEventArgs : DayPilotEventArgs { public string Command { get; set; } }
    public class EventTimeEventArgs : DayPilotEventArgs { public DateTime NewStart { get; set; } public DateTime NewEnd { get; set; } }
    public class EventMoveEventArgs : EventTimeEventArgs { }
    public class EventResizeEventArgs : EventTimeEventArgs { }
    public class BeforeEventRenderEventArgs : DayPilotEventArgs
    {
        public string Text { get; set; }
        public string InnerHTML { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
    public class TimeRangeEventArgs : EventArgs { public DateTime Start { get; set; } public DateTime End { get; set; } }
    public class TimeRangeSelectedEventArgs : TimeRangeEventArgs { }
    public class TimeRangeDoubleClickEventArgs : TimeRangeEventArgs { }
    public class TimeRangeMenuClickEventArgs : TimeRangeEventArgs { public string Command { get; set; } }
    public class RefreshEventArgs : EventArgs { public DateTime StartDate { get; set; } }
    public class CommandEventArgs : EventArgs
    {
        public string Command { get; set; }
        public Hashtable Data { get; } = new Hashtable();
    }
}

namespace DayPilot.Web.Ui.Events.Navigator
{
    public class VisibleRangeChangedEventArgs : EventArgs { public DateTime Start { get; set; } public DateTime End { get; set; } }
}

namespace DayPilot.Web.Ui.Events.Bubble
{
    public class RenderEventArgs : EventArgs { public string InnerHTML { get; set; } }
    public class RenderEventBubbleEventArgs : RenderEventArgs { public string Value { get; set; } }
}

namespace DayPilot.Web.Ui.Events.Month
{
    public class BeforeHeaderRenderEventArgs : EventArgs { public DayOfWeek DayOfWeek { get; set; } public string InnerHTML { get; set; } }
    public class BeforeCellRenderEventArgs : EventArgs
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string HeaderBackColor { get; set; }
    }
}
