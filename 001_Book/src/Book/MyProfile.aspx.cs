/*
 * Lets a signed-in user view and edit their own profile. Anonymous visitors are sent to the login
 * page. On the first load the user's row fills the form. Saving passes every field to
 * UsersHelper.UpdateUser, except in AD mode, where only a message is shown.
 */
using System;
using System.Data;
using Book.BLL;
using DotnetControl;
using DNHelper;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace Book
{
    public partial class MyProfile : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (UserHelper.GetUserId <= 0)
            {
                // Redirect with only a URL ends the response, so the code below does not run for
                // anonymous users.
                Response.Redirect("login.aspx");
            }

            // The form is filled only on the first load, so postback edits are not overwritten
            // before submit_Click reads them.
            if (!this.Page.IsPostBack)
            {
                DataTable dt = UsersHelper.GetUserInfoById(UserHelper.GetUserId);

                if (dt.Rows.Count > 0)
                {

                    DataRow dr = dt.Rows[0];
                    username.Text = dr["username"].ToString();
                    email.Text = dr["email"].ToString();
                    txt_department.Text = dr["department"].ToString();
                    txt_displayname.Text = dr["displayname"].ToString();
                    tel.Text = dr["tel"].ToString();
                    fax.Text = dr["fax"].ToString();
                    office.Text = dr["office"].ToString();
                    txt_title.Text = dr["title"].ToString();
                    txt_staffcode.Text = dr["staffcode"].ToString();
                    image_small.Text = dr["avtor"].ToString();
                    txt_intro.Text = dr["intro"].ToString();
                    // Flags are stored as "1" or "0" strings; anything other than "1" leaves the
                    // box unchecked.
                    cb_issec.Checked = dr["issec"].ToString() == "1" ? true : false;
                    cb_ismgr.Checked = dr["ismgr"].ToString() == "1" ? true : false;
                    cb_isstaff.Checked = dr["isstaff"].ToString() == "1" ? true : false;
                    try
                    {
                        // FindByValue returns null when no item matches the stored value; the
                        // catch below absorbs the resulting exception and leaves the list's
                        // default selection.
                        ddl_sex.Items.FindByValue(dr["sex"].ToString()).Selected = true;
                    }
                    catch
                    {

                    }

                }

            }
        }
        //save
        protected void submit_Click(object sender, EventArgs e)
        {
            string isstaff = "1";
            string ismgr = "0";
            string issec = "0";
            // Each checkbox is written back as "1" or "0", the same encoding the load step reads.
            isstaff = cb_isstaff.Checked ? "1" : "0";
            ismgr = cb_ismgr.Checked ? "1" : "0";
            issec = cb_issec.Checked ? "1" : "0";
            // In AD mode nothing is written, and the user is told to ask an administrator.
            if (Helper.IsUseAd)
            {
                Helper.Result(this, "AD模式下，请联系管理员到Windows Server上修改");
            }
            else
            {
                // The avatar is saved from image_small, which the load step filled from the avtor
                // column.
                UsersHelper.UpdateUser(UserHelper.GetUserId, username.Text, password.Text, email.Text, txt_department.Text, txt_displayname.Text, tel.Text, fax.Text, office.Text, txt_title.Text, txt_staffcode.Text, image_small.Text, ddl_sex.SelectedItem.Value, txt_intro.Text, ismgr, issec, isstaff);
                Helper.Result(this, "更新成功");
            }

        }


    }

}
