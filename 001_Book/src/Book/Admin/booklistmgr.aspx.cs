/*
 * Declares an administration page with a GridView and a SqlDataSource. The load handler is empty,
 * so any data shown or changed goes through those controls rather than through code here.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotLite.Common;
using System.Data.SqlClient;
using Book.BLL;

namespace Book.Admin
{
    public class booklistmgr : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;

        protected void Page_Load(object sender, EventArgs e)
        {
           

        }
    }
}
