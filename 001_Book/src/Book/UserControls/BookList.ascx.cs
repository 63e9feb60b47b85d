/*
 * User control that lists booking rows. At PreRender it picks a user id, 0 for members of
 * BookConst.AutidRole and the current user's id otherwise, then binds
 * Booklisthelper.GetBooklistByUid to the ListView. For each data row, the process code is turned
 * into a BookProcess value and formatted into lbl_process.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
namespace Book.UserControls
{
    public partial class BookList : System.Web.UI.UserControl
    {
        protected ListView lv_lists;
        protected DataPager DataPager1;

        /// <summary>
        /// Public, but overwritten at every PreRender, so a value set earlier by the host page is
        /// replaced.
        /// </summary>
        public int uid = 0;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Binding in PreRender runs after postback events on every request, so the list reflects
        /// changes those events made.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            this.uid = UserHelper.GetUserId;
            if (UserHelper.IsInAnyRoles(BookConst.AutidRole))
            {
                this.uid = 0;
            }
            Bind();
        }

        public void Bind() {
           
            this.lv_lists.DataSource = BLL.Booklisthelper.GetBooklistByUid(this.uid);
            this.lv_lists.DataBind();
        }
       
        protected void lv_lists_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                ListViewDataItem dataItem = (ListViewDataItem)e.Item;
                DataRowView drv = (DataRowView)dataItem.DataItem;

                Label lbl_process = e.Item.FindControl("lbl_process") as Label;

                // The process column is read as text and mapped to a BookProcess value before
                // formatting.
                string process = drv.Row["process"].ToString();
                lbl_process.Text = BLL.BookHelper.FormatEnum(EnumHelper.GetEnumbyNumber<BookProcess>(process).ToString());
            }
        }
    }
}
