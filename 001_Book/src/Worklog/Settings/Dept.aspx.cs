/*
 * Add, edit and delete form for one department node in a tree kept by DeptHelper. An id in the
 * query string switches to edit mode: that row's name, parent, note and order fill the form and
 * the delete button is shown. Without an id the page adds a new child and preselects the parent
 * last used in this session. The types query value is kept in hf_types and carried back to
 * deptmgr.aspx after each action.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace Worklog.Settings
{
    public class Dept : System.Web.UI.Page
    {
        protected HiddenField hf_types;
        protected TextBox catname;
        protected DropDownList parentname;
        protected TextBox note;
        protected TextBox orderid;
        protected Button add;
        protected Button del;
        protected Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Request.QueryString["types"] != null)
                {
                    // Kept in a hidden field so InsertDept receives the type on postback.
                    hf_types.Value = Request.QueryString["types"];
                }
                bool isedit = false;
                if (Request.QueryString["id"] != null)  //编辑状态
                {
                    isedit = true;
                }
                // The parent list must be bound before any FindByValue selection below.
                BindDropdownList();
                if (!isedit)
                {
                    add.Text = "添加部门";
                    if (Session["parentid"] != null)
                    {
                        try
                        {
                            // FindByValue returns null when the remembered parent is not listed,
                            // and the empty catch then leaves the default selection.
                            parentname.Items.FindByValue(Session["parentid"].ToString()).Selected = true;
                        }
                        catch { }
                    }

                }
                if (isedit)
                {
                    del.Visible = true;  //可以删除
                    add.Text = "更新类别";
                    // int.Parse throws on a non-numeric id before any field is filled.
                    DataRow dr = DeptHelper.GetDeptById(int.Parse(Request.QueryString["id"]));
                    catname.Text = dr["catname"].ToString();
                    string pid = dr["parentid"].ToString();
                    note.Text = dr["note"].ToString();
                    orderid.Text = dr["orderid"].ToString();
                    try
                    {
                        // A parent missing from the list is ignored the same way as in add mode.
                        parentname.Items.FindByValue(pid).Selected = true;
                    }
                    catch { }

                }
            }
        }

        //绑定下拉框
        protected void BindDropdownList()
        {
            DataTable source = DeptHelper.GetDept();
            DeptHelper.CreateLevelDropDown(parentname, source);
        }

        protected void btnAdd_Click(object sender, System.EventArgs e)
        {
            bool isedit = false;
            if (Request.QueryString["id"] != null)  //编辑状态
            {
                isedit = true;
            }
            string _catname = catname.Text;
            string _note = note.Text;
            // No selection maps to parent 0 and a blank order box to 0; other non-numeric order
            // text makes int.Parse throw below.
            string _parentid = parentname.SelectedItem == null ? "0" : parentname.SelectedItem.Value;
            string _orderid = (orderid.Text == "" ? "0" : orderid.Text);
            // Stored before the insert or update, so the next add form preselects the same parent.
            Session["parentid"] = _parentid;

            if (!isedit)
            {
                DeptHelper.InsertDept(int.Parse(_parentid), _catname, _note, int.Parse(_orderid), hf_types.Value);
                Helper.Result(this, "操作成功", "deptmgr.aspx?types=" + Request.QueryString["types"]);
            }
            else
            {
                // Updates always pass the literal dept as the type, while inserts pass hf_types.
                DeptHelper.UpdateDept(int.Parse(Request.QueryString["id"]), int.Parse(_parentid), _catname, _note, int.Parse(_orderid), "dept");
                Helper.Result(this, "操作成功", "deptmgr.aspx?types=" + Request.QueryString["types"]);
            }
        }

        protected void del_Click(object sender, EventArgs e)
        {
            if (Request.QueryString["id"] != null)
            {
                int cc = DeptHelper.GetDeptChildCount(int.Parse(Request.QueryString["id"]));
                // Deletion is refused while the node has children, so a subtree must be removed
                // from the leaves up.
                if (cc > 0)
                {
                    Helper.Result(this, "请先删除子类");
                    return;
                }
                DeptHelper.DelDeptById(int.Parse(Request.QueryString["id"]));
                // Cleared because the remembered parent may be the row just deleted.
                Session["parentid"] = null;
                Helper.Result(this, "操作成功", "deptmgr.aspx?types=" + Request.QueryString["types"]);
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            Response.Redirect("deptmgr.aspx?types=" + Request.QueryString["types"]);
        }
    }
}
