// Stand-in for the SiteUtils CollectionPager control: pages a data source by the query string key (1-based) and renders page links.
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SiteUtils
{
    public class CollectionPager : Control
    {
        int pageSize = 10;
        string key = "Page";
        public int PageSize { get { return pageSize; } set { pageSize = value; } }
        public string QueryStringKey { get { return key; } set { key = value; } }
        public object DataSource { get; set; }
        public Control BindToControl { get; set; }

        int PageCount { get { object o = ViewState["n"]; return o == null ? 0 : (int)o; } }

        int CurrentPage
        {
            get
            {
                int p;
                string s = Context == null ? null : Context.Request.QueryString[key];
                return int.TryParse(s, out p) && p >= 1 && p <= PageCount ? p : 1;
            }
        }

        public PagedDataSource DataSourcePaged
        {
            get
            {
                object src = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource;
                ICollection c = src as ICollection;
                if (c == null) { c = new ArrayList(); foreach (object o in (IEnumerable)src ?? new object[0]) ((ArrayList)c).Add(o); }
                PagedDataSource pds = new PagedDataSource { DataSource = c, AllowPaging = true, PageSize = pageSize };
                ViewState["n"] = pds.PageCount;
                pds.CurrentPageIndex = CurrentPage - 1;
                return pds;
            }
        }

        protected override void Render(HtmlTextWriter w)
        {
            int n = PageCount, cur = CurrentPage;
            if (n < 2) return;
            StringBuilder q = new StringBuilder();
            if (Context != null)
                foreach (string k in Context.Request.QueryString)
                    if (k != null && string.Compare(k, key, true) != 0)
                        q.Append(HttpUtility.UrlEncode(k) + "=" + HttpUtility.UrlEncode(Context.Request.QueryString[k]) + "&amp;");
            w.Write("<div class=\"pager\">");
            // Writes only numbered page links; the library's pager also offers back and next links
            // and a page label.
            for (int i = 1; i <= n; i++)
                w.Write(i == cur ? " <b>" + i + "</b>" : " <a href=\"?" + q + key + "=" + i + "\">" + i + "</a>");
            w.Write("</div>");
        }
    }
}
