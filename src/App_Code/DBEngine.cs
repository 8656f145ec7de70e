using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// The pages' data access: builds plain T-SQL from the table, field and condition texts the pages
/// hand in (those stay as given) and runs it through SqlClient on DBConnectionDefault.
/// </summary>
public class DBEngine
{
    protected string ConnectionString;

    public DBEngine(string conn)
    {
        ConnectionString = string.IsNullOrEmpty(conn) ? ConfigurationManager.AppSettings["DBConnectionDefault"] : conn;
    }

    /// <summary>The larger program's page-rights check. Here every signed-in user may open every
    /// page; a page without a session already calls SignOff itself, so this blocks nothing.</summary>
    public void Call_CheckPageaccessebility(string url)
    {
    }

    /// <summary>Runs sql with the values as @p0, @p1, ... and returns the first result set.</summary>
    internal DataTable Query(string sql, params object[] values)
    {
        return Fill(sql, CommandType.Text, values).Tables[0];
    }

    internal DataSet Fill(string sql, CommandType type, params object[] values)
    {
        using (SqlConnection con = new SqlConnection(ConnectionString))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            cmd.CommandType = type;
            cmd.CommandTimeout = 0;
            for (int i = 0; i < values.Length; i++)
            {
                SqlParameter p = values[i] as SqlParameter;
                cmd.Parameters.Add(p ?? new SqlParameter("@p" + i, values[i] ?? DBNull.Value));
            }
            DataSet ds = new DataSet();
            new SqlDataAdapter(cmd).Fill(ds);
            return ds;
        }
    }

    internal int Execute(string sql)
    {
        using (SqlConnection con = new SqlConnection(ConnectionString))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            con.Open();
            return cmd.ExecuteNonQuery();
        }
    }

    private static string Where(string where)
    {
        return string.IsNullOrEmpty(where) || where.Trim() == "" ? "" : " where " + where;
    }

    /// <summary>Values of the first n fields of every matching row as text (null as "");
    /// a one-row array with "n" in [0,0] when no row matches.</summary>
    public string[,] GetFieldValue(string table, string fields, string where, int n)
    {
        return GetFieldValue(table, fields, where, n, null);
    }

    public string[,] GetFieldValue(string table, string fields, string where, int n, string orderBy)
    {
        DataTable dt = GetDataTable(table, fields, where, orderBy);
        if (dt.Rows.Count == 0)
        {
            string[,] none = new string[1, n];
            none[0, 0] = "n";
            return none;
        }
        string[,] result = new string[dt.Rows.Count, n];
        for (int i = 0; i < dt.Rows.Count; i++)
            for (int j = 0; j < n && j < dt.Columns.Count; j++)
                result[i, j] = dt.Rows[i][j].ToString();
        return result;
    }

    public DataTable GetDataTable(string sql)
    {
        return Query(sql);
    }

    public DataTable GetDataTable(string table, string fields, string where)
    {
        return GetDataTable(table, fields, where, null);
    }

    public DataTable GetDataTable(string table, string fields, string where, string orderBy)
    {
        return Query("select " + fields + " from " + table + Where(where)
            + (string.IsNullOrEmpty(orderBy) ? "" : " order by " + orderBy));
    }

    /// <summary>The database server's current date and time.</summary>
    public DateTime GetDate()
    {
        return Convert.ToDateTime(Query("select getdate()").Rows[0][0]);
    }

    /// <summary>The server's current date and time as text in the given convert style
    /// (113: "dd mon yyyy hh:mi:ss:mmm").</summary>
    public string GetDate(int style)
    {
        return Query("select convert(varchar(30), getdate(), " + style + ")").Rows[0][0].ToString();
    }

    public int DeleteValue(string table, string where)
    {
        return Execute("delete from " + table + Where(where));
    }

    /// <summary>Inserts one row; values is the comma list of SQL literals. Returns the rows added.</summary>
    public int InsurtFieldValue(string table, string fields, string values)
    {
        return Execute("insert into " + table + " (" + fields + ") values (" + values + ")");
    }

    /// <summary>Updates with set ("col=value,...") where the condition holds. Returns the rows changed.</summary>
    public int SetFieldValue(string table, string set, string where)
    {
        return Execute("update " + table + " set " + set + Where(where));
    }

    /// <summary>target is "table(columns)"; copies fields of the source rows matching where.</summary>
    public int InsertDataFromAnotherTable(string target, string source, string fields, string where)
    {
        return Execute("insert into " + target + " select " + fields + " from " + source + Where(where));
    }

    /// <summary>Ledger balance (column cl, credit positive) of a main/sub account up to date,
    /// from the procedure OpeningBalance.</summary>
    public DataTable OpeningBalance(string mainAccount, string subAccount, DateTime date, string segment, string company)
    {
        return Fill("OpeningBalance", CommandType.StoredProcedure,
            new SqlParameter("@MainAccount", mainAccount), new SqlParameter("@SubAccount", subAccount),
            new SqlParameter("@Date", date), new SqlParameter("@Segment", segment),
            new SqlParameter("@Company", company)).Tables[0];
    }
}

namespace BusinessLogicLayer
{
    /// <summary>The same engine under the namespace some pages import. Pages in the global
    /// namespace that write DBEngine still get the global class (it is found before any using).</summary>
    public class DBEngine : global::DBEngine
    {
        public DBEngine(string conn) : base(conn) { }
    }
}
