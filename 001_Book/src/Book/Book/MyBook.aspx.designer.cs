namespace Book.Book
{

    public partial class MyBook
    {
        protected global::Book.UserControls.BookList BookList1;
    }
}
