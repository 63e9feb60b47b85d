/*
 * Shows one resource's bookings in a DayPilot calendar, with the roomid query value picking which
 * calendar. Bind gets a DataTable from MOService.GetOutlookCalendar, starting one day before the
 * current time, and binds it to dpl_day. The two change handlers adjust the control's day count or
 * start date and then call Bind again. Editbook links here with a roomid for each room.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.DataVisualization.Charting;
using DayPilot.Web.Ui.Events;
using Book.BLL;
namespace Book.Book
{
    public class Cld : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Panel pnl;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.DropDownList ddl_selectdays;
        protected System.Web.UI.HtmlControls.HtmlInputText TextBox1;
        protected System.Web.UI.WebControls.Button btn_pre;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.WebControls.Button btn_next;
        protected DayPilot.Web.Ui.DayPilotCalendar dpl_day;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Without roomid the first load binds nothing and leaves the date box empty.
            if (Request.QueryString["roomid"] == null)
            {
                return;

            }
            if (!Page.IsPostBack)
            {

                // The date box starts at today in yyyy-MM-dd form, which the second handler later
                // parses back.
                TextBox1.Value = DateTime.Now.ToString("yyyy-MM-dd");

                Bind();
            }

        }

        public void Bind()
        {
            DataTable dt = new DataTable();


                // The fetch starts from now minus one day, whatever StartDate holds. int.Parse
                // throws if roomid is absent or not numeric.
                dt = MOService.GetOutlookCalendar(int.Parse(Request.QueryString["roomid"]), DateTime.Now.AddDays(-1));
        

            dpl_day.DataSource = dt;
            dpl_day.DataBind();


        }

        protected void ddl_selectdays_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected value is the number of days the calendar shows; for example, 7 makes
            // dpl_day span seven days.
            int days = Convert.ToInt32(ddl_selectdays.SelectedValue);
            dpl_day.Days = days;
            Bind();
        }

        protected void ddl_selectdays_SelectedIndexChanged2(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(TextBox1.Value ))
                dpl_day.StartDate = DateTime.Now;
            else
            {
                DateTime start;
                // An empty or unparsable date falls back to the current time instead of throwing.
                dpl_day.StartDate = DateTime.TryParse(this.TextBox1.Value, out start) ? start : DateTime.Now;
            }
            Bind();
        }
       
    }
}
