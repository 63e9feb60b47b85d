/*
 * Shows the signed-in user's bookings by passing their user id to the BookList user control on
 * every load.
 */
using System;
using Book.BLL;
using DotnetControl;
using DNHelper;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Book.UserControls;

namespace Book.Book
{
    public partial class MyBook : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            BookList1.uid = UserHelper.GetUserId;          
        }
    }
}
