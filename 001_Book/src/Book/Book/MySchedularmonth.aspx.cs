/*
 * Month calendar of the current user's records, built on the DayPilot month and navigator
 * controls. On every request initData reloads all of the user's rows from SchedularHelper into the
 * table field. getData then keeps the rows that overlap a visible range and, optionally, match a
 * title filter. The first load binds both controls. After that, callbacks rebind the month view on
 * navigation or filtering and rebind the navigator when its range changes. getData depends on
 * initData having filled the table, which Page_Load does before any event handler runs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DayPilot.Web.Ui.Enums;
using DayPilot.Web.Ui.Events;
using DayPilot.Web.Ui.Events.Bubble;
using DayPilot.Web.Ui.Events.Month;
using System.Data;
using System.Data.SqlClient;
using Book.BLL;
using DotnetControl;
using DNHelper;
namespace Book.Book
{
    public partial class MySchedularmonth : System.Web.UI.Page
    {
        /// <summary>
        /// Holds all of the user's rows for this request; initData replaces it.
        /// </summary>
        public DataTable table = new DataTable();
        public string _sql = "";
        int _uid = 0;
        string _username = "";
        protected void Page_Load(object sender, System.EventArgs e)
        {
            _uid = UserHelper.GetUserId;
            _username = UserHelper.GetUserName;


            // Runs on every request, callbacks included, so the command handlers always filter
            // freshly loaded data.
            initData();

            if (!IsPostBack)
            {
             

                // The month view uses the client filter, while the navigator gets null and so
                // shows every row in its range on first load.
                DayPilotMonth1.DataSource = getData(DayPilotMonth1.VisibleStart, DayPilotMonth1.VisibleEnd, DayPilotMonth1.ClientState["filter"] as string);
                DayPilotNavigator1.DataSource = getData(DayPilotNavigator1.VisibleStart, DayPilotNavigator1.VisibleEnd, null);
                this.DataBind();
            }
        }

        protected void DayPilotCalendar1_EventMenuClick(object sender, DayPilot.Web.Ui.Events.EventMenuClickEventArgs e)
        {

        }

        protected void DayPilotMonth1_Command(object sender, DayPilot.Web.Ui.Events.CommandEventArgs e)
        {
            switch (e.Command)
            {
                case "navigate":
                    // VisibleStart and VisibleEnd are read after StartDate is changed, so the
                    // query covers the newly shown month.
                    DayPilotMonth1.StartDate = (DateTime)e.Data["start"];
                    DayPilotMonth1.DataSource = getData(DayPilotMonth1.VisibleStart, DayPilotMonth1.VisibleEnd, DayPilotMonth1.ClientState["filter"] as string);
                    DayPilotMonth1.DataBind();
                    // A full update redraws the whole control for the new month, while filtering
                    // below only needs the content refreshed.
                    DayPilotMonth1.Update(CallBackUpdateType.Full);
                    break;
                case "filter":
                    DayPilotMonth1.DataSource = getData(DayPilotMonth1.VisibleStart, DayPilotMonth1.VisibleEnd, DayPilotMonth1.ClientState["filter"] as string);
                    DayPilotMonth1.DataBind();
                    DayPilotMonth1.Update(CallBackUpdateType.ContentOnly);
                    break;
            }

        }

        protected void DayPilotBubble1_RenderContent(object sender, DayPilot.Web.Ui.Events.Bubble.RenderEventArgs e)
        {
            if (e is DayPilot.Web.Ui.Events.Bubble.RenderEventBubbleEventArgs)
            {
                DayPilot.Web.Ui.Events.Bubble.RenderEventBubbleEventArgs e2 = e as DayPilot.Web.Ui.Events.Bubble.RenderEventBubbleEventArgs;
                e.InnerHTML = "<b>Event details</b><br />Here is the right place to show details about the event with ID: " + e2.Value + ". This text is loaded dynamically from the server.";
            }
        }

        protected void DayPilotNavigator1_VisibleRangeChanged(object sender, EventArgs e)
        {
            // Unlike the first load, this passes the month view's filter, so the navigator then
            // shows only matching rows.
            DayPilotNavigator1.DataSource = getData(DayPilotNavigator1.VisibleStart, DayPilotNavigator1.VisibleEnd, DayPilotMonth1.ClientState["filter"] as string);
            DayPilotNavigator1.DataBind();
        }

        private DataTable getData(DateTime start, DateTime end, string filter)
        {
            DataRow[] rows;
            if (String.IsNullOrEmpty(filter))
            {
                // Overlap test: a row is kept unless it ends at or before the range start or
                // begins at or after the range end. For example, a 9:00 to 10:00 row is kept for a
                // range starting at 9:30 but dropped for one starting at 10:00. The "s" format
                // writes sortable date-time text that the Select expression can compare.
                rows = table.Select(String.Format("NOT (([endtime] <= '{0:s}') OR ([begintime] >= '{1:s}'))", start, end, filter));
            }
            else
            {
                // Single quotes are doubled so the filter text stays inside the LIKE literal; %
                // and * typed by the user still act as wildcards.
                rows = table.Select(String.Format("NOT (([endtime] <= '{0:s}') OR ([begintime] >= '{1:s}')) and title like '%{2}%'", start, end, filter.Replace("'", "''")));
            }

            // Clone copies only the schema; ImportRow then copies each matching row into the new
            // table.
            DataTable dt = table.Clone();
            foreach (DataRow dr in rows)
            {
                dt.ImportRow(dr);
            }
            return dt;
        }
        private void initData()
        {
            table = SchedularHelper.GetLogData(_uid).Tables[0];

        }

        protected void DayPilotMonth1_BeforeHeaderRender(object sender, DayPilot.Web.Ui.Events.Month.BeforeHeaderRenderEventArgs e)
        {
            e.InnerHTML = "<b>" + e.InnerHTML + "</b>";
        }

        protected void DayPilotMonth1_BeforeCellRender(object sender, DayPilot.Web.Ui.Events.Month.BeforeCellRenderEventArgs e)
        {
            e.HeaderBackColor = "#f0f0f0";
        }
    }
}
