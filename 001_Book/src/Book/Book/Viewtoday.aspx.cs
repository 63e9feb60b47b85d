/*
 * Page showing every room as a row of a DayPilot scheduler with a navigator, filled with each
 * room's calendar items from MOService. Page_Load registers the rooms as resources, loads data for
 * the scheduler's StartDate and Days into Session["Day"], and binds both controls to it. A change
 * of the navigator's range rebinds that session data, and the scheduler's navigate command reloads
 * data for the new start date.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Book.BLL;

namespace Book.Book
{
    public partial class Viewtoday : System.Web.UI.Page
    {
        /// <summary>
        /// Refers to the same DataTable stored in Session["Day"] for this request.
        /// </summary>
        DataTable table;
        protected void Page_Load(object sender, EventArgs e)
        {
          
            loadResources();
            // Data is reloaded and stored in Session on every request, postbacks included.
            Session["Day"] = GetData(DayPilotScheduler1.StartDate, DayPilotScheduler1.Days);

            table = (DataTable)Session["Day"];
            DayPilotNavigator1.DataSource = Session["Day"];
            DayPilotScheduler1.DataSource = Session["Day"];
            // On the first request the start date is set to today and the whole page is bound;
            // postbacks skip this step.
            if (!IsPostBack)
            {
                DayPilotScheduler1.StartDate = DateTime.Today;

                this.DataBind();
            }
        }

        private DataTable GetData(DateTime start, int days)
        {
            string sday = start.ToString("yyyy-MM-dd HH:mm:ss");
            string eday = start.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss");

            DataTable table = new DataTable();
            // Room ids come from the category table and must parse as integers, or int.Parse
            // throws.
            DataTable dt = CategoryHelper.GetCategoryBycattype("room").Tables[0];

            DataView dv = dt.DefaultView;
            foreach (DataRow dr in dt.Rows)
            {
                // Every room is read from the start date on. Merge appends all rooms into one table.
                DataTable dttmp = MOService.GetOutlookCalendar(int.Parse(dr["id"].ToString()), start, "room");
                dttmp.PrimaryKey = null; // every room numbers its rows from 1: append instead of merging on id
                table.Merge(dttmp);
            }

            return table;
        }

        private void loadResources()
        {
            // Each room category becomes a scheduler resource, with catname as the label and the
            // id as the value.
            DataTable dt = CategoryHelper.GetCategoryBycattype("room").Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                string name = (string)dr["catname"];
                string value = dr["id"].ToString();
                DayPilotScheduler1.Resources.Add(name, value);
            }
        }

        protected void DayPilotNavigator1_VisibleRangeChanged(object sender, DayPilot.Web.Ui.Events.Navigator.VisibleRangeChangedEventArgs e)
        {
            // Rebinds the navigator to the Session["Day"] data set during Page_Load.
            DayPilotNavigator1.DataBind();
        }

        protected void DayPilotScheduler1_Command(object sender, DayPilot.Web.Ui.Events.CommandEventArgs e)
        {
            switch (e.Command)
            {
                case "navigate":
                    // Takes the new start from the callback data, reloads all rooms for it and
                    // sends a full refresh. This path binds the scheduler directly and leaves
                    // Session["Day"] as Page_Load stored it, and any other command is ignored.
                    DayPilotScheduler1.StartDate = (DateTime)e.Data["start"];
                    DayPilotScheduler1.DataSource = GetData(DayPilotScheduler1.StartDate, DayPilotScheduler1.Days);
                    DayPilotScheduler1.DataBind();
                    DayPilotScheduler1.Update(DayPilot.Web.Ui.Enums.CallBackUpdateType.Full);
                    break;
            }
        }
    }


}
