/*
 * Limits every page that uses this master page to administrators. On each load it asks UserHelper
 * whether the current user holds the BookConst.Admin role, and if not it redirects to deny.aspx,
 * which ends the response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Book.BLL;
using DotLite.Common;
using EeekSoft.Web;
using Lib.Security;
using System.Data.SqlClient;
namespace Book.Admin
{
    public class Admin : System.Web.UI.MasterPage
    {
        protected System.Web.UI.WebControls.ContentPlaceHolder head;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!UserHelper.IsInRole(BookConst.Admin))
            {
                this.Response.Redirect("deny.aspx");
            }
        }
    }
}
