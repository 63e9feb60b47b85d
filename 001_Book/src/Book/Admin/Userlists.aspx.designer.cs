namespace Book.Admin
{

    public partial class Userlists
    {
        protected global::System.Web.UI.WebControls.TextBox txtsearchname;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.ListView lv_lists;
        protected global::System.Web.UI.WebControls.DataPager DataPager1;
    }
}
