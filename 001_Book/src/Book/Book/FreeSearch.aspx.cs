/*
 * Searches for meeting rooms that are free on one date between two chosen hours, filtered by
 * equipment flags, minimum capacity and selected room categories. Page_Load reads the equipment
 * labels from RoomProperty.xml on every request, and on first load it fills the form controls.
 * Button3_Click builds a room query from the checked filters, then sends one overlap-count query
 * per room in a single batch and pairs each result table with its room by position. The resulting
 * RoomInfo list is bound to gv_list, and GetUrl turns each count into a busy marker or a booking
 * link.
 */
namespace Book.Book
{
    using global::Book.BLL;
    using System;
    using System.Collections;
    using System.Data;
    using System.Web.UI.WebControls;

    /// <summary>
    /// 查询空闲会议室(快速预约)
    /// </summary>
    public class FreeSearch : System.Web.UI.Page
    {
        protected TextBox txt_startdate;
        protected DropDownList ddl_starttime;
        protected DropDownList ddl_endtime;
        protected CheckBox cb_hasprojector;
        protected CheckBox cb_haspc;
        protected CheckBox cb_hastc;
        protected CheckBox cb_hasvtc;
        protected CheckBox cb_prev1;
        protected CheckBox cb_prev2;
        protected Label lbl_num;
        protected TextBox txt_num;
        protected CheckBoxList cbl_place;
        protected Button Button3;
        protected GridView gv_list;

        /// <summary>
        /// These labels are filled on every request, postbacks included, so Button3_Click, which
        /// runs after Page_Load, can use them to build the room descriptions.
        /// </summary>
        public string projectorhead = "";
        public string pchead = "";
        public string tchead = "";
        public string vtchead = "";
        public string numhead = "";
        public string prev1 = "";
        public string prev2 = "";

        /// <summary>
        /// 页面输入数据提交到DataGrid显示查询出来的结果
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //更改可用的文本
            DataTable xmltb = Helper.ReadConfigXml("~/app_data/RoomProperty.xml");
            projectorhead = Helper.ReadConfigValue(xmltb, "hasproject").ToString();
            pchead = Helper.ReadConfigValue(xmltb, "haspc").ToString();
            tchead = Helper.ReadConfigValue(xmltb, "hastc").ToString();
            vtchead = Helper.ReadConfigValue(xmltb, "hasvtc").ToString();
            numhead = Helper.ReadConfigValue(xmltb, "num").ToString();
            prev1 = Helper.ReadConfigValue(xmltb, "prev1").ToString();
            prev2 = Helper.ReadConfigValue(xmltb, "prev2").ToString();

            //页面初始化
            if (!this.Page.IsPostBack)
            {
                //初始化日期和时间
                txt_startdate.Text = DateTime.Today.ToString("yyyy-MM-dd");
                cb_hasprojector.Text = projectorhead;
                cb_haspc.Text = pchead;
                cb_hastc.Text = tchead;
                cb_hasvtc.Text = vtchead;
                lbl_num.Text = numhead;
                cb_prev1.Text = prev1;
                cb_prev2.Text = prev2;

                Helper.FillTimes(ddl_starttime);
                Helper.FillTimes(ddl_endtime);

                //设当前时间
                try
                {
                    // If no item has this text, FindByText returns null and setting Selected
                    // throws. The empty catch then keeps the list's default selection.
                    ddl_starttime.Items.FindByText(DateTime.Now.ToString("HH") + ":00").Selected = true;
                    ddl_endtime.Items.FindByText(DateTime.Now.AddHours(1).ToString("HH") + ":00").Selected = true;
                }
                catch
                {
                }

                //填充区域类型
                cbl_place.DataSource = CategoryHelper.GetCategoryBycattype("room");
                cbl_place.DataTextField = "catname";
                cbl_place.DataValueField = "id";
                cbl_place.DataBind();
            }
        }

        /// <summary>
        /// 点击“查询空会议室”后出现的处理结果
        /// </summary>
        protected void Button3_Click(object sender, EventArgs e)
        {
            //附加条件
            string projector = this.cb_hasprojector.Checked ? "1" : "0";
            string pc = this.cb_haspc.Checked ? "1" : "0";
            string tc = this.cb_hastc.Checked ? "1" : "0";
            string vtc = this.cb_hasvtc.Checked ? "1" : "0";
            string num = txt_num.Text;
            // This stays empty when no category is checked, and then no category filter is added
            // to the query.
            string area = "";
            string prev1 = this.cb_prev1.Checked ? "1" : "0";
            string prev2 = this.cb_prev2.Checked ? "1" : "0";

            //时间条件
            DateTime startDate = DateTime.Parse(txt_startdate.Text + " " + ddl_starttime.SelectedItem.Value);
            DateTime endDate = DateTime.Parse(txt_startdate.Text + " " + ddl_endtime.SelectedItem.Value);

            //区域条件
            if (cbl_place.SelectedItem != null)
            {
                foreach (ListItem item in cbl_place.Items)
                {
                    int placeId;
                    // Non-numeric values are skipped. Checking ids 3 and 7 gives "3,7,", which the
                    // trim below turns into "3,7".
                    if (item.Selected && int.TryParse(item.Value, out placeId)) area += placeId + ",";
                }
                if (area.EndsWith(","))
                {
                    area = area.Substring(0, area.Length - 1);
                }
            }

            // "where 1=1" lets every later filter be appended as " and ...", whichever filters are
            // present.
            string sql = " select * from book_categories   where 1=1 ";
            if (projector == "1")
            {
                sql += "  and hasprojector=1 ";
            }
            if (pc == "1")
            {
                sql += "  and haspc=1 ";
            }
            if (tc == "1")
            {
                sql += "  and hastc=1 ";
            }
            if (vtc == "1")
            {
                sql += "  and hasvtc=1 ";
            }
            if (prev1 == "1")
            {
                sql += "  and prev1=1 ";
            }
            if (prev2 == "1")
            {
                sql += "  and prev2=1 ";
            }
            int minNum;
            // A blank or non-numeric capacity adds no capacity filter.
            if (num != "" && int.TryParse(num, out minNum))
            {
                sql += " and num>=" + minNum + " ";
            }
            if (string.IsNullOrEmpty(area))
            {
                sql += " ";
            }
            else
            {
                sql += " and id in (" + area + ") ";
            }

            MOService mos = new MOService();
            string sqlm = "";
            DataSet dsroom = DBHelper.Instance.ExeDataSet(sql);
            int count = dsroom.Tables[0].Rows.Count;
            foreach (DataRow dr in dsroom.Tables[0].Rows)
            {
                // This counts bookings that overlap the requested span. Bookings that only touch
                // its edges are excluded. For a 9:00–10:00 request, a booking from 10:00 to 11:00
                // has begintime >= endDate, so it is not counted.
                sqlm += @" select count(*) from book_booklist where roomid=" + dr["id"].ToString() + "    and  (NOT (([endtime] <= '" + startDate + "') OR ([begintime] >= '" + endDate + "')))";
            }
            DataSet dscount = new DataSet();
            // When no room matches, sqlm stays empty and no batch is run. The loop below also runs
            // zero times, so the empty dscount is never read.
            if (sqlm != "")
            {
                dscount = DBHelper.Instance.ExeDataSet(sqlm);
            }
            ArrayList list = new ArrayList();
            for (int n = 0; (n < count); n = (n + 1))
            {
                DataRow dr = dsroom.Tables[0].Rows[n];
                // The leading space separates the labels from the room name. For example, with a
                // projector, a PC and num 12 this becomes " projector,pc,capacity12", using the
                // configured labels.
                string asset = " ";
                if (dr["hasprojector"].ToString() == "1")
                {
                    asset = (asset + (projectorhead + ","));
                }
                if (dr["haspc"].ToString() == "1")
                {
                    asset = (asset + (pchead + ","));
                }
                if (dr["hastc"].ToString() == "1")
                {
                    asset = (asset + (tchead + ","));
                }
                if (dr["hasvtc"].ToString() == "1")
                {
                    asset = (asset + (vtchead + ","));
                }
                asset = (asset + (numhead + dr["num"]));
                RoomInfo info = new RoomInfo();
                info.roomid = dr["id"].ToString();
                info.roomname = dr["catname"].ToString() + asset;
                // Table n holds the count for row n because the batch adds one query per room in
                // row order. That order must match for the counts to line up with their rooms.
                info.count = int.Parse(dscount.Tables[n].Rows[0][0].ToString());
                list.Add(info);
            }
            if (list.Count > 0)
            {
                gv_list.DataSource = list;
                gv_list.DataBind();
            }
            else
            {
                // Binding null clears any earlier result from the grid.
                gv_list.DataSource = null;
                gv_list.DataBind();
            }
        }

        /// <summary>
        /// 返回相应地址
        /// </summary>
        /// <param name="_count">已有预定数</param>
        /// <param name="_roomid">会议室id</param>
        public string GetUrl(object _count, object _roomid)
        {
            // Both arguments must parse as integers, or int.Parse throws.
            int _count1 = int.Parse(_count.ToString());
            int _roomid1 = int.Parse(_roomid.ToString());
            if (_count1 > 0)
            {
                return "<font color=red>使用中Busy</font>";
            }
            else
            {
                string url = "";
                string st_date = txt_startdate.Text;
                string st_from = ddl_starttime.SelectedItem.Value;
                string st_to = ddl_endtime.SelectedItem.Value;
                // The link carries the page's current date and time selections plus the room id,
                // with the date and time values URL-encoded.
                url = "addbook.aspx?date=" + Server.UrlEncode(st_date) + "&from=" + Server.UrlEncode(st_from) + "&to=" + Server.UrlEncode(st_to) + "&roomid=" + _roomid1;
                return "<font color=green>空闲中Free " + " <a href=" + url + ">快速预定</a>";
            }
        }
    }
}
