namespace Book.Book
{

    public partial class MySchedularmonth
    {
        protected global::DayPilot.Web.Ui.DayPilotNavigator DayPilotNavigator1;
        protected global::DayPilot.Web.Ui.DayPilotMonth DayPilotMonth1;
    }
}
