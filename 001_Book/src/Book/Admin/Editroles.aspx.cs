namespace Book.Admin
{
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using global::Book.BLL;

    /// <summary>
    /// 用户角色管理
    /// </summary>
    public class Editroles : System.Web.UI.Page
    {
        protected GridView RoleList;
        protected Panel pnlAddRole;
        protected TextBox txtNewRole;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Button btnAdd;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                Bind();
            }
        }

        /// <summary>
        /// Bind the Roles to the Data Grid.
        /// </summary>
        public void Bind()
        {
            RoleList.DataSource = UsersHelper.GetAllRoles();
            RoleList.DataBind();
        }

        public void RoleList_EditCommand(object s, GridViewEditEventArgs e)
        {
            RoleList.EditIndex = e.NewEditIndex;
            // The add panel is hidden while a row is being edited and shown again after update,
            // delete or cancel.
            pnlAddRole.Visible = false;
            Bind();
        }
        protected void RoleList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // System roles lose the controls in cells 3 and 4, so they have no edit or delete
                // buttons.
                if (drv["issystem"].ToString() == "1")
                {
                    e.Row.Cells[2].Text = "是";
                    e.Row.Cells[3].Controls.Clear();
                    e.Row.Cells[4].Controls.Clear();
                }
                else
                {
                    e.Row.Cells[2].Text = "否";
                }
            }
        }
        protected void RoleList_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            //Get the row that's being edited.
            GridViewRow row = RoleList.Rows[e.RowIndex];

            // Get the roleid
            int roleid = int.Parse(RoleList.DataKeys[e.RowIndex].Value.ToString());

            // Get the role name from the text box control.
            string rolename = ((TextBox)row.Cells[1].Controls[0]).Text;

            // Update the roles table with the new values.
            UsersHelper.UpdateRoles(roleid, rolename);

            // Set the Edit Index back to -1 to discontinue edit mode.
            RoleList.EditIndex = -1;
            // Clears the cached role data under this key prefix so the next read sees the change.
            Helper.Refresh("users_roles_");
            //Rebind the data to the Data Grid control.
            Bind();
            pnlAddRole.Visible = true;
        }
        protected void RoleList_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Get the RoleID
            int id = int.Parse(RoleList.DataKeys[e.RowIndex].Value.ToString());

            // Delete the record from the table using the UsersHelper class.
            UsersHelper.DeleteRoles(id);
            Helper.Refresh("users_roles_");
            // Rebind the data to the DataGrid control.
            Bind();
            pnlAddRole.Visible = true;
        }
        protected void RoleList_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Set the Index back to -1 to discountinue edit mode.
            RoleList.EditIndex = -1;

            // Re-Bind the DataGrid Control.
            Bind();
            pnlAddRole.Visible = true;
        }

        protected void btnAdd_Click(object s, EventArgs e)
        {
            // Add the new role
            string role = txtNewRole.Text;
            UsersHelper.CreateRoles(role);

            // Clear the text box.
            txtNewRole.Text = "";
            Helper.Refresh("users_roles_");
            // Bind the new data to the grid.
            Bind();
        }

    }
}
