/*
 * Shows one booking, chosen by the id query value, in a FormView. After binding, the two
 * extra-option panels inside the template are shown only when their XML option lists can be read,
 * just as AddBook hides the same groups.
 */
using System;
using System.Data;
using DotnetControl;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Book.BLL;

namespace Book.Book
{
    public class Details : System.Web.UI.Page
    {
        protected FormView FormView1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["id"] != null)
            {
                // A non-numeric id makes int.Parse throw. The FindControl calls below rely on this
                // bind having created the template's panels.
                FormView1.DataSource = Booklisthelper.GetBooklistById(int.Parse(Request.QueryString["id"]));
                FormView1.DataBind();

                Panel pnl_other1 = FormView1.FindControl("pnl_other1") as Panel;
                Panel pnl_other2 = FormView1.FindControl("pnl_other2") as Panel;

                DataSet ds_other1 = Helper.Readxml(BookConst.Other1Xmlpath);
                if (ds_other1 == null)
                {
                    pnl_other1.Visible = false;
                }
                else
                {
                    pnl_other1.Visible = true;
                }

                DataSet ds_other2 = Helper.Readxml(BookConst.Other2Xmlpath);
                if (ds_other2 == null)
                {
                    pnl_other2.Visible = false;
                }
                else
                {
                    pnl_other2.Visible = true;
                }
            }
        }
    }
}
