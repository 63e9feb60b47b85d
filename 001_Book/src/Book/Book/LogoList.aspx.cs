/*
 * Lists every row of the logos table in a repeater and rebinds it on every request, postbacks
 * included.
 */
namespace Book.Book
{
    using global::Book;
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class LogoList : Page
    {
        protected HtmlForm form1;
        protected Repeater Repeater1;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Repeater1.DataSource = DBHelper.Instance.ExeDataSet(" select * from logos ");
            this.Repeater1.DataBind();
        }
    }
}
