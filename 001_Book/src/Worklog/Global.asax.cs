/*
 * Handles application and session events for the site; only Session_Start does any work. On a new
 * session it sets an islogin entry. When AD sign-in is enabled, it also signs the user in using
 * the identity name from the current request. The other handlers are empty.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Book.BLL;
using DNHelper;
namespace Worklog
{
    public class Global : System.Web.HttpApplication
    {
        //初始化
        protected void Application_Start(object sender, EventArgs e)
        {
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            // The entry is set before the AD call, so the null check does not pass again later in
            // the same session.
            if (Session["islogin"] == null)
            {
                Session["islogin"] = 1;
                //ad
                if (Helper.IsUseAd)
                {
                    // This relies on the request's user identity already being set when the
                    // session starts.
                    UsersHelper.LoginAd(HttpContext.Current.User.Identity.Name);
                }

            }
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
           
        }

        protected void Application_Error(object sender, EventArgs e)
        {

        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {

        }
    }
}
