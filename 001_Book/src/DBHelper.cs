/*
 * Each call builds a command on a new SqlConnection from the cached connection string, runs it and
 * disposes of both. ExeDataReader is the exception: it hands the open connection over to the
 * reader it returns. The single Instance has no state of its own, and the only shared value is the
 * static connection string.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Runs SQL against the database named by the connection string "connectionstring".
/// </summary>
public class DBHelper
{
    public static readonly DBHelper Instance = new DBHelper();

    private static string connectionString;

    /// <summary>
    /// Read once from the configuration.
    /// </summary>
    public static string ConnectionString
    {
        get
        {
            // The string is read on first use and kept for the life of the process. Concurrent
            // first reads may each load it, with the same result.
            if (connectionString == null)
            {
                connectionString = ConfigurationManager.ConnectionStrings["connectionstring"].ConnectionString;
            }
            return connectionString;
        }
    }

    private static SqlCommand CreateCommand(string sql, SqlParameter[] parameters)
    {
        // Every command gets a connection of its own, which is closed by whoever disposes of or
        // closes the command.
        SqlCommand cmd = new SqlCommand(sql, new SqlConnection(ConnectionString));
        if (parameters != null)
        {
            cmd.Parameters.AddRange(parameters);
        }
        return cmd;
    }

    public DataSet ExeDataSet(string sql)
    {
        return ExeDataSet(sql, null);
    }

    public DataSet ExeDataSet(string sql, SqlParameter[] parameters)
    {
        using (SqlCommand cmd = CreateCommand(sql, parameters))
        using (cmd.Connection)
        {
            DataSet ds = new DataSet();
            // Fill opens and closes the closed connection itself, so no Open is needed here.
            new SqlDataAdapter(cmd).Fill(ds);
            // A SqlParameter can belong to only one command's collection at a time. Clearing the
            // collection lets callers reuse the same array in a later call.
            cmd.Parameters.Clear();
            return ds;
        }
    }

    public int ExeNonquery(string sql)
    {
        return ExeNonquery(sql, null);
    }

    public int ExeNonquery(string sql, SqlParameter[] parameters)
    {
        using (SqlCommand cmd = CreateCommand(sql, parameters))
        using (cmd.Connection)
        {
            cmd.Connection.Open();
            int n = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return n;
        }
    }

    public object ExeScalar(string sql)
    {
        return ExeScalar(sql, null);
    }

    public object ExeScalar(string sql, SqlParameter[] parameters)
    {
        using (SqlCommand cmd = CreateCommand(sql, parameters))
        using (cmd.Connection)
        {
            cmd.Connection.Open();
            // The result is null when the query gives no rows.
            object o = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return o;
        }
    }

    /// <summary>
    /// The connection closes when the caller closes the reader.
    /// </summary>
    public SqlDataReader ExeDataReader(string sql)
    {
        return ExeDataReader(sql, null);
    }

    public SqlDataReader ExeDataReader(string sql, SqlParameter[] parameters)
    {
        SqlCommand cmd = CreateCommand(sql, parameters);
        cmd.Connection.Open();
        // The parameters stay attached to this command, because nothing here clears them.
        return cmd.ExecuteReader(CommandBehavior.CloseConnection);
    }
}
