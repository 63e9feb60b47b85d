// Stand-in for the bhMover list mover control: two multi-select lists with ">" and "<" buttons.
// Postback: the form field named exactly <UniqueID> (e.g. "BhMover1") holds the right-hand values joined by ","
// (kept in sync by the buttons' script); RightItems becomes those values (texts kept in ViewState), LeftItems the rest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MoverControl
{
    public class bhMover : WebControl, INamingContainer, IPostBackDataHandler
    {
        readonly ListItemCollection left = new ListItemCollection(), right = new ListItemCollection();
        public ListItemCollection LeftItems { get { return left; } }
        public ListItemCollection RightItems { get { return right; } }
        public object LeftListDataSource { get; set; }
        public string LeftListDataValueField { get; set; }
        public string LeftListDataTextField { get; set; }

        public override void DataBind()
        {
            base.DataBind();
            object src = LeftListDataSource is DataSet ? ((DataSet)LeftListDataSource).Tables[0].DefaultView
                : LeftListDataSource is IListSource ? ((IListSource)LeftListDataSource).GetList() : LeftListDataSource;
            if (src == null) return;
            foreach (object o in (IEnumerable)src)
            {
                string v = Field(o, LeftListDataValueField), t = Field(o, LeftListDataTextField);
                if (right.FindByValue(v) == null) left.Add(new ListItem(t, v));
            }
        }

        static string Field(object o, string f)
        {
            return Convert.ToString(string.IsNullOrEmpty(f) ? o : DataBinder.GetPropertyValue(o, f));
        }

        static string[] Pack(ListItemCollection c)
        {
            string[] a = new string[c.Count * 2];
            for (int i = 0; i < c.Count; i++) { a[2 * i] = c[i].Value; a[2 * i + 1] = c[i].Text; }
            return a;
        }

        static void Unpack(ListItemCollection c, string[] a)
        {
            c.Clear();
            for (int i = 0; i < a.Length; i += 2) c.Add(new ListItem(a[i + 1], a[i]));
        }

        protected override object SaveViewState() { return new object[] { base.SaveViewState(), Pack(left), Pack(right) }; }

        protected override void LoadViewState(object state)
        {
            object[] a = (object[])state;
            base.LoadViewState(a[0]);
            Unpack(left, (string[])a[1]);
            Unpack(right, (string[])a[2]);
        }

        public bool LoadPostData(string key, System.Collections.Specialized.NameValueCollection form)
        {
            string s = form[UniqueID];
            if (s == null) return false;
            List<ListItem> all = new List<ListItem>();
            foreach (ListItem i in left) all.Add(i);
            foreach (ListItem i in right) all.Add(i);
            left.Clear(); right.Clear();
            foreach (string v in s.Split(','))
                if (v.Length > 0 && right.FindByValue(v) == null)
                {
                    ListItem k = all.Find(i => i.Value == v);
                    right.Add(new ListItem(k == null ? v : k.Text, v));
                }
            foreach (ListItem i in all)
                if (right.FindByValue(i.Value) == null && left.FindByValue(i.Value) == null) left.Add(i);
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        static void Options(HtmlTextWriter w, ListItemCollection c)
        {
            foreach (ListItem i in c)
                w.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(i.Value) + "\">" + HttpUtility.HtmlEncode(i.Text) + "</option>");
        }

        protected override void Render(HtmlTextWriter w)
        {
            string id = ClientID, sel = "<select multiple=\"multiple\" size=\"12\" style=\"width:200px\" id=\"" + id;
            List<string> vals = new List<string>();
            foreach (ListItem i in right) vals.Add(i.Value);
            w.Write("<script type=\"text/javascript\">function bhMove(id,a,b){var f=document.getElementById(id+a),t=document.getElementById(id+b),i,v=[];"
                + "for(i=0;i<f.options.length;)if(f.options[i].selected)t.appendChild(f.options[i]);else i++;"
                + "t=document.getElementById(id+'_r');for(i=0;i<t.options.length;i++)v.push(t.options[i].value);document.getElementById(id+'_v').value=v.join(',');}</script>");
            w.Write("<table id=\"" + id + "\"><tr><td>" + sel + "_l\">");
            Options(w, left);
            w.Write("</select></td><td><input type=\"button\" value=\"&gt;\" onclick=\"bhMove('" + id + "','_l','_r')\" /><br />"
                + "<input type=\"button\" value=\"&lt;\" onclick=\"bhMove('" + id + "','_r','_l')\" /></td><td>" + sel + "_r\">");
            Options(w, right);
            w.Write("</select><input type=\"hidden\" id=\"" + id + "_v\" name=\"" + UniqueID + "\" value=\""
                + HttpUtility.HtmlAttributeEncode(string.Join(",", vals)) + "\" /></td></tr></table>");
        }
    }
}
