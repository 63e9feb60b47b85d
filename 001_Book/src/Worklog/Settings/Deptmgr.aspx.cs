/*
 * Builds the department tree on the first request only. DeptHelper.GetDept loads the rows, and
 * CreateTreeViewRecursive fills TreeView1 starting from parent 0, with dept.aspx passed as the
 * page argument.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.Adapters;
namespace Worklog.Settings
{
    public partial class Deptmgr : System.Web.UI.Page
    {
        protected Label back;
        protected TreeView TreeView1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                DataTable dt = DeptHelper.GetDept();
                DeptHelper.CreateTreeViewRecursive(TreeView1, dt, 0, "dept.aspx");
            }
        }
    }
}
