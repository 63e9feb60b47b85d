/*
 * Master page for the booking pages. On each load it first checks the current time against a
 * hard-coded cutoff. It then shows either a greeting with profile and logout links or a login
 * link, shows pn3 only to members of the admin roles, and sets the footer text.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Book.BLL;
using DotnetControl;
using DNHelper;
namespace Book.Book
{
    public partial class Book : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // After the fixed cutoff, every page that uses this master reports an expiry message
            // through Helper.Result.
            if (DateTime.Now > DateTime.Parse("2012-3-1"))
            {
                Helper.Result(this.Page, "产品已经到期", "http://www.vendor.example");
            }

            // A user id above zero means the visitor is signed in; the links are relative to the
            // parent folder.
            if (UserHelper.GetUserId > 0)
            {
                lbluser.Text = "<span>您好,<a href='../MyProfile.aspx' class='u'>" + UserHelper.GetUserName + "</a> <a  class='u' href='../logout.aspx'>退出</a> </span> ";
            }
            else
            {
                lbluser.Text = "<span><a href='../login.aspx'  class='u'>登陆</a></span> ";
            }

            if (UserHelper.IsInAnyRoles(BookConst.Admin))
            {
                // The role check runs on every load, so pn3 visibility follows the current user's
                // roles and is not carried over from view state.
                pn3.Visible = true;
            }
            else
            {
                pn3.Visible = false;
            }

            lbl_copyright.Visible = true;
            lbl_copyright.Text = "示例会议室预定系统 企业版（集成Outlook2003预定）";
        }
    }
}
