/*
 * Shows a popup reminder on first load when the user id is positive and that user's calendar has
 * events near the current time. The popup text reports the count and links to Tip.aspx.
 */
namespace Book.Book
{
    using EeekSoft.Web;
    using global::Book.BLL;
    using System;


    public class Default : System.Web.UI.Page
    {
        protected PopupWin popupWin;

        protected void Page_Load(object sender, EventArgs e)
        {
            // 在此处放置用户代码以初始化页面
            if (UserHelper.GetUserId > 0 && !this.Page.IsPostBack)
            {
                int cc = 0;
                // The window spans 15 minutes either side of now, so at 10:00 it counts events
                // between 9:45 and 10:15.
                cc = SchedularHelper.GetSchedularCount(UserHelper.GetUserId, System.DateTime.Now.AddMinutes(-15), System.DateTime.Now.AddMinutes(15));
                if (cc > 0)
                {
                    popupWin.Title = "事件提醒";
                    popupWin.Visible = true;
                    popupWin.Message = "<a href=Tip.aspx style='color:#336699' target=_blank>提醒：你的日历当前有 <b>" + cc + "</b> 个事件</a>";
                }
                else
                {
                    popupWin.Visible = false;
                }
            }
        }
    }
}
