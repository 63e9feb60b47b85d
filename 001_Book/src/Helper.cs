using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

/// <summary>
/// Page, configuration, cache and mail helpers shared by the pages.
/// </summary>
public class Helper
{
    /// <summary>
    /// Shows msg in an alert box, then goes to url when one is given.
    /// </summary>
    public static void Result(Page page, string msg)
    {
        Result(page, msg, null);
    }

    public static void Result(Page page, string msg, string url)
    {
        string script = "<script>alert('" + msg.Replace("'", "\\'") + "');";
        if (!string.IsNullOrEmpty(url))
        {
            script += "window.location='" + url + "';";
        }
        page.ClientScript.RegisterClientScriptBlock(typeof(Page), "result" + msg, script + "</script>");
    }

    public static string GetCon()
    {
        return DBHelper.ConnectionString;
    }

    /// <summary>
    /// An app setting, or "" when it is missing.
    /// </summary>
    public static string GetWebconfig(string key)
    {
        return WebConfigurationManager.AppSettings[key] ?? "";
    }

    public static void UpdateWebconfig(string key, string value)
    {
        string path = HttpContext.Current.Server.MapPath("~/web.config");
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        XmlElement node = (XmlElement)doc.SelectSingleNode("/configuration/appSettings/add[@key='" + key + "']");
        if (node == null)
        {
            node = doc.CreateElement("add");
            node.SetAttribute("key", key);
            doc.SelectSingleNode("/configuration/appSettings").AppendChild(node);
        }
        else if (node.GetAttribute("value") == value)
        {
            // saving web.config restarts the site: leave it alone when nothing changes
            return;
        }
        node.SetAttribute("value", value);
        doc.Save(path);
    }

    public static bool IsUseAd
    {
        get { return GetWebconfig("isusead") == "1"; }
    }

    /// <summary>
    /// Reads a DataSet XML file of the site; null when the file is missing or holds no table.
    /// </summary>
    public static DataSet Readxml(string path)
    {
        string file = HttpContext.Current.Server.MapPath(path);
        if (!File.Exists(file))
        {
            return null;
        }
        DataSet ds = new DataSet();
        ds.ReadXml(file);
        return ds.Tables.Count > 0 ? ds : null;
    }

    /// <summary>
    /// The name/value rows of a configuration file.
    /// </summary>
    public static DataTable ReadConfigXml(string path)
    {
        DataSet ds = Readxml(path);
        return ds == null ? new DataTable() : ds.Tables[0];
    }

    /// <summary>
    /// The value of the row with that name, or "" when there is none.
    /// </summary>
    public static object ReadConfigValue(DataTable dt, string name)
    {
        foreach (DataRow dr in dt.Rows)
        {
            if (dr["name"].ToString() == name)
            {
                return dr["value"];
            }
        }
        return "";
    }

    /// <summary>
    /// Half-hour times from 00:00 to 23:30, text and value both HH:mm.
    /// </summary>
    public static void FillTimes(DropDownList ddl)
    {
        ddl.Items.Clear();
        for (int i = 0; i < 48; i++)
        {
            ddl.Items.Add(new DateTime(2000, 1, 1).AddMinutes(i * 30).ToString("HH:mm"));
        }
    }

    /// <summary>
    /// The selected values joined with ";".
    /// </summary>
    public static string GetCheckBoxList(ListControl list)
    {
        List<string> values = new List<string>();
        foreach (ListItem li in list.Items)
        {
            if (li.Selected)
            {
                values.Add(li.Value);
            }
        }
        return string.Join(";", values.ToArray());
    }

    public static void RestoreCheckBoxList(string values, ListControl list)
    {
        string[] selected = (values ?? "").Split(';');
        foreach (ListItem li in list.Items)
        {
            li.Selected = Array.IndexOf(selected, li.Value) >= 0;
        }
    }

    /// <summary>
    /// Removes the cached items whose keys start with prefix.
    /// </summary>
    public static void Refresh(string prefix)
    {
        List<string> keys = new List<string>();
        foreach (DictionaryEntry de in HttpRuntime.Cache)
        {
            if (de.Key.ToString().StartsWith(prefix))
            {
                keys.Add(de.Key.ToString());
            }
        }
        foreach (string key in keys)
        {
            HttpRuntime.Cache.Remove(key);
        }
    }

    /// <summary>
    /// The DataSet of sql kept in the session under key, read once until RefreshSession(key).
    /// </summary>
    public static object GetSession(string key, string sql)
    {
        object o = HttpContext.Current.Session[key];
        if (o == null)
        {
            o = DBHelper.Instance.ExeDataSet(sql);
            HttpContext.Current.Session[key] = o;
        }
        return o;
    }

    public static void RefreshSession(string key)
    {
        if (HttpContext.Current != null && HttpContext.Current.Session != null)
        {
            HttpContext.Current.Session.Remove(key);
        }
    }

    public static void PagedList(SiteUtils.CollectionPager cp, BaseDataList list, DataSet ds)
    {
        cp.DataSource = ds.Tables[0].DefaultView;
        cp.BindToControl = list;
        list.DataSource = cp.DataSourcePaged;
        list.DataBind();
    }

    /// <summary>
    /// Sends an HTML mail to the addresses in to (separated by "," or ";") with the settings of
    /// email.xml: user, password, SMTP server, sender address, sender name.
    /// </summary>
    public static void Sendmail(string to, string subject, string body)
    {
        DataTable dt = Readxml(BookConst.Emailpath).Tables[0];
        string user = dt.Rows[0]["value"].ToString();
        string password = dt.Rows[1]["value"].ToString();
        MailMessage mail = new MailMessage();
        mail.From = new MailAddress(dt.Rows[3]["value"].ToString(), dt.Rows[4]["value"].ToString());
        foreach (string address in to.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            mail.To.Add(address.Trim());
        }
        mail.Subject = subject;
        mail.Body = body;
        mail.IsBodyHtml = true;
        SmtpClient smtp = new SmtpClient(dt.Rows[2]["value"].ToString());
        if (user != "")
        {
            smtp.Credentials = new NetworkCredential(user, password);
        }
        smtp.Send(mail);
    }
}
