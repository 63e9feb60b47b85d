/*
 * Cancels one booking, identified by the id query value. On the first request, Page_Load loads the
 * booking, keeps its owner id, owner name and cc list in ViewState, and sends anyone who is
 * neither the owner nor in an audit role to deny.aspx. On a postback, VerifyBooking repeats that
 * check and refreshes ViewState before the button handler runs. Button1_Click then removes the
 * booking and its calendar entry, optionally mails the cc list, clears Session["Day"] and sends
 * the browser to mybook.aspx.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotLite.Common;
using EeekSoft.Web;
using Book.BLL;

using Lib.Security;

namespace Book.Book
{
    public class Delete : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Button Button1;

        /// <summary>
        /// Parsed from the query string on each request. int.Parse throws if id is missing or not
        /// numeric.
        /// </summary>
        int id = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            id = int.Parse(Request.QueryString["id"]);

            if (Page.IsPostBack)
            {
                // The check runs again on each postback, so a posted cancel still needs ownership
                // or an audit role at the moment it is submitted.
                VerifyBooking();
            }

            if (!Page.IsPostBack)
            {
                DataSet ds = global::Book.BLL.Booklisthelper.GetBooklistById(id);
                if (ds.Tables[0].Rows.Count <= 0)
                {
                    return;
                }
                DataRow dataRow = ds.Tables[0].Rows[0];
                ViewState["userid"] = dataRow["userid"].ToString();
                ViewState["username"] = dataRow["username"].ToString();
                ViewState["cc"] = dataRow["cc"].ToString();
                if (int.Parse(dataRow["userid"].ToString()) != UserHelper.GetUserId)
                {
                    // Users in any BookConst.AutidRole role may act on other people's bookings;
                    // the empty branch lets them through.
                    if (UserHelper.IsInAnyRoles(BookConst.AutidRole))
                    {

                    }
                    else
                    {
                        this.Response.Redirect("deny.aspx", true);
                    }
                }
            }
        }

        private void VerifyBooking()
        {
            DataSet ds = global::Book.BLL.Booklisthelper.GetBooklistById(id);
            if (ds.Tables[0].Rows.Count <= 0)
            {
                // Because this runs in Page_Load before the click event, Button1_Click never runs
                // for a booking whose row is gone.
                this.Response.Redirect("deny.aspx", true);
                return;
            }
            DataRow dataRow = ds.Tables[0].Rows[0];
            ViewState["userid"] = dataRow["userid"].ToString();
            ViewState["username"] = dataRow["username"].ToString();
            ViewState["cc"] = dataRow["cc"].ToString();
            if (int.Parse(dataRow["userid"].ToString()) != UserHelper.GetUserId && !UserHelper.IsInAnyRoles(BookConst.AutidRole))
            {
                this.Response.Redirect("deny.aspx", true);
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string sendto = "";
            if (!(this.ViewState["cc"] == null))
            {
                sendto = this.ViewState["cc"].ToString();
            }
            string name = "";
            string needaudit = "2";
            string bookid = Request.QueryString["id"];

            BookProcess enProcessType;
            // Comparing the current user with the stored owner decides whether the cancel is
            // recorded as a user or an administrator action. The same choice sets the prefix of
            // the mail subject.
            if (UserHelper.GetUserId == int.Parse(this.ViewState["userid"].ToString()))
            {
                enProcessType = BookProcess.UserCancel;
                name = "用户" + UserHelper.GetUserName;
            }
            else
            {
                enProcessType = BookProcess.AdminCancel;
                name = "管理员" + UserHelper.GetUserName;
            }
            try
            {
                // The booking is deleted before its calendar entry. If DeleteCalendar throws, the
                // row is already gone while the failure message is shown.
                BLL.Booklisthelper.DeleteBooklist(id, enProcessType);
                MOService.DeleteCalendar(int.Parse(bookid));

            }
            catch
            {
                Helper.Result(this, "操作失败");
                return;
            }

            // Mail is sent only when the issendmail setting is exactly "1". Send errors are
            // ignored, so a mail failure does not undo the cancel.
            if (Helper.GetWebconfig("issendmail") == "1")
            {
                try
                {
                    Helper.Sendmail(sendto, name + "取消了ID为" + Request.QueryString["id"] + "会议室", "会议室已经取消");
                }
                catch
                {

                }
            }

            Session["Day"] = null;


            // The script shows an alert and then navigates to mybook.aspx, so the user leaves this
            // page after the cancel.
            this.Page.RegisterClientScriptBlock("news", "<script>alert('操作成功');window.location='mybook.aspx';</script>");

        }
    }
}
