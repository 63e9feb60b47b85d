/*
 * Shows the current user's bookings one page at a time: on first load it fetches them by user id
 * and hands the data set, pager and list to Helper.PagedList.
 */
namespace Book.Book
{
    using global::Book;
    using global::Book.BLL;
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class MeetingInfo : Page
    {
        protected SiteUtils.CollectionPager cp;
        protected DataList ds_booklist;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!base.Page.IsPostBack)
            {
                DataSet ds = Booklisthelper.GetBooklistByUid(UserHelper.GetUserId);
                Helper.PagedList(this.cp, this.ds_booklist, ds);
            }
        }
    }
}
