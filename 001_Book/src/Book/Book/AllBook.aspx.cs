/*
 * Shows the shared booking list control with its uid set to 0 on every load.
 */
namespace Book.Book
{
    using System;
    using System.Web.UI;

    public class AllBook : Page
    {
        protected UserControls.BookList BookList1;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.BookList1.uid = 0;
        }
    }
}
