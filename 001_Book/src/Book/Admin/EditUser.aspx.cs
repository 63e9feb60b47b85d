/*
 * Lets an administrator create, edit or delete one user account. The id query value picks the
 * mode. If it is absent or not above zero, only Add shows and the user name is editable; a
 * positive id loads that user's row from UsersHelper into the form and shows Update and Delete
 * instead. The id is read on every request, postbacks included, because each button handler relies
 * on the uid field. Role flags move as the strings "1" and "0" both ways, and the handlers pass
 * form values to UsersHelper and report through Helper.Result.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Book.BLL;
using DotLite.Common;
using DotLite.Model;
using System.Data;
using Lib.Security;

namespace Book.Admin
{
    public class EditUser : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TextBox username;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected System.Web.UI.WebControls.TextBox password;
        protected System.Web.UI.WebControls.TextBox confirmpassword;
        protected System.Web.UI.WebControls.TextBox email;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected System.Web.UI.WebControls.TextBox txt_department;
        protected System.Web.UI.WebControls.TextBox txt_displayname;
        protected System.Web.UI.WebControls.TextBox tel;
        protected System.Web.UI.WebControls.TextBox fax;
        protected System.Web.UI.WebControls.TextBox office;
        protected System.Web.UI.WebControls.TextBox txt_title;
        protected System.Web.UI.WebControls.TextBox txt_staffcode;
        protected System.Web.UI.WebControls.TextBox image_small;
        protected System.Web.UI.WebControls.TextBox image_big;
        protected System.Web.UI.WebControls.DropDownList ddl_sex;
        protected System.Web.UI.WebControls.CheckBox cb_ismgr;
        protected System.Web.UI.WebControls.CheckBox cb_issec;
        protected System.Web.UI.WebControls.CheckBox cb_isstaff;
        protected System.Web.UI.WebControls.TextBox txt_intro;
        protected System.Web.UI.WebControls.Button update;
        protected System.Web.UI.WebControls.Button add;
        protected System.Web.UI.WebControls.Button del;

         /// <summary>
         /// Zero means add mode. A new page instance is built for each request, so Page_Load must
         /// set this before any click handler reads it.
         /// </summary>
         int uid = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["id"] != null)
            {
                // int.Parse throws on a non-numeric id, so a malformed query string fails the
                // request instead of falling back to add mode.
                uid = int.Parse(Request.QueryString["id"]);
            }
            // The form is filled only on the first request. On a postback, Page_Load runs before
            // the click handler, so reloading here would overwrite the administrator's edits with
            // stored values.
            if (!this.Page.IsPostBack)
            {
                if (uid <= 0)
                {
                    this.update.Visible = false;
                    this.del.Visible = false;
                    this.add.Visible = true;
                    this.username.ReadOnly = false;
                }
                else
                {
                    // Edit mode locks the user name, so update_Click sends back the name that was
                    // loaded.
                    this.username.ReadOnly = true;
                    this.update.Visible = true;
                    this.del.Visible = true;
                    this.add.Visible = false;

                    DataTable dt = UsersHelper.GetUserInfoById(uid);
                    // If no row matches, the fields stay empty but Update and Delete remain
                    // visible.
                    if (dt.Rows.Count > 0)
                    {
                        var dataRow = dt.Rows[0];
                        this.username.Text =  dataRow["username"].ToString();
                        this.email.Text =dataRow["email"].ToString();
                        this.txt_department.Text = dataRow["department"].ToString();
                        this.txt_displayname.Text =dataRow["displayname"].ToString();
                        this.tel.Text = dataRow["tel"].ToString();
                        this.fax.Text =dataRow["fax"].ToString();
                        this.office.Text =dataRow["office"].ToString();
                        this.txt_title.Text = dataRow["title"].ToString();
                        this.txt_staffcode.Text = dataRow["staffcode"].ToString();
                        this.image_small.Text = dataRow["avtor"].ToString();
                        this.txt_intro.Text =dataRow["intro"].ToString();

                        // A flag counts as set only when its stored text is exactly "1". Any other
                        // value, including an empty column, leaves the box unchecked.
                        this.cb_issec.Checked =(dataRow["issec"].ToString() == "1");
                        this.cb_ismgr.Checked = (dataRow["ismgr"].ToString() == "1");
                        this.cb_isstaff.Checked = (dataRow["isstaff"].ToString() == "1");

                        try
                        {
                            // FindByValue returns null when no item has this value. The resulting
                            // exception is swallowed, so an unmatched stored value leaves the
                            // list's default selection.
                            ddl_sex.Items.FindByValue(dataRow["sex"].ToString()).Selected = true;
                        }
                        catch
                        {
                        }

                       
                    }
                }
            }
        }

        /// <summary>
        /// Collects the three flags as "1"/"0" strings, then refuses the change in AD mode before
        /// writing anything. UpdateUser takes its fields in a different order than AddUser, so each
        /// position must stay aligned with that helper's parameters.
        /// </summary>
        protected void update_Click(object sender, EventArgs e)
        {
            string ismgr = "0";
            string issec = "0";
            string isstaff = "0";
            isstaff = cb_isstaff.Checked ? "1" : "0";
            ismgr = cb_ismgr.Checked ? "1" : "0";
            issec = cb_issec.Checked ? "1" : "0";

            if (Helper.IsUseAd)
            {
                Helper.Result(this, "AD模式下，请联系管理员到Windows Server上修改");
                return;
            }
            // The password box is never filled on load, so this passes whatever the administrator
            // typed, possibly an empty string.
            UsersHelper.UpdateUser(uid, username.Text, password.Text, email.Text,txt_department.Text , txt_displayname.Text , tel.Text, fax.Text, office.Text, txt_title.Text, txt_staffcode.Text, image_small.Text, ddl_sex.SelectedItem.Value, txt_intro.Text, ismgr, issec, isstaff);
            Helper.Result(this, "更新成功");
           
        }

        /// <summary>
        /// Creates a user from the form. The three role check boxes and the sex list are not
        /// passed. AddUser signals success with a value above zero; any other result is reported as
        /// a user name that already exists.
        /// </summary>
        protected void add_Click(object sender, EventArgs e)
        {
            string userName = this.username.Text;

            string password = this.password.Text;

            string email = this.email.Text;

            string depart= this.txt_department.Text ;

            string tel = this.tel.Text;

            string office = this.office.Text;

            string fax = this.fax.Text;

            int tt= UsersHelper.AddUser(userName, password, txt_displayname.Text, office,
         fax, tel, email, depart, image_small.Text,"", txt_title.Text, txt_staffcode.Text, txt_intro.Text);
            if (tt > 0)
            {
                // Helper.Refresh is called with the key "users_users_" only after a successful
                // insert.
                Helper.Refresh("users_users_");
                Helper.Result(this, "添加成功");
            }
            else
            {
                Helper.Result(this, "用户名存在");
           }

        }

        protected void del_Click(object sender, EventArgs e)
        {
            // Deletes the user whose id came from the query string. The message that follows is
            // shown after the call returns, without looking at any result.
            UsersHelper.DeleteUser(uid);

            Helper.Result(this, "更新成功");

        }
    }
}
