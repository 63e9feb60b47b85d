/*
 * Lets an administrator add categories and edit existing ones in three grids. Page_Load reads the
 * display labels for the room attributes from an XML config on every request. On first load it
 * also puts those labels on the add form and binds the role list. Add_Click gathers the form and
 * inserts a category, passing the equipment flags, count and the two prev flags only for the
 * "room" type. While a grid row is edited, RowDataBound fills its role list and checkboxes from
 * the data row, and RowUpdating copies them back into the data source's update parameters before
 * the update runs.
 */
namespace Book.Admin
{
    using Book;
    using global::Book.BLL;
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Editroom : Page
    {
        /// <summary>
        /// These header strings are filled by Page_Load on every request, postbacks included, so
        /// they hold values whenever the page renders.
        /// </summary>
        public string numhead = "";
        protected Button btnAdd;
        protected CheckBox cb_haspc;
        protected CheckBox cb_hasprojector;
        protected CheckBox cb_hastc;
        protected CheckBox cb_hasvtc;
        protected CheckBox cb_prev1;
        protected CheckBox cb_prev2;
        protected CheckBoxList cbl_role;
        protected DropDownList ddl_cattype;
        public string prev1 = "";
        public string prev2 = "";
        public string pchead = "";
        public string projectorhead = "";
        protected GridView GridView1;
        protected GridView GridView2;
        protected GridView GridView3;
        protected Label lbl_num;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected SqlDataSource SqlDataSource1;
        protected SqlDataSource SqlDataSource2;
        protected SqlDataSource SqlDataSource3;
        public string tchead = "";
        protected TextBox txt_catname;
        protected TextBox txt_domain;
        protected TextBox txt_num;
        protected TextBox txt_orderid;
        protected TextBox txt_passworrd;
        protected TextBox txt_url;
        protected TextBox txt_username;
        protected HtmlTableRow tr_pro;
        public string vtchead = "";

        protected void Add_Click(object sender, EventArgs e)
        {
            string catname = this.txt_catname.Text;
            string orderid = this.txt_orderid.Text;
            string cattype = this.ddl_cattype.SelectedItem.Value;
            string username = this.txt_username.Text;
            string password = this.txt_passworrd.Text;
            string domain = this.txt_domain.Text;
            string url = this.txt_url.Text;
            // A missing trailing slash is appended, so a value like abc is stored as abc/ and an
            // empty box is stored as "/".
            if (!url.EndsWith("/"))
            {
                url = url + "/";
            }
            // An empty sort order is stored as "0"; any other text, numeric or not, is passed
            // through unchanged.
            if (string.IsNullOrEmpty(orderid))
            {
                orderid = "0";
            }
            // The ticked roles are combined into one string by Helper.GetCheckBoxList, the same
            // form that RestoreCheckBoxList reads back when a grid row is edited.
            string allowroles = Helper.GetCheckBoxList(this.cbl_role);
            int num;
            // The TryParse result is ignored, so an empty or non-numeric count leaves num at 0.
            int.TryParse(this.txt_num.Text, out num);
            // Only the "room" type uses the longer overload with the equipment flags, count and
            // prev1/prev2; each checkbox is sent as "1" when checked and "0" otherwise.
            if (this.ddl_cattype.SelectedItem.Value == "room")
            {
                CategoryHelper.InsertCategory(catname, orderid, allowroles, cattype, this.cb_hasprojector.Checked ? "1" : "0", this.cb_haspc.Checked ? "1" : "0", this.cb_hastc.Checked ? "1" : "0", this.cb_hasvtc.Checked ? "1" : "0", num, this.cb_prev1.Checked ? "1" : "0", this.cb_prev2.Checked ? "1" : "0", username, password, domain, url);
            }
            else
            {
                CategoryHelper.InsertCategory(catname, orderid, allowroles, cattype, username, password, domain, url);
            }
            Helper.Result(this, "添加成功", "editroom.aspx");
        }

        /// <summary>
        /// Binds a role list from UsersHelper.GetAllRoles, using rolename as both text and value,
        /// so saved allowroles strings hold role names. When session key currentalrow is empty, the
        /// table is also stored there.
        /// </summary>
        public void BindCheckbox(CheckBoxList cbl)
        {
            DataTable dt = new DataTable();
            if (base.Session["currentalrow"] != null)
            {
                dt = UsersHelper.GetAllRoles();
            }
            else
            {
                dt = (DataTable) (base.Session["currentalrow"] = UsersHelper.GetAllRoles());
            }
            cbl.DataSource = dt;
            cbl.DataTextField = "rolename";
            cbl.DataValueField = "rolename";
            cbl.DataBind();
        }

        /// <summary>
        /// Reapplies the room-only row visibility for the newly chosen type.
        /// </summary>
        protected void ddl_cattype_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.InitProp();
        }

        /// <summary>
        /// RowState is a flag set, so an alternate row in edit mode carries both Alternate and
        /// Edit; the mask test catches both cases, where an equality test would miss alternate
        /// rows.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if ((e.Row.RowState & DataControlRowState.Edit) != 0)
            {
                CheckBoxList checkboxlists = e.Row.FindControl("checkboxlists") as CheckBoxList;
                CheckBox gv_cb_hasprojector = e.Row.FindControl("gv_cb_hasprojector") as CheckBox;
                CheckBox gv_cb_haspc = e.Row.FindControl("gv_cb_haspc") as CheckBox;
                CheckBox gv_cb_hastc = e.Row.FindControl("gv_cb_hastc") as CheckBox;
                CheckBox gv_cb_hasvtc = e.Row.FindControl("gv_cb_hasvtc") as CheckBox;
                CheckBox gv_cb_prev1 = e.Row.FindControl("gv_cb_prev1") as CheckBox;
                CheckBox gv_cb_prev2 = e.Row.FindControl("gv_cb_prev2") as CheckBox;
                DataRowView dataItem = e.Row.DataItem as DataRowView;
                // The role list is bound first, so the saved roles have items to tick.
                this.BindCheckbox(checkboxlists);
                string allowroles = dataItem["allowroles"].ToString();
                Helper.RestoreCheckBoxList(allowroles, checkboxlists);
                // Flags are stored as text; only an exact "1" checks a box, and anything else,
                // including "0" or an empty value, leaves it clear.
                gv_cb_hasprojector.Checked = (dataItem["hasprojector"].ToString() == "1") ? true : false;
                gv_cb_haspc.Checked = (dataItem["haspc"].ToString() == "1") ? true : false;
                gv_cb_hastc.Checked = (dataItem["hastc"].ToString() == "1") ? true : false;
                gv_cb_hasvtc.Checked = (dataItem["hasvtc"].ToString() == "1") ? true : false;
                gv_cb_prev1.Checked = (dataItem["prev1"].ToString() == "1") ? true : false;
                gv_cb_prev2.Checked = (dataItem["prev2"].ToString() == "1") ? true : false;
            }
        }

        /// <summary>
        /// Runs before SqlDataSource1 performs its update. It sets the defaults of the update
        /// parameters from the edited row's controls: roles as one combined string, flags as
        /// "1"/"0", and num exactly as typed.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // e.RowIndex selects the row being edited in GridView1.Rows, which still holds the
            // user's input at this point.
            GridViewRow row = this.GridView1.Rows[e.RowIndex];
            CheckBoxList checkboxlists = row.FindControl("checkboxlists") as CheckBoxList;
            CheckBox gv_cb_hasprojector = row.FindControl("gv_cb_hasprojector") as CheckBox;
            CheckBox gv_cb_haspc = row.FindControl("gv_cb_haspc") as CheckBox;
            CheckBox gv_cb_hastc = row.FindControl("gv_cb_hastc") as CheckBox;
            CheckBox gv_cb_hasvtc = row.FindControl("gv_cb_hasvtc") as CheckBox;
            TextBox gv_txt_num = row.FindControl("gv_txt_num") as TextBox;
            CheckBox gv_cb_prev1 = row.FindControl("gv_cb_prev1") as CheckBox;
            CheckBox gv_cb_prev2 = row.FindControl("gv_cb_prev2") as CheckBox;
            string allowroles = Helper.GetCheckBoxList(checkboxlists);
            this.SqlDataSource1.UpdateParameters["allowroles"].DefaultValue = allowroles;
            this.SqlDataSource1.UpdateParameters["hasprojector"].DefaultValue = gv_cb_hasprojector.Checked ? "1" : "0";
            this.SqlDataSource1.UpdateParameters["haspc"].DefaultValue = gv_cb_haspc.Checked ? "1" : "0";
            this.SqlDataSource1.UpdateParameters["hastc"].DefaultValue = gv_cb_hastc.Checked ? "1" : "0";
            this.SqlDataSource1.UpdateParameters["hasvtc"].DefaultValue = gv_cb_hasvtc.Checked ? "1" : "0";
            this.SqlDataSource1.UpdateParameters["num"].DefaultValue = gv_txt_num.Text;
            this.SqlDataSource1.UpdateParameters["prev1"].DefaultValue = gv_cb_prev1.Checked ? "1" : "0";
            this.SqlDataSource1.UpdateParameters["prev2"].DefaultValue = gv_cb_prev2.Checked ? "1" : "0";
        }

        /// <summary>
        /// GridView2 and GridView3 share RowBind and Update, which handle only the role list,
        /// because these rows carry none of the room flags.
        /// </summary>
        protected void GridView2_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            this.RowBind(this.GridView2, this.SqlDataSource2, e);
        }

        protected void GridView2_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            this.Update(this.GridView2, this.SqlDataSource2, e);
        }

        protected void GridView3_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            this.RowBind(this.GridView3, this.SqlDataSource3, e);
        }

        protected void GridView3_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            this.Update(this.GridView3, this.SqlDataSource3, e);
        }

        /// <summary>
        /// Shows tr_pro only when the selected type value is exactly "room", matching the two
        /// insert paths in Add_Click.
        /// </summary>
        public void InitProp()
        {
            if (this.ddl_cattype.SelectedItem.Value == "room")
            {
                this.tr_pro.Visible = true;
            }
            else
            {
                this.tr_pro.Visible = false;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The config is read on every request, so the header fields are also set on postbacks.
            DataTable table = Helper.ReadConfigXml("~/app_data/RoomProperty.xml");
            this.projectorhead = Helper.ReadConfigValue(table, "hasproject").ToString();
            this.pchead = Helper.ReadConfigValue(table, "haspc").ToString();
            this.tchead = Helper.ReadConfigValue(table, "hastc").ToString();
            this.vtchead = Helper.ReadConfigValue(table, "hasvtc").ToString();
            this.numhead = Helper.ReadConfigValue(table, "num").ToString();
            this.prev1 = Helper.ReadConfigValue(table, "prev1").ToString();
            this.prev2 = Helper.ReadConfigValue(table, "prev2").ToString();
            // Runs on first load only; on postbacks the checkbox texts, the label and the role
            // list keep their values through view state.
            if (!base.Page.IsPostBack)
            {
                this.BindCheckbox(this.cbl_role);
                this.cb_hasprojector.Text = this.projectorhead;
                this.cb_haspc.Text = this.pchead;
                this.cb_hastc.Text = this.tchead;
                this.cb_hasvtc.Text = this.vtchead;
                this.lbl_num.Text = this.numhead;
                this.cb_prev1.Text = this.prev1;
                this.cb_prev2.Text = this.prev2;
                this.InitProp();
            }
        }

        /// <summary>
        /// Shared edit-row setup for GridView2 and GridView3: it binds the row's role list and
        /// ticks the saved roles. The gv and sds arguments are not used.
        /// </summary>
        public void RowBind(GridView gv, SqlDataSource sds, GridViewRowEventArgs e)
        {
            if ((e.Row.RowState & DataControlRowState.Edit) != 0)
            {
                CheckBoxList checkboxlists = e.Row.FindControl("checkboxlists") as CheckBoxList;
                this.BindCheckbox(checkboxlists);
                DataRowView dataItem = e.Row.DataItem as DataRowView;
                string allowroles = dataItem["allowroles"].ToString();
                Helper.RestoreCheckBoxList(allowroles, checkboxlists);
            }
        }

        /// <summary>
        /// Reads the role list of the row at e.RowIndex in gv and sets the combined string as the
        /// default of sds's allowroles parameter.
        /// </summary>
        public void Update(GridView gv, SqlDataSource sds, GridViewUpdateEventArgs e)
        {
            string allowroles = Helper.GetCheckBoxList((CheckBoxList) gv.Rows[e.RowIndex].FindControl("checkboxlists"));
            sds.UpdateParameters["allowroles"].DefaultValue = allowroles;
        }
    }
}
