/*
 * Shows one week of bookings per meeting room. For each room in the selection, Bind adds a heading
 * label and a DayPilotCalendar to the content panel, fed by MOService.GetOutlookCalendar for that
 * room id. Page_Init fills the room list and start date on the first request only, and Bind runs
 * there and again on Button1. The calendars are created in code, so they appear only in responses
 * where Bind ran.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using DayPilot.Web.Ui;
using DayPilot.Web.Ui.Enums;
using DayPilot.Web.Ui.Events;
using Book.BLL;
namespace Book.Book
{
    public partial class Viewcalendar : System.Web.UI.Page
    {
        protected HtmlInputText txt_startdate;
        protected DropDownList ddl_meetingroom;
        protected Button Button1;
        protected Panel content;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Runs in Init so the list is bound before view state loads, letting the posted selection
        /// apply on later requests.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.txt_startdate.Value = DateTime.Now.ToString("yyyy-MM-dd");
                this.ddl_meetingroom.DataSource = CategoryHelper.GetCategoryBycattype("room");

                this.ddl_meetingroom.DataTextField = "catname";
                this.ddl_meetingroom.DataValueField = "id";
                this.ddl_meetingroom.DataBind();

                Bind();
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {

            Bind();
        }

        public void Bind()
        {
            DataTable rooms = CategoryHelper.GetCategoryBycattype("room").Tables[0];
            DataView dv = rooms.DefaultView;
            // When the selected text is not the fixed all-rooms label, a DataView filter narrows
            // the table to the one row with the selected id; with that label, every room row is
            // kept.
            if (ddl_meetingroom.SelectedItem.Text != "所有会议室")
            {
                // The id is compared as a quoted literal in the RowFilter expression, and ToTable
                // copies the matching rows into a new table.
                dv.RowFilter = " id='" + ddl_meetingroom.SelectedItem.Value + "'";
                rooms = dv.ToTable();
            }
            DateTime start;
            // A blank or unparseable date box falls back to today.
            if (!DateTime.TryParse(this.txt_startdate.Value, out start))
                start = DateTime.Today;
            foreach (DataRow dr in rooms.Rows)
            {
                DayPilotCalendar dpc = new DayPilotCalendar();
                Label title = new Label();
                title.Text = " <div class=titles> 会议室 <b>" + dr["catname"] + "</b> 使用情况</div>";
                content.Controls.Add(title);
                // Data is requested from one day before start, while the calendar itself begins at
                // start and covers seven days.
                DataTable dt = MOService.GetOutlookCalendar(int.Parse(dr["id"].ToString()), start.AddDays(-1), "room");
                dpc.DataSource = dt;
                // Business hours 7 to 20 with BusinessHoursNoScroll size the grid to those hours,
                // with no scroll bar.
                dpc.StartDate = start; dpc.DataStartField = "begintime"; dpc.DataEndField = "endtime"; dpc.DataTextField = "title"; dpc.DataValueField = "id"; dpc.Width = new Unit(759); dpc.CssClassPrefix =
                 "daypilot_"; dpc.BusinessBeginsHour = 7; dpc.BusinessEndsHour = 20; dpc.HeightSpec = HeightSpecEnum.BusinessHoursNoScroll; dpc.BackColor =
                    Color.White; dpc.NonBusinessBackColor = ColorTranslator.FromHtml("#FFFFCE"); dpc.EventBackColor = ColorTranslator.FromHtml("#638EDE"); dpc.EventBorderColor =
                    ColorTranslator.FromHtml("#2951A5"); dpc.HourNameBackColor = ColorTranslator.FromHtml("#F3F3F9"); dpc.HourFontColor = ColorTranslator.FromHtml("#42658C");
                dpc.HeaderFontColor = ColorTranslator.FromHtml("#42658C"); dpc.EventFontColor = ColorTranslator.FromHtml("#ffffff"); dpc.EventSelectColor =
                    Color.Blue; dpc.BorderColor = ColorTranslator.FromHtml("#CED2CE"); dpc.CellBorderColor = ColorTranslator.FromHtml("#DEDFDE"); dpc.AllDayEventBackColor =
                    ColorTranslator.FromHtml("#2951a5"); dpc.AllDayEventFontColor = ColorTranslator.FromHtml("#ffffff");
                dpc.AllDayEventBorderColor = Color.Transparent; dpc.HourBorderColor = ColorTranslator.FromHtml("#DEDFDE"); dpc.HourHalfBorderColor = ColorTranslator.FromHtml("#EBEDEB"); dpc.HourNameBorderColor =
                        ColorTranslator.FromHtml("#DEDFDE"); dpc.CellSelectColor = ColorTranslator.FromHtml("#cccccc");
                // The handler is attached before DataBind, so every event of this calendar passes
                // through it.
                dpc.BeforeEventRender += dpc_BeforeEventRender;
                dpc.TimeFormat = TimeFormat.Clock12Hours; dpc.Days = 7;
                // Each calendar is added right after its heading, so headings and calendars
                // alternate in the panel in room order.
                content.Controls.Add(dpc);
                dpc.DataBind();
            }
        }

        protected void dpc_BeforeEventRender(object sender, BeforeEventRenderEventArgs e)
        {
            // Each event becomes a white link that opens details.aspx in a new window, with the
            // event value as id and the HTML-encoded title as the link text.
            e.InnerHTML = "<a target=_blank href=details.aspx?id=" + e.Value + " style='color:#ffffff'>" + HttpUtility.HtmlEncode(e.Text) + "</a>";
        }
    }
}
