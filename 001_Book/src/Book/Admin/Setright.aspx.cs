/*
 * Lets an administrator pick the roles of one user, identified by the id query value. The first
 * request lists all roles and preselects the user's current ones, and the button stores the picked
 * set through UsersHelper.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DotnetControl;
using System.Collections;
using Book.BLL;

namespace Book.Admin
{
    public class Setright : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label lbl_username;
        protected Zalvatro.Controls.ListPicker ctlRoles;
        protected Button Button1;

        private int uid = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            // uid is parsed on every request, postbacks included, because Button1_Click needs it.
            // A missing or non-numeric id throws here.
            uid = int.Parse(Request.QueryString["id"]);
            if (!Page.IsPostBack)
            {
                ctlRoles.DataSource = UsersHelper.GetAllRoles().DefaultView;
                ctlRoles.DataField = "RoleName";
                ArrayList newList = new ArrayList();
                // The user's roles come back as one string separated by ';', so "A;B" preselects A
                // and B.
                ctlRoles.SelectedItems = UsersHelper.GetUserRolesString(uid).Split(';');
                ctlRoles.DataBind();

                DataTable dt = UsersHelper.GetUserInfoById(uid);
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    lbl_username.Text = dr["displayname"].ToString();

                }
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            UsersHelper.UpdateUserRoles(uid, ctlRoles.SelectedItems);
            Helper.Result(this.Page, "操作成功");
        }
    }
}
