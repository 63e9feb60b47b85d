/*
 * Declares an administration page holding two user controls, PItemsControl1 and PItemsControl2.
 * Its load handler is empty, so the page adds no behaviour beyond what those controls provide.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Book.BLL;
using System.Data.SqlClient;
using DotLite.Common;
using DotLite.Model;
using Lib.Security;

namespace Book.Admin
{
    public class Otherconfig : System.Web.UI.Page
    {
        protected System.Web.UI.UserControl PItemsControl1;
        protected System.Web.UI.UserControl PItemsControl2;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
