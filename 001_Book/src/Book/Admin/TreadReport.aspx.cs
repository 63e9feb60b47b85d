/*
 * Charts how many bookings share each distinct begintime, optionally limited by start and end
 * bounds typed by the user. Bind runs on every load, including postbacks, so the filter button
 * only has to cause a postback. Rows stream from a data reader into the chart, and then the radio
 * list chooses column or line style.
 */
using System;
using System.Collections.Generic;
using Book.BLL;
using DNHelper;
using DotnetControl;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
namespace Book.Admin
{
    public partial class TreadReport : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Bind();
        }
        public void Bind()
        {
            // "where 1=1" lets each optional filter be appended as " and ..." without tracking
            // whether it is the first condition.
            string sql = @" select begintime,count(begintime) as count from  book_booklist   where  1=1 ";
            List<SqlParameter> parameters = new List<SqlParameter>();
            if (txt_start.Text != "")
            {
                sql += " and begintime>=@start ";
                // The bounds are passed as text parameters, so the database converts them to the
                // column's type.
                parameters.Add(new SqlParameter("@start", txt_start.Text));
            }
            if (txt_end.Text != "")
            {
                sql += " and  begintime<=@end ";
                parameters.Add(new SqlParameter("@end", txt_end.Text));
            }
            // Grouping on the raw begintime gives one chart point per distinct value, with its
            // booking count.
            sql += " group by begintime ";

        SqlDataReader reader =    DBHelper.Instance.ExeDataReader(sql, parameters.ToArray());


        // The same reader supplies both the X column and the Y column.
        Chart1.Series["Series1"].Points.DataBindXY(reader, "begintime", reader, "count");

            // Any value other than "column" or "line" leaves the series type as it was set on the
            // chart.
            switch (rbl_charttype.SelectedItem.Value)
            {
                case "column":
                    Chart1.Series["Series1"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Column;
                    break;
                case "line":
                    Chart1.Series["Series1"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Line;
                    break;
            }
            // Closed only after DataBindXY has read every row into points.
            reader.Close();
        }
}
}
