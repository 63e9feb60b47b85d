/*
 * Runs SQL text through ADO.NET and gives back either a filled DataSet or an affected-row count.
 * Every call builds a fresh command and connection in CreateCommand, and the nested using blocks
 * dispose both before returning. Callers reach it through the shared static Instance, which holds
 * no state of its own.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Sylarex.GalvatraDAL
{
    /// <summary>
    /// Runs SQL against the database named by the connection string "connectionstring".
    /// </summary>
    public class DBHelper
    {
        public static readonly DBHelper Instance = new DBHelper();

        private static SqlCommand CreateCommand(string sql, SqlParameter[] parameters)
        {
            // If the configuration has no entry named "connectionstring", the indexer returns null
            // and reading ConnectionString throws NullReferenceException.
            SqlCommand cmd = new SqlCommand(sql, new SqlConnection(ConfigurationManager.ConnectionStrings["connectionstring"].ConnectionString));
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
                // Fill opens a closed connection itself and closes it again afterwards, so this
                // path needs no explicit Open.
                new SqlDataAdapter(cmd).Fill(ds);
                // Clearing detaches the caller's SqlParameter objects, so the same array can be
                // passed to another command; a parameter still held by one collection cannot be
                // added to a second.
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
    }
}
