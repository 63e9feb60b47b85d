/*
 * Edits name/value pairs stored in an XML file through a grid. Page_Load maps XmlPath to a
 * physical path on each request and binds the grid on first load. Each edit, delete or add reads
 * the file again, changes the in-memory copy, writes the whole file back and rebinds, so the grid
 * shows what was saved. Adding goes through the typed PItems set.
 */
namespace Zalvatro.Web.UserControls
{
    using System;
    using System.Data;
    using System.Data.Sql;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class PItemsControl : UserControl
    {
        public string ConfigName = "配置";
        protected Button btn_add;
        protected GridView gv;
        protected Label lblname;
        protected TextBox name;
        public string XmlPath = "~/app_data/pitems.xml";
        protected TextBox value;

        /// <summary>
        /// Reads the file again on each call; when the file yields no tables, the grid is bound to
        /// null and shows no rows.
        /// </summary>
        public void BindGrid()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(this.XmlPath);
            if (ds.Tables.Count > 0)
            {
                this.gv.DataSource = ds;
                this.gv.DataBind();
            }
            else
            {
                this.gv.DataSource = null;
                this.gv.DataBind();
            }
        }

        protected void gv_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            this.gv.EditIndex = -1;
            this.BindGrid();
        }

        protected void gv_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The grid is rebound first so DataSource holds a freshly read data set; e.RowIndex is
            // then used as the table row to delete.
            this.BindGrid();
            DataSet ds = (DataSet) this.gv.DataSource;
            ds.Tables[0].Rows[e.RowIndex].Delete();
            ds.WriteXml(this.XmlPath);
            this.BindGrid();
        }

        protected void gv_RowEditing(object sender, GridViewEditEventArgs e)
        {
            this.gv.EditIndex = e.NewEditIndex;
            this.BindGrid();
        }

        protected void gv_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // DataItemIndex is read before rebinding and used as the table row to change.
            int dataItemIndex = this.gv.Rows[e.RowIndex].DataItemIndex;
            // In edit mode, cells 2 and 3 hold the name and value text boxes; they are read before
            // BindGrid rebuilds the rows and drops the typed text.
            string newname = ((TextBox) this.gv.Rows[e.RowIndex].Cells[2].Controls[0]).Text;
            string newvalue = ((TextBox) this.gv.Rows[e.RowIndex].Cells[3].Controls[0]).Text;
            this.gv.EditIndex = -1;
            this.BindGrid();
            DataSet ds = (DataSet) this.gv.DataSource;
            // Columns 0 and 1 of the table receive the new name and value.
            ds.Tables[0].Rows[dataItemIndex][0] = newname;
            ds.Tables[0].Rows[dataItemIndex][1] = newvalue;
            ds.WriteXml(this.XmlPath);
            this.BindGrid();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The field starts as the app-relative path each time the control is created, so it is
            // mapped again on every request.
            this.XmlPath = HttpContext.Current.Server.MapPath(this.XmlPath);
            this.lblname.Text = this.ConfigName;
            if (!base.Page.IsPostBack)
            {
                this.BindGrid();
            }
        }

        /// <summary>
        /// Loads the file into the typed PItems set, appends a row from the two text boxes and
        /// writes the whole file back.
        /// </summary>
        protected void AddRow(object sender, EventArgs e)
        {
            PItems items = new PItems();
            items.ReadXml(this.XmlPath);
            items.PItem.AddPItemRow(this.name.Text, this.value.Text);
            items.WriteXml(this.XmlPath);
            this.BindGrid();
        }
    }
}
