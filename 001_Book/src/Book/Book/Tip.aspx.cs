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
            string str = "";
            for (int i = 0; i < this.GridView1.Rows.Count; i++)
            {
                if (((CheckBox) this.GridView1.Rows[i].FindControl("CheckBox1")).Checked)
                {
                    Label label1 = (Label) this.GridView1.Rows[i].FindControl("Label1");
                    str = str + int.Parse(label1.Text.Trim()) + ",";
                }
            }
            if (str.StartsWith(","))
            {
                str = str.Substring(1, str.Length - 1);
            }
            if (str.EndsWith(","))
            {
                str = str.Substring(0, str.Length - 1);
            }
            if (!(str == ""))
            {
                string commandText = " update book_schedular set ispop=0  where id in(" + str + ")";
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
