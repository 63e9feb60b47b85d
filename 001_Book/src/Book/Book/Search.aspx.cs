/*
 * Searches bookings by id, a user-name substring, ticked rooms and a date range. Page_Load fills
 * the room checklist on first load. On every postback Page_PreRender runs Bind, so Button3_Click
 * needs no code of its own. Bind adds a filter only for each filled field, and ItemDataBound turns
 * each row's process number into display text.
 */
namespace Book.Book
{
    using global::Book;
    using global::Book.BLL;
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Search : Page
    {
        protected Button Button3;
        protected CheckBoxList cbl_place;
        protected ListView ListView1;
        protected DataPager Pager;
        protected TextBox txt_id;
        protected HtmlInputText txt_enddate;
        protected HtmlInputText txt_startdate;
        protected TextBox username;

        protected void Bind()
        {
            string id = this.txt_id.Text.Trim();
            string user = this.username.Text.Trim();
            string places = "";
            // Ticked room ids are joined with commas, so ids 3 and 7 give "3,7"; int.Parse throws
            // if an item value is not a number.
            if (this.cbl_place.SelectedItem != null)
            {
                foreach (ListItem item in this.cbl_place.Items)
                {
                    if (item.Selected)
                    {
                        places = places + int.Parse(item.Value) + ",";
                    }
                }
                if (places.EndsWith(","))
                {
                    places = places.Substring(0, places.Length - 1);
                }
            }
            // The clause "1=1" lets every later filter begin with "and".
            string sql = "SELECT * FROM book_booklist where 1=1    ";
            if (string.IsNullOrEmpty(id))
            {
                sql = sql + " ";
            }
            else
            {
                int n;
                // The TryParse result is ignored, so an id that is not a number searches for id 0.
                int.TryParse(id, out n);
                sql = sql + " and id=" + n;
            }
            if (string.IsNullOrEmpty(user))
            {
                sql = sql + " ";
            }
            else
            {
                sql = sql + " and username like '%" + user.Replace("'", "''") + "%'";
            }
            if (string.IsNullOrEmpty(places))
            {
                sql = sql + " ";
            }
            else
            {
                sql = sql + " and roomid in (" + places + ") ";
            }
            DateTime from, to;
            // A date that does not parse adds no filter, and dates that do parse are rewritten in
            // a fixed format.
            if (!DateTime.TryParse(this.txt_startdate.Value, out from))
            {
                sql = sql + " ";
            }
            else
            {
                sql = sql + " and  begintime>='" + from.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            }
            if (!DateTime.TryParse(this.txt_enddate.Value, out to))
            {
                sql = sql + " ";
            }
            else
            {
                // The end date is inclusive: one day is added and endtime must fall before it, so
                // an end date D matches bookings that end before midnight at the start of D+1.
                sql = sql + " and  endtime< '" + to.AddDays(1.0).ToString("yyyy-MM-dd HH:mm:ss") + "'";
            }
            sql = sql + " order by id desc ";
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            this.ListView1.DataSource = ds;
            this.ListView1.DataBind();
        }

        public void Button3_Click(object sender, EventArgs e)
        {
        }

        protected void ListView1_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                DataRowView dataItem = (DataRowView) ((ListViewDataItem) e.Item).DataItem;
                Label lbl_process = e.Item.FindControl("lbl_process") as Label;
                string process = dataItem.Row["process"].ToString();
                // The stored process number is mapped to a BookProcess value, and its name is
                // formatted for display.
                lbl_process.Text = BookHelper.FormatEnum(EnumHelper.GetEnumbyNumber<BookProcess>(process).ToString());
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!base.Page.IsPostBack)
            {
                this.cbl_place.DataSource = CategoryHelper.GetCategoryBycattype("room");
                this.cbl_place.DataTextField = "catname";
                this.cbl_place.DataValueField = "id";
                this.cbl_place.DataBind();
            }
        }

        /// <summary>
        /// PreRender runs after any postback event handler, so the list is built from the form
        /// values as they were posted.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (base.Page.IsPostBack)
            {
                this.Bind();
            }
        }
    }
}
