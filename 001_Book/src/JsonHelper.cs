/*
 * Converts between objects, JSON text and DataTables. JsonSer and JsonDeserialize use
 * DataContractJsonSerializer with UTF-8, so types must be ones that serializer handles.
 * JsonToDataTable parses a flat, single-array JSON text with regular expressions and string
 * splits. DateTableToJson writes a DataTable as an array of objects whose values are all strings.
 */
using System;
using System.Linq;
using System.Web;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Data;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Json;



/// <summary>
///JsonHelper 用于JSON序列化和反序列化
///</summary>
public class JsonHelper
{
    /// <summary>
    /// 对象序列化
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="t">对象</param>
    /// <returns>json字符串</returns>
    public static string JsonSer<T>(T t)
    {
        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
        MemoryStream ms = new MemoryStream();
        serializer.WriteObject(ms, t);
        // The stream's whole content is decoded as UTF-8 text.
        string jsonString = Encoding.UTF8.GetString(ms.ToArray());
        ms.Close();
        return jsonString;
    }

    /// <summary>
    /// 对象反序列化
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="jsonString">json字符串</param>
    /// <returns>对象</returns>
    public static T JsonDeserialize<T>(string jsonString)
    {
        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
        MemoryStream mStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
        T obj = (T)serializer.ReadObject(mStream);
        return obj;
    }
    /// <summary>
    /// Json字符串转Datable
    /// </summary>
    /// <param name="strJson"></param>
    /// <returns></returns>
    public static DataTable JsonToDataTable(string strJson)
    {
        // The table name is the text between the first '{' and a following ':[' with no colon
        // between them, quotes included. For example, {"rows":[...]} gives "rows" together with
        // its quotes.
        Regex reg = new Regex(@"(?<={)[^:]+(?=:\[)", RegexOptions.IgnoreCase);
        string TableName = reg.Match(strJson).Value;
        DataTable dt = null;

        // Only the part between the first '[' and the next ']' is used, so a value containing ']'
        // cuts the array short.
        strJson = strJson.Substring(strJson.IndexOf("[") + 1);
        strJson = strJson.Substring(0, strJson.IndexOf("]"));

        // Each {...} without nested braces becomes one row, e.g.
        // {"a":"1","b":"x"},{"a":"2","b":"y"} gives two rows with columns a and b. If nothing
        // matches, dt stays null and null is returned.
        reg = new Regex(@"(?<={)[^}]+(?=})");
        MatchCollection mc = reg.Matches(strJson);

        for (int i = 0; i < mc.Count; i++)
        {
            string strRow = mc[i].Value;
            string[] strRows = strRow.Split(',');

            //创建表
            if (dt == null)
            {
                // Columns come from the first row's keys only. Later rows are filled by position,
                // so they need the same keys in the same order.
                dt = new DataTable();
                dt.TableName = TableName;
                foreach (string str in strRows)
                {
                    DataColumn dc = new DataColumn();
                    string[] strCell = str.Split(':');
                    dc.ColumnName = strCell[0].Trim().Replace("\"", "");
                    dt.Columns.Add(dc);
                }
                dt.AcceptChanges();
            }
            //增加内容
            DataRow dr = dt.NewRow();
            for (int r = 0; r < strRows.Length; r++)
            {
                // Values are split on ASCII ',' and ':', so they must not contain either.
                // Full-width ， and ： in a value are turned into ASCII after the split, and double
                // quotes are removed.
                dr[r] = strRows[r].Split(':')[1].Trim().Replace("，", ",").Replace("：", ":").Replace("\"", "");
            }
            dt.Rows.Add(dr);
            dt.AcceptChanges();
        }

        return dt;
    }
    /// <summary>  
    /// 将Datable转化为Json格式字符串  
    /// </summary>  
    /// <param name="tb"></param>  
    /// <returns></returns>  
    public static string DateTableToJson(DataTable tb)
    {
        // A null or empty table gives an empty string, not [].
        if (tb == null || tb.Rows.Count == 0)  //判断gridview绑定的数据库是否存在并有数据  
        {
            return "";
        }
        string TableName = "table";
        StringBuilder sb = new StringBuilder();
        sb.Append("[");
        System.Collections.Hashtable hs = new System.Collections.Hashtable();
        for (int i = 0; i < tb.Columns.Count; i++)                                //这段代码用于把datable里的值构造成一个类似数组的表类型代码  
        {
            // Maps each column index to its trimmed name, used as the key of each pair.
            hs.Add(i, tb.Columns[i].ColumnName.Trim());
        }
        for (int i = 0; i < tb.Rows.Count; i++)                            //这里用于对所有数据库绑定的值获取并处理为json格式的代码  
        {
            if (i != 0)
            {
                sb.Append(",");
            }
            sb.Append("{");
            for (int j = 0; j < tb.Columns.Count; j++)
            {
                // Every value is written as a string. Double quotes become single quotes first,
                // then JavaScriptStringEncode escapes the rest, so a cell A"B becomes "A'B".
                sb.Append("\"" + hs[j].ToString() + "\":\"" + HttpUtility.JavaScriptStringEncode(tb.Rows[i][j].ToString().Replace("\"", "'")) + "\",");
            }
            // Each object also gets an index key holding the 1-based row number, e.g. "1" for the
            // first row.
            sb.Append("\"index\": \"" + (i + 1).ToString() + "\"");
            sb.Append("}");
        }
        sb.Append("]");                                                       //转json代码  
        return sb.ToString();
    }
}
