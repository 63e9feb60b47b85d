/*
 * Lists the current user's schedule entries from 15 minutes before now to 15 minutes after, and
 * lets the user clear the ones they select. The list is bound on first load only. Button2_Click
 * gathers the ids of the checked rows and sets ispop to 0 for them in one update.
 */
namespace Book.Book
{
    using global::Book;
    using global::Book.BLL;
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Tip : Page
    {
        protected HtmlForm form1;
        protected Button Button1;
        protected GridView GridView1;

        public void Bind()
        {
            DataSet schedularData = SchedularHelper.GetSchedularData(UserHelper.GetUserId, DateTime.Now.AddMinutes(-15.0), DateTime.Now.AddMinutes(15.0));
            this.GridView1.DataSource = schedularData;
            this.GridView1.DataBind();
        }

        protected void Button2_Click(object sender, EventArgs e)
        {
            string ids = "";
            // Each checked row's id comes from its Label1 and is parsed as an int, so checking
            // rows 4 and 9 gives "4,9".
            for (int i = 0; i < this.GridView1.Rows.Count; i++)
            {
                if (((CheckBox) this.GridView1.Rows[i].FindControl("CheckBox1")).Checked)
                {
                    Label label1 = (Label) this.GridView1.Rows[i].FindControl("Label1");
                    ids = ids + int.Parse(label1.Text.Trim()) + ",";
                }
            }
            if (ids.StartsWith(","))
            {
                ids = ids.Substring(1, ids.Length - 1);
            }
            if (ids.EndsWith(","))
            {
                ids = ids.Substring(0, ids.Length - 1);
            }
            // When no row is checked, nothing is updated and no message is shown.
            if (!(ids == ""))
            {
                string commandText = " update book_schedular set ispop=0  where id in(" + ids + ")";
                DBHelper.Instance.ExeNonquery(commandText);
                Helper.Result(this, "操作成功");
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!base.Page.IsPostBack)
            {
                this.Bind();
            }
        }
    }
}
