/*
 * Charts how many booking rows each room category has, optionally limited to a range of booking
 * start times. Page_Load calls Bind on every request. Bind builds a grouped count query from the
 * two date boxes and binds the reader's catname and count columns to Series1. It then sets the
 * chart type from the radio list.
 */
namespace Book.Admin
{
    using Book;
    using System;
    using System.Data.SqlClient;
    using System.Web.UI;
    using System.Web.UI.DataVisualization.Charting;
    using System.Web.UI.WebControls;

    public class UseReport : Page
    {
        protected Chart Chart1;
        protected Button Button2;
        protected RadioButtonList rbl_charttype;
        protected TextBox txt_end;
        protected TextBox txt_start;

        public void Bind()
        {
            string commandText = " select book_categories.catname,count(*) as count from book_categories left join book_booklist on book_categories.id=book_booklist.roomid where cattype='room' ";
            if (this.txt_start.Text != "")
            {
                // Single quotes are doubled so the typed text stays inside one SQL string literal;
                // the text is otherwise sent as typed and compared against begintime.
                commandText = commandText + " and begintime>='" + this.txt_start.Text.Replace("'", "''") + "' ";
            }
            if (this.txt_end.Text != "")
            {
                commandText = commandText + " and  begintime<='" + this.txt_end.Text.Replace("'", "''") + "' ";
            }
            commandText = commandText + " group by catname";
            SqlDataReader reader = DBHelper.Instance.ExeDataReader(commandText);
            try
            {
                // The same reader is passed for both X and Y, and DataBindXY reads both columns in
                // one pass.
                this.Chart1.Series["Series1"].Points.DataBindXY(reader, "catname", reader, "count");
                string charttype = this.rbl_charttype.SelectedItem.Value;
                switch (charttype)
                {
                    case "column":
                        this.Chart1.Series["Series1"].ChartType = SeriesChartType.Column;
                        break;
                    case "pie":
                        this.Chart1.Series["Series1"].ChartType = SeriesChartType.Pie;
                        // In pie mode each slice is labelled with its percentage, and the legend
                        // shows the category name.
                        this.Chart1.Series[0].Label = "#PERCENT";
                        this.Chart1.Series[0].LegendText = "#AXISLABEL";
                        break;
                    case "line":
                        this.Chart1.Series["Series1"].ChartType = SeriesChartType.Line;
                        break;
                }
            }
            finally
            {
                // The reader is closed in finally even when binding or the chart type switch
                // throws.
                reader.Close();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Bind();
        }
    }
}
