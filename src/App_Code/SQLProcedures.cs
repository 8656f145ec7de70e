using System;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Calls a stored procedure with parallel arrays of parameter names (without @; null entries are
/// skipped), type codes and values (as text; null or "" is sent as NULL).
/// Type codes: V varchar, I int, D datetime, DE decimal, C char, X text (an XML document).
/// </summary>
public class SQLProcedures
{
    public static DataTable SelectProcedureArr(string procedure, string[] names, string[] types, string[] values)
    {
        DataSet ds = SelectProcedureArrDS(procedure, names, types, values);
        return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
    }

    public static DataSet SelectProcedureArrDS(string procedure, string[] names, string[] types, string[] values)
    {
        System.Collections.Generic.List<object> parameters = new System.Collections.Generic.List<object>();
        for (int i = 0; i < names.Length; i++)
        {
            if (names[i] == null) continue;
            parameters.Add(Parameter(names[i], types[i], values[i]));
        }
        return new DBEngine(null).Fill(procedure, CommandType.StoredProcedure, parameters.ToArray());
    }

    private static SqlParameter Parameter(string name, string type, string value)
    {
        SqlParameter p = new SqlParameter("@" + name, SqlDbType.VarChar);
        bool empty = string.IsNullOrEmpty(value);
        switch ((type ?? "V").Trim().ToUpper())
        {
            case "I": p.SqlDbType = SqlDbType.Int; p.Value = empty ? (object)DBNull.Value : Convert.ToInt32(value); break;
            case "D": p.SqlDbType = SqlDbType.DateTime; p.Value = empty ? (object)DBNull.Value : Convert.ToDateTime(value); break;
            case "DE": p.SqlDbType = SqlDbType.Decimal; p.Value = empty ? (object)DBNull.Value : Convert.ToDecimal(value); break;
            case "C": p.SqlDbType = SqlDbType.Char; p.Value = empty ? (object)DBNull.Value : value; break;
            case "X": p.SqlDbType = SqlDbType.Text; p.Value = empty ? (object)DBNull.Value : value; break;
            default: p.Value = empty ? (object)DBNull.Value : value; break;
        }
        return p;
    }
}
