/*
 * Master page for the wap pages: it declares the form and the two content placeholders, and its
 * load handler does nothing.
 */
namespace Book.Wap
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class Wap : MasterPage
    {
        protected ContentPlaceHolder ContentPlaceHolder1;
        protected HtmlForm fm;
        protected ContentPlaceHolder head;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
