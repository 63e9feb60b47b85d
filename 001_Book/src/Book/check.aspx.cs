/*
 * Self-registration form. submit_Click passes the form fields to UsersHelper.Register and treats a
 * positive result as the new user's id. On success it starts a redirect to
 * FormsAuthentication.GetRedirectUrl without ending the response, calls Helper.Refresh for
 * users_users_, and sends a result message pointing at default.aspx. Any other result is reported
 * as a taken user name.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Book
{
    public partial class Register : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected TextBox username;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected TextBox password;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected TextBox confirmpassword;
        protected RequiredFieldValidator RequiredFieldValidator4;
        protected CompareValidator cv_confirmpassword;
        protected TextBox email;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected TextBox txt_department;
        protected TextBox txt_displayname;
        protected TextBox tel;
        protected TextBox fax;
        protected TextBox office;
        protected TextBox txt_title;
        protected TextBox txt_staffcode;
        protected TextBox image_small;
        protected TextBox image_big;
        protected DropDownList ddl_sex;
        protected TextBox txt_intro;
        protected Button submit;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void submit_Click(object sender, EventArgs e)
        {
            string username = this.username.Text;
            string passwrod = this.password.Text;
            string email = this.email.Text;
            string department = this.txt_department.Text;
            string tel = this.tel.Text;
            string office = this.office.Text;
            string fax = this.fax.Text;

            // Argument order is fixed by Register: name, password, display name, office, fax, tel,
            // email, department, small image, an empty string, title, staff code, intro.
            int res = BLL. UsersHelper.Register(username, passwrod, this.txt_displayname.Text, office, fax, tel, email, department,
                   this.image_small.Text, "", this.txt_title.Text, this.txt_staffcode.Text, this.txt_intro.Text
                 );
            if (res > 0)
            {
                // endResponse false lets the following lines still run. GetRedirectUrl only
                // computes the return URL from the id used as the user name and issues no
                // authentication cookie itself.
                Response.Redirect(FormsAuthentication.GetRedirectUrl(res.ToString(), true), false);
                Helper.Refresh("users_users_");
                Helper.Result(this, "注册成功", "default.aspx");
            }
            else
            {
                // A result of 0 or less gets this message.
                Helper.Result(this, "用户名存在");
            }
        }
    }
}
