namespace Book.Book
{

    public partial class Book
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbluser;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pn3;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder cont_form;
        protected global::System.Web.UI.WebControls.Label lbl_copyright;
    }
}
