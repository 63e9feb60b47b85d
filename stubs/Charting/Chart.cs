// Stand-in for the ASP.NET Chart control (System.Web.DataVisualization): renders each series as inline SVG
// (Column = bars, Line = polyline, Pie = slices with legend); Label "#PERCENT" and LegendText "#AXISLABEL" are understood.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web.UI.WebControls;

namespace System.Web.UI.DataVisualization.Charting
{
    /// <summary>
    /// Only three chart types exist here; the library's enum has many more, such as Bar, Area and
    /// Point.
    /// </summary>
    public enum SeriesChartType { Column, Line, Pie }

    public class DataPoint
    {
        public string AxisLabel { get; set; }
        /// <summary>
        /// A point carries a single Y value here, whereas the library's DataPoint keeps its Y
        /// values in the YValues array.
        /// </summary>
        public double YValue { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        static object Get(object o, string f)
        {
            if (string.IsNullOrEmpty(f)) return o;
            IDataRecord r = o as IDataRecord;
            return r != null ? r[f] : DataBinder.GetPropertyValue(o, f);
        }

        static string Text(object x)
        {
            if (!(x is DateTime)) return Convert.ToString(x);
            DateTime d = (DateTime)x;
            return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm");
        }

        static double Num(object y) { return y == null || y is DBNull ? 0 : Convert.ToDouble(y, CultureInfo.InvariantCulture); }

        public void DataBindXY(IEnumerable xValue, string xField, IEnumerable yValue, string yField)
        {
            Clear();
            if (ReferenceEquals(xValue, yValue))
            {
                foreach (object o in xValue) Add(new DataPoint { AxisLabel = Text(Get(o, xField)), YValue = Num(Get(o, yField)) });
                return;
            }
            List<string> xs = new List<string>();
            foreach (object o in xValue) xs.Add(Text(Get(o, xField)));
            int i = 0;
            foreach (object o in yValue) Add(new DataPoint { AxisLabel = i < xs.Count ? xs[i++] : "", YValue = Num(Get(o, yField)) });
        }
    }

    public class Series
    {
        readonly DataPointCollection points = new DataPointCollection();
        public string Name { get; set; }
        public SeriesChartType ChartType { get; set; }
        public string Label { get; set; }
        public string LegendText { get; set; }
        public DataPointCollection Points { get { return points; } }
    }

    public class SeriesCollection : Collection<Series>
    {
        public Series this[string name]
        {
            get { foreach (Series s in this) if (s.Name == name) return s; throw new ArgumentException("No series " + name); }
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class Chart : WebControl
    {
        static readonly string[] Colors = { "#4572a7", "#aa4643", "#89a54e", "#80699b", "#3d96ae", "#db843d", "#92a8cd", "#a47d7c" };
        readonly SeriesCollection series = new SeriesCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public SeriesCollection Series { get { return series; } }

        static string F(double d) { return d.ToString("0.##", CultureInfo.InvariantCulture); }
        static string E(string s) { return HttpUtility.HtmlEncode(s); }

        static string T(double x, double y, string s, string anchor = "middle")
        {
            return "<text x=\"" + F(x) + "\" y=\"" + F(y) + "\" text-anchor=\"" + anchor + "\">" + E(s) + "</text>";
        }

        /// <summary>
        /// Writes inline markup straight into the page, whereas the library's control by default
        /// writes an img tag pointing at a picture it generates on the server.
        /// </summary>
        protected override void Render(HtmlTextWriter w)
        {
            double W = Width.IsEmpty ? 300 : Width.Value, H = Height.IsEmpty ? 300 : Height.Value;
            w.Write("<div id=\"" + ClientID + "\">");
            foreach (Series s in series)
            {
                StringBuilder b = new StringBuilder("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"" + F(W) + "\" height=\"" + F(H) + "\" font-family=\"sans-serif\" font-size=\"11\">");
                int n = s.Points.Count;
                if (s.ChartType == SeriesChartType.Pie)
                {
                    double total = 0, a = 0, r = Math.Min(W * 0.6, H) / 2 - 10, cx = r + 10, cy = H / 2;
                    foreach (DataPoint p in s.Points) total += Math.Max(p.YValue, 0);
                    for (int i = 0; i < n && total > 0; i++)
                    {
                        DataPoint p = s.Points[i];
                        double v = Math.Max(p.YValue, 0), a2 = a + v / total * 2 * Math.PI, m = (a + a2) / 2;
                        string c = Colors[i % Colors.Length];
                        b.Append(v >= total ? "<circle cx=\"" + F(cx) + "\" cy=\"" + F(cy) + "\" r=\"" + F(r) + "\" fill=\"" + c + "\"/>"
                            : "<path d=\"M" + F(cx) + " " + F(cy) + " L" + F(cx + r * Math.Sin(a)) + " " + F(cy - r * Math.Cos(a)) + " A" + F(r) + " " + F(r) + " 0 "
                            + (a2 - a > Math.PI ? 1 : 0) + " 1 " + F(cx + r * Math.Sin(a2)) + " " + F(cy - r * Math.Cos(a2)) + " Z\" fill=\"" + c + "\" stroke=\"#fff\"/>");
                        if (v > 0)
                            b.Append(T(cx + r * 0.65 * Math.Sin(m), cy - r * 0.65 * Math.Cos(m) + 4, s.Label == "#PERCENT" ? F(v / total * 100) + "%"
                                : string.IsNullOrEmpty(s.Label) ? F(p.YValue) : s.Label));
                        double ly = 20 + i * 16;
                        b.Append("<rect x=\"" + F(2 * r + 30) + "\" y=\"" + F(ly - 9) + "\" width=\"10\" height=\"10\" fill=\"" + c + "\"/>"
                            + T(2 * r + 45, ly, string.IsNullOrEmpty(s.LegendText) || s.LegendText == "#AXISLABEL" ? p.AxisLabel : s.LegendText, "start"));
                        a = a2;
                    }
                }
                else
                {
                    double max = 0, l = 40, top = 20, pw = W - l - 10, ph = H - top - 40, step = n == 0 ? 0 : pw / n;
                    foreach (DataPoint p in s.Points) max = Math.Max(max, p.YValue);
                    if (max <= 0) max = 1;
                    b.Append("<path d=\"M" + F(l) + " " + F(top) + " V" + F(top + ph) + " H" + F(l + pw) + "\" fill=\"none\" stroke=\"#000\"/>"
                        + T(l - 4, top + 4, F(max), "end") + T(l - 4, top + ph + 4, "0", "end"));
                    StringBuilder line = new StringBuilder();
                    int at = b.Length;
                    for (int i = 0; i < n; i++)
                    {
                        DataPoint p = s.Points[i];
                        double x = l + step * (i + 0.5), h = Math.Max(p.YValue, 0) / max * ph, y = top + ph - h;
                        if (s.ChartType == SeriesChartType.Column)
                            b.Append("<rect x=\"" + F(x - step * 0.3) + "\" y=\"" + F(y) + "\" width=\"" + F(step * 0.6) + "\" height=\"" + F(h) + "\" fill=\"" + Colors[0] + "\"/>");
                        else
                        {
                            line.Append(F(x) + "," + F(y) + " ");
                            b.Append("<circle cx=\"" + F(x) + "\" cy=\"" + F(y) + "\" r=\"3\" fill=\"" + Colors[0] + "\"/>");
                        }
                        b.Append(T(x, y - 4, F(p.YValue)) + T(x, top + ph + 16, p.AxisLabel));
                    }
                    if (line.Length > 0) b.Insert(at, "<polyline points=\"" + line.ToString().TrimEnd() + "\" fill=\"none\" stroke=\"" + Colors[0] + "\" stroke-width=\"2\"/>");
                }
                w.Write(b.Append("</svg>").ToString());
            }
            w.Write("</div>");
        }
    }
}
