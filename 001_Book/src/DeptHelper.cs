/*
 * Reads and writes department rows in book_dept and turns one loaded table into UI lists. A page
 * loads the rows once with GetDept. CreateLevelDropDown or CreateTreeViewRecursive then walks that
 * in-memory table by parentid, recursing from 0 or from a given parent, so each row appears under
 * its parent. Both walks need parentid to form a tree: a row that is its own ancestor would
 * recurse until the stack overflows.
 */
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

/// <summary>
/// The department tree in book_dept; a parentid of 0 is the top level.
/// </summary>
public class DeptHelper
{
    public static DataTable GetDept()
    {
        return DBHelper.Instance.ExeDataSet("select * from book_dept order by orderid,id").Tables[0];
    }

    public static DataRow GetDeptById(int id)
    {
        // Rows[0] throws IndexOutOfRangeException when no row has that id.
        return DBHelper.Instance.ExeDataSet("select * from book_dept where id=@id", new SqlParameter[] { new SqlParameter("@id", id) }).Tables[0].Rows[0];
    }

    public static int GetDeptChildCount(int id)
    {
        // Only direct children are counted, not deeper levels.
        return int.Parse(DBHelper.Instance.ExeScalar("select count(*) from book_dept where parentid=@id", new SqlParameter[] { new SqlParameter("@id", id) }).ToString());
    }

    public static void InsertDept(int parentid, string catname, string note, int orderid, string types)
    {
        // A null types is stored as "".
        SqlParameter[] paras = { new SqlParameter("@parentid", parentid), new SqlParameter("@catname", catname),
            new SqlParameter("@note", note), new SqlParameter("@orderid", orderid), new SqlParameter("@types", types ?? "") };
        DBHelper.Instance.ExeNonquery("insert into book_dept(parentid,catname,note,orderid,types) values(@parentid,@catname,@note,@orderid,@types)", paras);
    }

    public static void UpdateDept(int id, int parentid, string catname, string note, int orderid, string types)
    {
        SqlParameter[] paras = { new SqlParameter("@id", id), new SqlParameter("@parentid", parentid), new SqlParameter("@catname", catname),
            new SqlParameter("@note", note), new SqlParameter("@orderid", orderid), new SqlParameter("@types", types) };
        DBHelper.Instance.ExeNonquery("update book_dept set parentid=@parentid,catname=@catname,note=@note,orderid=@orderid,types=@types where id=@id", paras);
    }

    public static void DelDeptById(int id)
    {
        // Only this row is deleted. Rows that name it as their parentid keep that value.
        DBHelper.Instance.ExeNonquery("delete from book_dept where id=@id", new SqlParameter[] { new SqlParameter("@id", id) });
    }

    /// <summary>
    /// Lists the top level item (value 0), then every department under its parent, indented by level.
    /// </summary>
    public static void CreateLevelDropDown(DropDownList ddl, DataTable dt)
    {
        ddl.Items.Clear();
        ddl.Items.Add(new ListItem("顶级", "0"));
        AddLevel(ddl, dt, 0, "├");
    }

    private static void AddLevel(DropDownList ddl, DataTable dt, int parentid, string prefix)
    {
        // parentid is an int, so the filter text reads, for example, "parentid=3". (int)dr["id"]
        // requires the id column to hold Int32 values.
        foreach (DataRow dr in dt.Select("parentid=" + parentid))
        {
            ddl.Items.Add(new ListItem(prefix + dr["catname"], dr["id"].ToString()));
            AddLevel(ddl, dt, (int)dr["id"], "　" + prefix);
        }
    }

    /// <summary>
    /// Adds the departments under parentid as nodes linking to url?id=...
    /// </summary>
    public static void CreateTreeViewRecursive(TreeView tv, DataTable dt, int parentid, string url)
    {
        AddNodes(tv.Nodes, dt, parentid, url);
    }

    private static void AddNodes(TreeNodeCollection nodes, DataTable dt, int parentid, string url)
    {
        foreach (DataRow dr in dt.Select("parentid=" + parentid))
        {
            TreeNode node = new TreeNode(dr["catname"].ToString(), dr["id"].ToString());
            // For url "dept.aspx", id 3 and types "x", the link is "dept.aspx?id=3&types=x".
            node.NavigateUrl = url + "?id=" + dr["id"] + "&types=" + dr["types"];
            nodes.Add(node);
            AddNodes(node.ChildNodes, dt, (int)dr["id"], url);
        }
    }
}
