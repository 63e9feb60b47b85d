/*
 * Pop-up user picker. A bhMover lists candidate users on the left; the user moves some to the
 * right, and the confirm handler appends their values to an input in the opener window. Candidates
 * come from ADHelper.SearchAdUsers when Helper.IsUseAd is set, otherwise from
 * UsersHelper.GetAllUsers, and both bind email as the item value. The first load and Search_Click
 * each clear the left list before rebinding, the first load with an empty filter.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using MoverControl;

namespace Book.Book
{
    public partial class Popup : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected TextBox txtAD;
        protected Button Search;
        protected bhMover BhMover1;
        protected Button Close;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                BhMover1.LeftItems.Clear();
                SearchAD(string.Empty);
            }
        }
        /// <summary>
        /// Builds a comma-terminated list of the right-hand values, e.g. v1 and v2 give "v1,v2,".
        /// The script then appends "," plus that list to the opener element named by the docid
        /// query value, so an existing "x" becomes "x,v1,v2,", and closes the pop-up.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            this.BhMover1.LeftItems.Clear();
            string strMemberId = "";
            foreach (ListItem member in BhMover1.RightItems)
            {
                strMemberId += member.Value + ",";
            }
            // JavaScriptStringEncode escapes the docid so it stays inside the single-quoted
            // getElementById argument.
            string docid = "getElementById('" + HttpUtility.JavaScriptStringEncode(Request.QueryString["docid"]) + "')";
            string _js = "<script language=javascript>window.opener.document." + docid + ".value=window.opener.document." +
           docid + ".value+'," + HttpUtility.JavaScriptStringEncode(strMemberId) + "';window.close();</script>";
            // A script registered under the same key earlier in this request is not added again.
            this.Page.RegisterStartupScript("returnvalue", _js);
        }

        protected void Search_Click(object sender, EventArgs e)
        {
            this.BhMover1.LeftItems.Clear();
            SearchAD(txtAD.Text);
        }

        private void SearchAD(string search)
        {
            if (Helper.IsUseAd)
            {
                List<ADUserInfo> userInfos = ADHelper.SearchAdUsers(search);
                // On a null result the message is shown and the list stays empty, because every
                // caller clears it first.
                if (userInfos == null)
                {
                    Helper.Result(this, "找不到相关信息");
                    return;
                }
                BhMover1.LeftListDataSource = userInfos;
                BhMover1.LeftListDataValueField = "email";
                BhMover1.LeftListDataTextField = "DisplayName";
                BhMover1.DataBind();
            }
            else
            {
                DataSet dt = BLL.UsersHelper.GetAllUsers(search);
                BhMover1.LeftListDataSource = dt;
                BhMover1.LeftListDataValueField = "email";
                BhMover1.LeftListDataTextField = "username";
                BhMover1.DataBind();
            }
        }}
}
