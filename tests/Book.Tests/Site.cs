using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;

/// <summary>
/// All test classes run in this one collection, whose fixture reads the connection string before any
/// test touches System.Web: after that, Mono's configuration no longer sees the test's App.config.
/// </summary>
[Xunit.CollectionDefinition("site")]
public class SiteCollection : Xunit.ICollectionFixture<SiteCollection.Config>
{
    public class Config
    {
        public Config()
        {
            Xunit.Assert.NotNull(DBHelper.ConnectionString);
        }
    }
}

/// <summary>
/// A browser-like client of the started site (scripts/site.sh): keeps cookies, follows redirects,
/// and posts the last page's form back with its current values, as a browser submits it.
/// Fields are given as "name=value"; a name matches the full field name or its last "$" part;
/// "-name" leaves a field out (an unchecked box).
/// </summary>
public class Site
{
    public const string Root = "http://127.0.0.1:8080/";
    /// <summary>The site's folder in this checkout.</summary>
    public static readonly string Dir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../001_Book/src/Book/"));
    private readonly CookieContainer cookies = new CookieContainer();
    public string Url;
    public string Html;
    public int Status;

    /// <summary>Runs d in an app domain set up as the site's host does (it reads the site's web.config), with args.</summary>
    public static string[] InSite(CrossAppDomainDelegate d, params string[] args)
    {
        AppDomain ad = AppDomain.CreateDomain("site", null, AppDomain.CurrentDomain.SetupInformation);
        ad.SetData(".appVPath", "/");
        ad.SetData(".appPath", Dir);
        ad.SetData(".:!MonoAspNetHostedApp!:.", "yes");
        ad.SetData("a", args);
        try
        {
            ad.DoCallBack(d);
            return (string[])ad.GetData("a");
        }
        finally { AppDomain.Unload(ad); }
    }

    /// <summary>In InSite: a request of the site, and the args.</summary>
    public static string[] Args()
    {
        HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", TextWriter.Null));
        return (string[])AppDomain.CurrentDomain.GetData("a");
    }

    public string Get(string path)
    {
        return Send(new Uri(new Uri(Root), path).ToString(), null, null);
    }

    /// <summary>Submits the last page's form with the given fields.</summary>
    public string Post(params string[] fields)
    {
        return PostFile(null, null, null, fields);
    }

    /// <summary>Raises a server control's event as __doPostBack(target, argument) does.</summary>
    public string Postback(string target, string argument, params string[] fields)
    {
        List<string> all = new List<string>(fields);
        all.Add("__EVENTTARGET=" + FullName(target));
        all.Add("__EVENTARGUMENT=" + argument);
        return Post(all.ToArray());
    }

    /// <summary>Submits the form as multipart/form-data with one file in the field fileId.</summary>
    public string PostFile(string fileId, string fileName, byte[] file, params string[] fields)
    {
        Dictionary<string, string> form = FormFields();
        foreach (string f in fields)
        {
            if (f.StartsWith("-")) { form.Remove(FullName(f.Substring(1))); continue; }
            int eq = f.IndexOf('=');
            form[FullName(f.Substring(0, eq))] = f.Substring(eq + 1);
        }
        Match action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"");
        string url = action.Success ? new Uri(new Uri(Url), WebUtility.HtmlDecode(action.Groups[1].Value)).ToString() : Url;
        if (fileId == null)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in form)
            {
                sb.Append(WebUtility.UrlEncode(kv.Key)).Append('=').Append(WebUtility.UrlEncode(kv.Value)).Append('&');
            }
            return Send(url, Encoding.UTF8.GetBytes(sb.ToString()), "application/x-www-form-urlencoded");
        }
        string boundary = "----b" + DateTime.Now.Ticks;
        MemoryStream ms = new MemoryStream();
        Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
        foreach (KeyValuePair<string, string> kv in form)
        {
            write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + kv.Key + "\"\r\n\r\n" + kv.Value + "\r\n");
        }
        write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + FullName(fileId) + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
        ms.Write(file, 0, file.Length);
        write("\r\n--" + boundary + "--\r\n");
        return Send(url, ms.ToArray(), "multipart/form-data; boundary=" + boundary);
    }

    /// <summary>The texts of the alert() calls in the last page.</summary>
    public List<string> Alerts
    {
        get
        {
            List<string> list = new List<string>();
            foreach (Match m in Regex.Matches(Html, @"alert\('((?:[^'\\]|\\.)*)'\)"))
            {
                list.Add(m.Groups[1].Value);
            }
            return list;
        }
    }

    private string FullName(string id)
    {
        foreach (Match m in Regex.Matches(Html, "name=\"([^\"]+)\""))
        {
            string name = WebUtility.HtmlDecode(m.Groups[1].Value);
            if (name == id || name.EndsWith("$" + id))
            {
                return name;
            }
        }
        return id;
    }

    private Dictionary<string, string> FormFields()
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
        {
            string type = Attr(m.Value, "type") ?? "text", name = Attr(m.Value, "name");
            if (name == null || type == "submit" || type == "button" || type == "image" || type == "file") continue;
            if ((type == "checkbox" || type == "radio") && !m.Value.Contains("checked")) continue;
            form[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
        }
        foreach (Match m in Regex.Matches(Html, "<select[^>]*>(.*?)</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
        {
            string name = Attr(m.Value, "name");
            MatchCollection options = Regex.Matches(m.Groups[1].Value, "<option[^>]*>");
            foreach (Match o in options)
            {
                if (o.Value.Contains("selected")) { form[name] = Attr(o.Value, "value"); break; }
            }
            if (name != null && !form.ContainsKey(name) && options.Count > 0 && !m.Value.Contains("multiple"))
            {
                form[name] = Attr(options[0].Value, "value");
            }
        }
        foreach (Match m in Regex.Matches(Html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
        {
            // a browser drops only the first line break of a text area's content
            form[Attr(m.Value, "name")] = Regex.Replace(WebUtility.HtmlDecode(m.Groups[1].Value), "^\r?\n", "");
        }
        return form;
    }

    private static string Attr(string tag, string name)
    {
        Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    private string Send(string url, byte[] body, string contentType)
    {
        for (int hops = 0; hops < 10; hops++)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.CookieContainer = cookies;
            req.AllowAutoRedirect = false;
            req.Timeout = 180000;
            if (body != null)
            {
                req.Method = "POST";
                req.ContentType = contentType;
                using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            HttpWebResponse resp;
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { resp = (HttpWebResponse)ex.Response; }
            using (resp)
            {
                Status = (int)resp.StatusCode;
                Url = url;
                using (StreamReader r = new StreamReader(resp.GetResponseStream(), Encoding.UTF8)) Html = r.ReadToEnd();
                if (Status < 300 || Status >= 400) return Html;
                url = new Uri(new Uri(url), resp.Headers["Location"]).ToString();
                body = null;
            }
        }
        return Html;
    }
}
