/*
 * Searches users by the text in txt_search and shows them in one of two repeaters: rpt_ad in
 * pnl_ad when Helper.IsUseAd is set, otherwise rpt_notad in pnl_notad. Bind runs on the first load
 * and again on every search click, each time with the box's current text.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
namespace Book.Book
{
    public partial class Searchusers : System.Web.UI.Page
    {
        protected HtmlForm Form1;
        protected TextBox txt_search;
        protected Button btn_search;
        protected Panel pnl_notad;
        protected Repeater rpt_notad;
        protected Panel pnl_ad;
        protected Repeater rpt_ad;
        protected TextBox txt_emails;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                Bind();
            }
        }
       
        public void Bind()
        {
            if (Helper.IsUseAd)
            {
                // The panels are switched before the search, so a null AD result still shows the
                // AD panel while its repeater is not rebound.
                pnl_ad.Visible = true;
                pnl_notad.Visible = false;

                List<ADUserInfo> userInfos = ADHelper.SearchAdUsers(txt_search.Text);
                if (userInfos == null)
                {
                    Helper.Result(this, "找不到相关信息");
                    return;
                }
                this.rpt_ad.DataSource = userInfos;
                rpt_ad.DataBind();
                pnl_ad.Visible = true;
                pnl_notad.Visible = false;
            }
            else
            {
                pnl_ad.Visible = false;
                pnl_notad.Visible = true;
                // The plain user list is filtered by the same search text as the AD branch.
                DataSet dt = BLL.UsersHelper.GetAllUsers(txt_search.Text);
                rpt_notad.DataSource = dt;
                rpt_notad.DataBind();
            }
        }
        protected void btn_search_Click(object sender, EventArgs e)
        {
            Bind();
        }
}
}
