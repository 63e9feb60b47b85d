// Stand-in for the DayPilot Lite ASP.NET controls (Calendar, Month, Navigator, Scheduler, Menu, Bubble):
// plain HTML rendering of the bound data; server events raised from postbacks.
// __EVENTTARGET = the control's UniqueID; __EVENTARGUMENT, fields split by '|', dates yyyy-MM-ddTHH:mm:ss:
//   EventSelect|v   EventDelete|v   EventEdit|v|newText   EventMenuClick|v|command
//   EventMove|v|newStart|newEnd   EventResize|v|newStart|newEnd
//   TimeRangeSelected|start|end   TimeRangeDoubleClick|start|end   TimeRangeMenuClick|start|end|command
//   Refresh|startDate   Command|navigate|start|end   Command|filter|text (sets ClientState["filter"] first)
//   Navigator: VisibleRangeChanged|date (shows date's month)   Bubble: Bubble|v
// Navigation links (own prev/next, navigator day click on BoundDayPilotID) post Command|navigate if the target
// has a Command handler, else Refresh. Links for an action are rendered only when its handler is attached.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using WC = System.Web.UI.WebControls;

namespace DayPilot.Web.Ui
{
    using DayPilot.Utils;
    using DayPilot.Web.Ui.Enums;
    using DayPilot.Web.Ui.Events;
    using DayPilot.Web.Ui.Events.Month;
    using DayPilot.Web.Ui.Events.Navigator;
    using DayPilot.Web.Ui.Events.Bubble;

    public class MenuItem
    {
        public string Text { get; set; }
        /// <summary>
        /// Action is never read here: every menu item posts back with its Command, while the
        /// library also lets an item run JavaScript or use a callback.
        /// </summary>
        public string Action { get; set; }
        public string Command { get; set; }
    }

    [ParseChildren(true, "MenuItems")]
    public class DayPilotMenu : Control
    {
        public List<MenuItem> MenuItems { get; } = new List<MenuItem>();
        internal string Js => "[" + string.Join(",", MenuItems.Select(m => "[" + U.J(m.Text) + "," + U.J(m.Command) + "]")) + "]";
        /// <summary>
        /// Writes nothing and only supplies its items to the control that names it, while the
        /// library's menu writes its own client-side script.
        /// </summary>
        protected override void Render(HtmlTextWriter w) { }
    }

    public class DayPilotBubble : WC.WebControl, IPostBackEventHandler
    {
        string html;
        public event EventHandler<RenderEventArgs> RenderContent;
        public void RaisePostBackEvent(string a)
        {
            if (!a.StartsWith("Bubble|")) return;
            var e = new RenderEventBubbleEventArgs { Value = a.Substring(7) };
            RenderContent?.Invoke(this, e);
            html = e.InnerHTML;
        }
        /// <summary>
        /// Content appears only after a postback for one event and stays on the page as a plain
        /// div, whereas the library's bubble opens on mouse hover and loads its content by
        /// callback.
        /// </summary>
        protected override void Render(HtmlTextWriter w)
        {
            if (html != null) w.Write("<div id=\"" + ClientID + "\" class=\"dp_bubble\" style=\"border:1px solid #888;background:#ffffe1;padding:4px\">" + html + "</div>");
        }
    }

    public class Resource
    {
        public Resource(string name, string value) { Name = name; Value = value; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ResourceCollection : List<Resource>
    {
        public void Add(string name, string value) => Add(new Resource(name, value));
    }

    static class U
    {
        public static string J(string s) => "'" + HttpUtility.JavaScriptStringEncode(s ?? "") + "'";
        public static string A(string s) => HttpUtility.HtmlAttributeEncode(s ?? "");
        public static string S(DateTime d) => d.ToString("s", CultureInfo.InvariantCulture);
        public static DateTime D(string s) => DateTime.Parse(s, CultureInfo.InvariantCulture);
        public static string C(Color c, string d) => c.IsEmpty ? d : ColorTranslator.ToHtml(c);
        public const string Script = "function dpMenu(e,t,a,m){e.stopPropagation();var d=document.getElementById('dpMenu');if(d)d.parentNode.removeChild(d);" +
            "d=document.createElement('div');d.id='dpMenu';d.style.cssText='position:absolute;z-index:99;background:#fff;border:1px solid #888;padding:2px;left:'+e.pageX+'px;top:'+e.pageY+'px';" +
            "m.forEach(function(i){var l=document.createElement('a');l.href='#';l.style.display='block';l.textContent=i[0];l.onclick=function(){__doPostBack(t,a+i[1]);return false};d.appendChild(l)});" +
            "document.body.appendChild(d);setTimeout(function(){document.addEventListener('click',function(){d.remove()},{once:true})},0);return false}";
    }

    public abstract class DayPilotBase : WC.WebControl, IPostBackEventHandler
    {
        internal class Ev { public string Value, Text, Resource; public DateTime Start, End; }

        public object DataSource { get; set; }
        public string DataStartField { get; set; }
        public string DataEndField { get; set; }
        public string DataTextField { get; set; }
        public string DataValueField { get; set; }
        public string DataResourceField { get; set; }
        public string ContextMenuID { get; set; }
        public string ContextMenuSelectionID { get; set; }
        public string BubbleID { get; set; }
        public string CssClassPrefix { get; set; }
        public int BusinessBeginsHour { get; set; } = 9;
        public int BusinessEndsHour { get; set; } = 18;
        public HeightSpecEnum HeightSpec { get; set; }
        public TimeFormat TimeFormat { get; set; }
        public Color NonBusinessBackColor { get; set; }
        public Color EventBackColor { get; set; }
        public Color EventBorderColor { get; set; }
        public Color EventFontColor { get; set; }
        /// <summary>
        /// EventSelectColor, HourHalfBorderColor, CellSelectColor and the three AllDay colors are
        /// stored but never read by any rendering code here, unlike the library, which draws with
        /// them.
        /// </summary>
        public Color EventSelectColor { get; set; }
        public Color HourNameBackColor { get; set; }
        public Color HourNameBorderColor { get; set; }
        public Color HourFontColor { get; set; }
        public Color HourBorderColor { get; set; }
        public Color HourHalfBorderColor { get; set; }
        public Color HeaderFontColor { get; set; }
        public Color CellBorderColor { get; set; }
        public Color CellSelectColor { get; set; }
        public Color AllDayEventBackColor { get; set; }
        public Color AllDayEventFontColor { get; set; }
        public Color AllDayEventBorderColor { get; set; }

        T V<T>(string k, T d) => ViewState[k] is T x ? x : d;
        public DateTime StartDate { get => V("sd", DateTime.Today); set => ViewState["sd"] = value.Date; }
        public int Days { get => V("days", 1); set => ViewState["days"] = value; }
        public Hashtable ClientState
        {
            get { var h = ViewState["cs"] as Hashtable; if (h == null) ViewState["cs"] = h = new Hashtable(); return h; }
        }
        public virtual DateTime VisibleStart => StartDate;
        public virtual DateTime VisibleEnd => StartDate.AddDays(Days);
        internal bool HasCommand => Command != null;
        internal DateTime GridStart => Week.FirstDayOfWeek(new DateTime(StartDate.Year, StartDate.Month, 1));
        internal DateTime GridEnd => Week.FirstDayOfWeek(new DateTime(StartDate.Year, StartDate.Month, 1).AddMonths(1).AddDays(-1)).AddDays(7);

        /// <summary>
        /// Both overloads do nothing here; in the library they send refreshed data to the client at
        /// the end of a callback.
        /// </summary>
        public void Update() { }
        public void Update(CallBackUpdateType type) { }

        public event EventHandler<EventMoveEventArgs> EventMove;
        public event EventHandler<EventResizeEventArgs> EventResize;
        public event EventHandler<EventEditEventArgs> EventEdit;
        public event EventHandler<EventDeleteEventArgs> EventDelete;
        public event EventHandler<EventMenuClickEventArgs> EventMenuClick;
        public event EventHandler<DayPilotEventArgs> EventSelect;
        public event EventHandler<TimeRangeSelectedEventArgs> TimeRangeSelected;
        public event EventHandler<TimeRangeDoubleClickEventArgs> TimeRangeDoubleClick;
        public event EventHandler<TimeRangeMenuClickEventArgs> TimeRangeMenuClick;
        public event EventHandler<RefreshEventArgs> Refresh;
        public event EventHandler<CommandEventArgs> Command;
        public event EventHandler<BeforeEventRenderEventArgs> BeforeEventRender;

        // The bound events are kept in ViewState (value, start, end, text, resource) so postbacks render them.
        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            var src = DataSource is DataSet ds ? ds.Tables[0].DefaultView : DataSource is IListSource ls ? ls.GetList() : DataSource as IEnumerable;
            if (src == null) return;
            var l = new List<string>();
            foreach (var o in src)
            {
                DateTime s, en;
                if (Date(F(o, DataStartField), out s) && Date(F(o, DataEndField), out en))
                    l.AddRange(new[] { F(o, DataValueField), U.S(s), U.S(en), F(o, DataTextField), F(o, DataResourceField) });
            }
            ViewState["ev"] = l.ToArray();
        }
        static string F(object o, string f) => string.IsNullOrEmpty(f) ? "" : Convert.ToString(DataBinder.GetPropertyValue(o, f));
        static bool Date(string v, out DateTime d) => DateTime.TryParse(v, out d) || DateTime.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);

        internal List<Ev> Items
        {
            get
            {
                var a = ViewState["ev"] as string[] ?? new string[0];
                var l = new List<Ev>();
                for (int i = 0; i + 4 < a.Length; i += 5)
                    l.Add(new Ev { Value = a[i], Start = U.D(a[i + 1]), End = U.D(a[i + 2]), Text = a[i + 3], Resource = a[i + 4] });
                return l.OrderBy(x => x.Start).ThenByDescending(x => x.End).ToList();
            }
        }
        internal static IEnumerable<Ev> In(IEnumerable<Ev> l, DateTime a, DateTime b) => l.Where(x => x.Start < b && (x.End > a || x.Start >= a));

        public virtual void RaisePostBackEvent(string arg)
        {
            var p = arg.Split('|');
            Func<int, string> t = k => string.Join("|", p.Skip(k));
            Func<int, DateTime> d = k => U.D(p[k]);
            switch (p[0])
            {
                case "EventSelect": EventSelect?.Invoke(this, new DayPilotEventArgs { Value = p[1] }); break;
                case "EventDelete": EventDelete?.Invoke(this, new EventDeleteEventArgs { Value = p[1] }); break;
                case "EventEdit": EventEdit?.Invoke(this, new EventEditEventArgs { Value = p[1], NewText = t(2) }); break;
                case "EventMenuClick": EventMenuClick?.Invoke(this, new EventMenuClickEventArgs { Value = p[1], Command = p[2] }); break;
                case "EventMove": EventMove?.Invoke(this, new EventMoveEventArgs { Value = p[1], NewStart = d(2), NewEnd = d(3) }); break;
                case "EventResize": EventResize?.Invoke(this, new EventResizeEventArgs { Value = p[1], NewStart = d(2), NewEnd = d(3) }); break;
                case "TimeRangeSelected": TimeRangeSelected?.Invoke(this, new TimeRangeSelectedEventArgs { Start = d(1), End = d(2) }); break;
                case "TimeRangeDoubleClick": TimeRangeDoubleClick?.Invoke(this, new TimeRangeDoubleClickEventArgs { Start = d(1), End = d(2) }); break;
                case "TimeRangeMenuClick": TimeRangeMenuClick?.Invoke(this, new TimeRangeMenuClickEventArgs { Start = d(1), End = d(2), Command = p[3] }); break;
                case "Refresh": Refresh?.Invoke(this, new RefreshEventArgs { StartDate = d(1) }); break;
                case "Command":
                    var c = new CommandEventArgs { Command = p[1] };
                    if (p[1] == "navigate") { c.Data["start"] = d(2); c.Data["end"] = d(3); }
                    if (p[1] == "filter") { ClientState["filter"] = t(2); ViewState.SetItemDirty("cs", true); c.Data["filter"] = t(2); }
                    Command?.Invoke(this, c);
                    break;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.GetPostBackEventReference(this, "");
            Page.ClientScript.RegisterClientScriptBlock(typeof(DayPilotBase), "dpMenu", U.Script, true);
        }

        // --- rendering helpers ---
        internal string Css(string n) => (CssClassPrefix ?? "dp_") + n;
        internal string W => Width.IsEmpty ? "100%" : Width.ToString();
        internal string Pb(string arg, string expr = null) => "__doPostBack(" + U.J(UniqueID) + "," + U.J(arg) + (expr == null ? "" : "+" + expr) + ")";
        internal string Nav(DateTime s, DateTime e) =>
            Command != null ? Pb("Command|navigate|" + U.S(s) + "|" + U.S(e)) : Refresh != null ? Pb("Refresh|" + U.S(s)) : null;
        internal Control Find(string id) => string.IsNullOrEmpty(id) ? null : NamingContainer?.FindControl(id);
        internal static string On(string ev, string js) => js == null ? "" : " " + ev + "=\"" + U.A(js) + "\"";
        internal static string Link(string js, string text) =>
            js == null ? "" : "<a href=\"#\" style=\"color:inherit\"" + On("onclick", "event.stopPropagation();" + js + ";return false") + ">" + text + "</a>";
        internal string Time(DateTime d) => d.ToString(TimeFormat == TimeFormat.Clock12Hours ? "h:mm tt" : "HH:mm", CultureInfo.InvariantCulture);
        internal string Hour(int h) => TimeFormat == TimeFormat.Clock12Hours ? (h % 12 == 0 ? 12 : h % 12) + (h < 12 ? " AM" : " PM") : h + ":00";
        /// <summary>
        /// Only BusinessHoursNoScroll narrows the hours shown, and every other HeightSpec draws all
        /// 24 hours with no scrolling, while the library's BusinessHours value shows business hours
        /// inside a scrollable area.
        /// </summary>
        internal int H0 => HeightSpec == HeightSpecEnum.BusinessHoursNoScroll ? BusinessBeginsHour : 0;
        internal int H1 => HeightSpec == HeightSpecEnum.BusinessHoursNoScroll ? BusinessEndsHour : 24;

        internal string Bar(string title, DateTime p, DateTime pe, DateTime n, DateTime ne)
        {
            string prev = Nav(p, pe), next = Nav(n, ne);
            return "<div class=\"" + Css("header") + "\" style=\"padding:2px;color:" + U.C(HeaderFontColor, "#42658c") + "\">" + Link(prev, "&laquo;") + " " +
                HttpUtility.HtmlEncode(title) + " " + Link(next, "&raquo;") + " " + (Refresh == null ? "" : Link(Pb("Refresh|" + U.S(DateTime.Today)), "[today]")) + "</div>";
        }

        internal string Menu(string id, string prefix) =>
            Find(id) is DayPilotMenu m ? On("oncontextmenu", "return dpMenu(event," + U.J(UniqueID) + "," + U.J(prefix) + "," + m.Js + ")") : "";

        internal string Slot(DateTime s, DateTime e)
        {
            string r = U.S(s) + "|" + U.S(e), sel = TimeRangeSelected == null ? null : Pb("TimeRangeSelected|" + r),
                dbl = TimeRangeDoubleClick == null ? null : Pb("TimeRangeDoubleClick|" + r);
            return On("onclick", sel == null || dbl == null ? sel : "clearTimeout(window.dpT);window.dpT=setTimeout(function(){" + sel + "},300)") +
                On("ondblclick", dbl == null ? null : "clearTimeout(window.dpT);" + dbl) + Menu(ContextMenuSelectionID, "TimeRangeMenuClick|" + r + "|");
        }

        internal string Box(Ev x, string pos)
        {
            var a = new BeforeEventRenderEventArgs { Value = x.Value, Text = x.Text, Start = x.Start, End = x.End, InnerHTML = HttpUtility.HtmlEncode(x.Text) };
            BeforeEventRender?.Invoke(this, a);
            string se = U.S(x.Start) + "|" + U.S(x.End), v = x.Value + "|";
            return "<div class=\"" + Css("event") + "\" title=\"" + U.A(x.Text + " " + Time(x.Start) + "-" + Time(x.End)) + "\" style=\"" + pos +
                "overflow:hidden;box-sizing:border-box;padding:1px 2px;background:" + U.C(EventBackColor, "#638ede") + ";color:" + U.C(EventFontColor, "#fff") +
                ";border:1px solid " + U.C(EventBorderColor, "#2951a5") + "\"" +
                On("onclick", "event.stopPropagation();" + (EventSelect == null ? "" : Pb("EventSelect|" + x.Value))) + On("ondblclick", "event.stopPropagation()") +
                Menu(ContextMenuID, "EventMenuClick|" + v) + ">" + a.InnerHTML + " <small>" +
                Link(EventEdit == null ? null : "var t=prompt('Text'," + U.J(x.Text) + ");if(t!=null)" + Pb("EventEdit|" + v, "t"), "[edit]") +
                Link(EventMove == null ? null : "var t=prompt('Start|End'," + U.J(se) + ");if(t)" + Pb("EventMove|" + v, "t"), "[move]") +
                Link(EventResize == null ? null : "var t=prompt('Start|End'," + U.J(se) + ");if(t)" + Pb("EventResize|" + v, "t"), "[resize]") +
                Link(EventDelete == null ? null : Pb("EventDelete|" + x.Value), "[delete]") +
                Link(Find(BubbleID) is DayPilotBubble b ? "__doPostBack(" + U.J(b.UniqueID) + "," + U.J("Bubble|" + x.Value) + ")" : null, "[?]") + "</small></div>";
        }

        static string Pos(bool v, double a, double al, double c, double cl) => string.Format(CultureInfo.InvariantCulture,
            v ? "top:{0:0.##}%;height:{1:0.##}%;left:{2:0.##}%;width:{3:0.##}%;" : "left:{0:0.##}%;width:{1:0.##}%;top:{2:0.##}%;height:{3:0.##}%;", a, al, c, cl);

        // One time strip [from,to) cut into n slots (vertical: hour rows of 30px; else columns), events laid out in lanes.
        internal string Strip(DateTime from, DateTime to, int n, bool vert, IEnumerable<Ev> evs)
        {
            var l = In(evs, from, to).ToList();
            var ends = new List<DateTime>();
            var lane = new int[l.Count];
            for (int i = 0; i < l.Count; i++)
            {
                int k = ends.FindIndex(t => t <= l[i].Start);
                if (k < 0) { k = ends.Count; ends.Add(l[i].End); }
                ends[k] = l[i].End > l[i].Start ? l[i].End : l[i].Start.AddMinutes(1);
                lane[i] = k;
            }
            int m = Math.Max(1, ends.Count);
            double span = (to - from).TotalMinutes;
            var sb = new StringBuilder("<div style=\"position:relative;height:" + (vert ? n * 30 : m * 24) + "px\">");
            for (int i = 0; i < n; i++)
            {
                DateTime s = from.AddMinutes(span * i / n), e = from.AddMinutes(span * (i + 1) / n);
                bool bus = s.Hour >= BusinessBeginsHour && s.Hour < BusinessEndsHour;
                sb.Append("<div class=\"" + Css("cell") + "\" style=\"position:absolute;" + Pos(vert, 100.0 * i / n, 100.0 / n, 0, 100) + "box-sizing:border-box;border-" +
                    (vert ? "bottom" : "right") + ":1px solid " + U.C(HourBorderColor, "#ddd") + ";background:" +
                    (bus ? U.C(BackColor, "#fff") : U.C(NonBusinessBackColor, "#fff4bc")) + "\"" + Slot(s, e) + "></div>");
            }
            for (int i = 0; i < l.Count; i++)
            {
                double a = Math.Max(0, (l[i].Start - from).TotalMinutes) / span * 100, b = Math.Min(span, (l[i].End - from).TotalMinutes) / span * 100;
                sb.Append(Box(l[i], "position:absolute;" + Pos(vert, a, Math.Max(b - a, 2), 100.0 * lane[i] / m, 100.0 / m)));
            }
            return sb.Append("</div>").ToString();
        }

        internal string Th(string html) => "<th class=\"" + Css("colheader") + "\" style=\"font-weight:normal;border:1px solid " + U.C(CellBorderColor, "#ddd") +
            ";background:" + U.C(HourNameBackColor, "#f3f3f9") + ";color:" + U.C(HeaderFontColor, "#42658c") + "\">" + html + "</th>";

        internal string Open(string body) => "<div id=\"" + ClientID + "\" class=\"" + Css("main") + "\" style=\"width:" + W + ";border:1px solid " +
            U.C(BorderColor, "#ced2ce") + "\">" + body + "</div>";
    }

    public class DayPilotCalendar : DayPilotBase
    {
        protected override void Render(HtmlTextWriter w)
        {
            DateTime s = StartDate;
            var ev = Items;
            var sb = new StringBuilder(Bar(s.ToString("yyyy-MM-dd") + " - " + s.AddDays(Days - 1).ToString("yyyy-MM-dd"), s.AddDays(-Days), s, s.AddDays(Days), s.AddDays(2 * Days)));
            sb.Append("<table style=\"width:100%;border-collapse:collapse;table-layout:fixed\"><tr><th style=\"width:60px\"></th>");
            for (int i = 0; i < Days; i++) sb.Append(Th(HttpUtility.HtmlEncode(s.AddDays(i).ToString("yyyy-MM-dd ddd"))));
            sb.Append("</tr><tr><td style=\"vertical-align:top;padding:0\">");
            for (int h = H0; h < H1; h++)
                sb.Append("<div style=\"height:30px;box-sizing:border-box;text-align:right;padding-right:2px;border-bottom:1px solid " + U.C(HourNameBorderColor, "#ddd") +
                    ";background:" + U.C(HourNameBackColor, "#f3f3f9") + ";color:" + U.C(HourFontColor, "#42658c") + "\">" + Hour(h) + "</div>");
            sb.Append("</td>");
            for (int i = 0; i < Days; i++)
                sb.Append("<td style=\"vertical-align:top;padding:0;border-left:1px solid " + U.C(CellBorderColor, "#ddd") + "\">" +
                    Strip(s.AddDays(i).AddHours(H0), s.AddDays(i).AddHours(H1), H1 - H0, true, ev) + "</td>");
            w.Write(Open(sb.Append("</tr></table>").ToString()));
        }
    }

    public class DayPilotScheduler : DayPilotBase
    {
        public ResourceCollection Resources { get; } = new ResourceCollection();

        protected override void Render(HtmlTextWriter w)
        {
            DateTime s = StartDate;
            var ev = Items;
            var sb = new StringBuilder(Bar(s.ToString("yyyy-MM-dd") + (Days > 1 ? " - " + s.AddDays(Days - 1).ToString("yyyy-MM-dd") : ""), s.AddDays(-Days), s, s.AddDays(Days), s.AddDays(2 * Days)));
            sb.Append("<table style=\"width:100%;border-collapse:collapse;table-layout:fixed\"><tr><th style=\"width:120px\"></th>");
            // Each column is always one hour, with no equivalent of the library's CellDuration
            // setting.
            for (int i = 0; i < Days; i++)
                for (int h = H0; h < H1; h++) sb.Append(Th((h == H0 && Days > 1 ? s.AddDays(i).ToString("MM-dd") + "<br/>" : "") + "<small>" + Hour(h) + "</small>"));
            sb.Append("</tr>");
            foreach (var r in Resources)
            {
                sb.Append("<tr><th class=\"" + Css("rowheader") + "\" style=\"text-align:left;border:1px solid " + U.C(CellBorderColor, "#ddd") + "\">" + HttpUtility.HtmlEncode(r.Name) + "</th>");
                for (int i = 0; i < Days; i++)
                    sb.Append("<td colspan=\"" + (H1 - H0) + "\" style=\"padding:0;border:1px solid " + U.C(CellBorderColor, "#ddd") + "\">" +
                        Strip(s.AddDays(i).AddHours(H0), s.AddDays(i).AddHours(H1), H1 - H0, false, ev.Where(x => x.Resource == r.Value)) + "</td>");
                sb.Append("</tr>");
            }
            w.Write(Open(sb.Append("</table>").ToString()));
        }
    }

    public class DayPilotMonth : DayPilotBase
    {
        public override DateTime VisibleStart => GridStart;
        public override DateTime VisibleEnd => GridEnd;
        public event EventHandler<BeforeHeaderRenderEventArgs> BeforeHeaderRender;
        public event EventHandler<BeforeCellRenderEventArgs> BeforeCellRender;

        protected override void Render(HtmlTextWriter w)
        {
            DateTime m = new DateTime(StartDate.Year, StartDate.Month, 1);
            var ev = Items;
            var sb = new StringBuilder(Bar(m.ToString("yyyy-MM"), m.AddMonths(-1), m, m.AddMonths(1), m.AddMonths(2)));
            if (HasCommand)
                sb.Append("<div style=\"padding:2px\"><input type=\"text\" id=\"" + ClientID + "_filter\" value=\"" + U.A(ClientState["filter"] as string) + "\" /> <input type=\"button\" value=\"Filter\"" +
                    On("onclick", Pb("Command|filter|", "document.getElementById(" + U.J(ClientID + "_filter") + ").value")) + " /></div>");
            sb.Append("<table style=\"width:100%;border-collapse:collapse;table-layout:fixed\"><tr>");
            for (int i = 0; i < 7; i++)
            {
                var d = GridStart.AddDays(i).DayOfWeek;
                var a = new BeforeHeaderRenderEventArgs { DayOfWeek = d, InnerHTML = HttpUtility.HtmlEncode(CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(d)) };
                BeforeHeaderRender?.Invoke(this, a);
                sb.Append(Th(a.InnerHTML));
            }
            for (DateTime d = GridStart; d < GridEnd; d = d.AddDays(1))
            {
                if (d.DayOfWeek == GridStart.DayOfWeek) sb.Append("</tr><tr>");
                var c = new BeforeCellRenderEventArgs { Start = d, End = d.AddDays(1), HeaderBackColor = "#ece9d8" };
                BeforeCellRender?.Invoke(this, c);
                sb.Append("<td class=\"" + Css("cell") + "\" style=\"vertical-align:top;height:80px;padding:0;border:1px solid " + U.C(CellBorderColor, "#ddd") + ";background:" +
                    (d.Month == m.Month ? U.C(BackColor, "#fff") : U.C(NonBusinessBackColor, "#f4f4f4")) + "\"" + Slot(d, d.AddDays(1)) +
                    "><div style=\"text-align:right;padding:0 2px;background:" + U.A(c.HeaderBackColor) + "\">" + d.Day + "</div>");
                foreach (var x in In(ev, d, d.AddDays(1))) sb.Append(Box(x, "margin:1px;"));
                sb.Append("</td>");
            }
            w.Write(Open(sb.Append("</tr></table>").ToString()));
        }
    }

    public class DayPilotNavigator : DayPilotBase
    {
        public string BoundDayPilotID { get; set; }
        public override DateTime VisibleStart => GridStart;
        public override DateTime VisibleEnd => GridEnd;
        public event EventHandler<VisibleRangeChangedEventArgs> VisibleRangeChanged;

        public override void RaisePostBackEvent(string arg)
        {
            if (!arg.StartsWith("VisibleRangeChanged|")) { base.RaisePostBackEvent(arg); return; }
            StartDate = U.D(arg.Substring(20));
            VisibleRangeChanged?.Invoke(this, new VisibleRangeChangedEventArgs { Start = VisibleStart, End = VisibleEnd });
        }

        protected override void Render(HtmlTextWriter w)
        {
            // Exactly one month is shown, while the library's navigator can show several through
            // ShowMonths.
            DateTime m = new DateTime(StartDate.Year, StartDate.Month, 1);
            var ev = Items;
            var bound = Find(BoundDayPilotID) as DayPilotBase;
            var sb = new StringBuilder("<table id=\"" + ClientID + "\" class=\"" + Css("navigator") + "\" style=\"border-collapse:collapse;font-size:smaller;text-align:center\"><tr><td>" +
                Link(Pb("VisibleRangeChanged|" + U.S(m.AddMonths(-1))), "&laquo;") + "</td><td colspan=\"5\">" + m.ToString("yyyy-MM") + "</td><td>" +
                Link(Pb("VisibleRangeChanged|" + U.S(m.AddMonths(1))), "&raquo;") + "</td>");
            for (int i = 0; i < 7; i++) sb.Append(i == 0 ? "</tr><tr>" : "").Append("<td>" + HttpUtility.HtmlEncode(CultureInfo.CurrentCulture.DateTimeFormat.GetShortestDayName(GridStart.AddDays(i).DayOfWeek)) + "</td>");
            for (DateTime d = GridStart; d < GridEnd; d = d.AddDays(1))
            {
                bool busy = In(ev, d, d.AddDays(1)).Any();
                sb.Append(d.DayOfWeek == GridStart.DayOfWeek ? "</tr><tr>" : "").Append("<td class=\"" + Css(busy ? "busy" : "day") + "\" style=\"padding:2px;" +
                    (d.Month != m.Month ? "color:#aaa;" : "") + (busy ? "font-weight:bold;background:#ffe08a;" : "") + (d == DateTime.Today ? "border:1px solid #c00;" : "") +
                    (bound == null ? "" : "cursor:pointer") + "\"" + On("onclick", bound?.Nav(d, d.AddDays(bound.Days))) + ">" + d.Day + "</td>");
            }
            w.Write(sb.Append("</tr></table>").ToString());
        }
    }
}
