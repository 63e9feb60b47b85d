/*
 * Login page. Button1_Click passes the typed name and password to UsersHelper.Login. For a
 * positive result it redirects to FormsAuthentication.GetRedirectUrl with that id as the user
 * name; any other result shows an error message.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Book.BLL;
namespace Book
{
    public partial class Login : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected TextBox txt_username;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected TextBox txt_pwd;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            int res = UsersHelper.Login(this.txt_username.Text, this.txt_pwd.Text);
            if (res > 0)
            {
                // The default Redirect ends the request here. GetRedirectUrl only computes the
                // return URL and sets no authentication cookie itself.
                Response.Redirect(FormsAuthentication.GetRedirectUrl(res.ToString(), true));
            }
            else
            {
                Helper.Result(this, "用户名或者密码错误");
            }
        }
    }
}
