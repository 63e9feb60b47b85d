/*
 * Shows the current user's personal schedule in a DayPilot week calendar and a small navigator
 * calendar. Each request sets uid from UserHelper first. Every insert, edit, move, resize and
 * delete handler then writes through SchedularHelper for that user and calls Bind, which reloads
 * the user's whole event table and rebinds both controls. The refresh and navigate callbacks
 * change the calendar's StartDate before rebinding.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DayPilot.Web.Ui.Events;
using Book.BLL;
using DotnetControl;
using DayPilot.Utils;

namespace Book.Book
{
    public class MySchedular : System.Web.UI.Page
    {
        protected DayPilot.Web.Ui.DayPilotNavigator DayPilotNavigator1;
        protected DayPilot.Web.Ui.DayPilotCalendar DayPilotCalendar1;
        protected DayPilot.Web.Ui.DayPilotMenu DayPilotMenu1;
        protected DayPilot.Web.Ui.DayPilotMenu DayPilotMenuSelection;
        protected DayPilot.Web.Ui.DayPilotBubble DayPilotBubble1;

        /// <summary>
        /// Holds the table last loaded in this request; it is not kept between requests.
        /// </summary>
        private DataTable table;

        protected void Page_Load(object sender, EventArgs e)
        {
            // uid is set before the postback check because every event handler below passes it to
            // SchedularHelper.
            uid = UserHelper.GetUserId;
            if (!Page.IsPostBack)
            {
                Bind();
            }
        }


        /// <summary>
        /// Loads all events of uid and binds the same table to both the calendar and the navigator,
        /// then calls Update so the calendar redraws with the new data.
        /// </summary>
        public void Bind()
        {
            table = SchedularHelper.GetLogData(uid).Tables[0];
            DayPilotCalendar1.DataSource = table;
            DayPilotNavigator1.DataSource = table;
            DayPilotCalendar1.DataBind();
            DayPilotNavigator1.DataBind();
            DayPilotCalendar1.Update();
        }

        protected void DayPilotCalendar1_TimeRangeMenuClick(object sender, DayPilot.Web.Ui.Events.TimeRangeMenuClickEventArgs e)
        {
            // Only the Insert menu command is handled here; other commands are ignored.
            if (e.Command == "Insert")
            {
                SchedularHelper.InsertLogData("新事件", e.Start, e.End, uid); //数据库插入个新事件
                Bind(); //重新绑定
            }
        }


        protected void DayPilotCalendar1_EventMenuClick(object sender, DayPilot.Web.Ui.Events.EventMenuClickEventArgs e)
        {
            // e.Value carries the event id, which must parse as an int.
            if (e.Command == "Delete")
            {
                SchedularHelper.DeleteLogData(int.Parse(e.Value), uid); //删除
                Bind();
            }
        }


        protected void DayPilotCalendar1_EventDelete(object sender, DayPilot.Web.Ui.Events.EventDeleteEventArgs e)
        {
            SchedularHelper.DeleteLogData(int.Parse(e.Value), uid); //删除
            Bind();
        }

        protected void DayPilotCalendar1_EventEdit(object sender, DayPilot.Web.Ui.Events.EventEditEventArgs e)
        {
            SchedularHelper.UpdateLogContentsData(int.Parse(e.Value), e.NewText, uid);  //修改
            Bind();
        }

        /// <summary>
        /// Double-clicking a free range does the same as the Insert menu command.
        /// </summary>
        protected void DayPilotCalendar1_TimeRangeDoubleClick(object sender, DayPilot.Web.Ui.Events.TimeRangeDoubleClickEventArgs e)
        {
            SchedularHelper.InsertLogData("新事件", e.Start, e.End, uid); ;//插入个新事件
            Bind();
        }

        /// <summary>
        /// Moving and resizing both store the event's new start and end through the same
        /// UpdateLogDateData call.
        /// </summary>
        protected void DayPilotCalendar1_EventMove(object sender, DayPilot.Web.Ui.Events.EventMoveEventArgs e)
        {
            SchedularHelper.UpdateLogDateData(int.Parse(e.Value), e.NewStart, e.NewEnd, uid); //修改日期
            Bind();
        }

        protected void DayPilotCalendar1_EventResize(object sender, DayPilot.Web.Ui.Events.EventResizeEventArgs e)
        {
            SchedularHelper.UpdateLogDateData(int.Parse(e.Value), e.NewStart, e.NewEnd, uid); //修改日期
            Bind();
        }

        /// <summary>
        /// Adds the selected range only as a row in the in-memory table and redraws. Nothing goes
        /// to SchedularHelper, so the next Bind no longer shows it.
        /// </summary>
        protected void DayPilotCalendar1_TimeRangeSelected(object sender, TimeRangeSelectedEventArgs e)
        {
            table = SchedularHelper.GetLogData(uid).Tables[0];
            DataRow row = table.NewRow(); //新增行
            row["begintime"] = e.Start;
            row["endtime"] = e.End;
            row["title"] = "新的事件";
            table.Rows.Add(row);
            table.AcceptChanges(); //保存
            DayPilotCalendar1.DataSource = table;
            DayPilotCalendar1.DataBind();
            DayPilotCalendar1.Update();
        }

        protected void DayPilotCalendar1_EventSelect(object sender, DayPilot.Web.Ui.Events.DayPilotEventArgs e)
        {
            DayPilotCalendar1.Update();
        }

        //带动周首日改变
        protected void DayPilotCalendar1_Refresh(object sender, DayPilot.Web.Ui.Events.RefreshEventArgs e)
        {
            // The visible week starts at Week.FirstDayOfWeek of the requested date, and Full is
            // passed as the callback update type.
            DayPilotCalendar1.StartDate = Week.FirstDayOfWeek(e.StartDate); //星期为日历首天
            DayPilotCalendar1.DataSource = SchedularHelper.GetLogData(uid).Tables[0];
            DayPilotCalendar1.DataBind();
            DayPilotCalendar1.Update(DayPilot.Web.Ui.Enums.CallBackUpdateType.Full);
        }

        //用户小日历改变
        protected void DayPilotNavigator1_VisibleRangeChanged(object sender, EventArgs e)
        {
            DayPilotNavigator1.DataSource = SchedularHelper.GetLogData(uid).Tables[0];
            DayPilotNavigator1.DataBind();
        }

        //命令
        protected void DayPilotCalendar1_Command(object sender, DayPilot.Web.Ui.Events.CommandEventArgs e)
        {
            // Only the navigate command is handled: it moves the calendar to e.Data["start"] and
            // reloads the events.
            switch (e.Command)
            {
                case "navigate":
                    DateTime start = (DateTime)e.Data["start"];
                    DateTime end = (DateTime)e.Data["end"];
                    DayPilotCalendar1.StartDate = start;
                    Bind();
                    break;
            }
        }




        string sql = "";
        public int uid = 0;
        public string username = "";
    }
}
