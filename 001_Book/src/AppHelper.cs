using System.Web;

public class AppHelper
{
    /// <summary>
    /// The site's virtual root, always ending with "/"; "/" outside a web request.
    /// </summary>
    public static string GetAppPath()
    {
        string path = HttpRuntime.AppDomainAppVirtualPath ?? "/";
        return path.EndsWith("/") ? path : path + "/";
    }
}
