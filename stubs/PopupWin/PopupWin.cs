// Stand-in for the EeekSoft PopupWin control: a small fixed-position box with a title, an HTML message and a close link.
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EeekSoft.Web
{
    public class PopupWin : WebControl
    {
        public string Title { get { return (string)ViewState["t"] ?? ""; } set { ViewState["t"] = value; } }
        public string Message { get { return (string)ViewState["m"] ?? ""; } set { ViewState["m"] = value; } }

        protected override void Render(HtmlTextWriter w)
        {
            w.Write("<div id=\"" + ClientID + "\" style=\"position:fixed;right:10px;bottom:10px;width:220px;z-index:999;background:#fff;border:1px solid #369;font-size:12px\">"
                + "<div style=\"background:#369;color:#fff;padding:3px\"><a href=\"#\" style=\"float:right;color:#fff\" onclick=\"this.parentNode.parentNode.style.display='none';return false\">&times;</a>"
                + HttpUtility.HtmlEncode(Title) + "</div><div style=\"padding:6px\">" + Message + "</div></div>");
        }
    }
}
