/*
 * Signs the user out through UsersHelper.Logout, swallowing any exception it throws, and then
 * redirects to default.aspx.
 */
namespace Book
{
    using System;
    using System.Web.UI;
    using global::Book.BLL;
    using System.Web.UI.HtmlControls;

    public class Logout : Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                UsersHelper.Logout();
            }
            catch
            {
            }
            base.Response.Redirect("default.aspx");
        }
    }
}
