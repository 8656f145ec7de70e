/*
 * Turns '|'-separated parameter descriptors into typed SqlParameters and runs a stored procedure
 * through DBEngine.Fill, or writes the same call out as exec text. Both methods split each
 * descriptor on '|', taking the name from part 0 and the value from part 3. Procedure_DataSet also
 * takes the type from part 1 and, for VARCHAR, the size from part 2; neither method reads the
 * fifth part.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

/// <summary>
/// Calls a stored procedure from parameter descriptors "Name|ParamDBType|Size|Value|ParamType"
/// (name without @); null entries are skipped. Every ParamType the pages use is an input.
/// </summary>
public class GenericStoreProcedure
{
    public enum ParamDBType { VARCHAR, VarcharMax, Int, DateTime }
    public enum ParamType { IN, Varchar }

    public DataSet Procedure_DataSet(string[] parameters, string procedure)
    {
        System.Collections.Generic.List<object> sqlParameters = new System.Collections.Generic.List<object>();
        foreach (string parameter in parameters)
        {
            if (parameter == null) continue;
            string[] part = parameter.Split('|');
            SqlParameter p = new SqlParameter("@" + part[0], SqlDbType.VarChar);
            // An empty value becomes NULL only for Int and DateTime; the two varchar kinds send ""
            // as it is.
            bool empty = part[3] == "";
            // Enum.Parse without ignoreCase matches names exactly, so "Varchar" or an unknown type
            // name throws ArgumentException.
            switch ((ParamDBType)Enum.Parse(typeof(ParamDBType), part[1]))
            {
                case ParamDBType.VARCHAR: p.Size = Convert.ToInt32(part[2]); p.Value = part[3]; break;
                // A size of -1 makes the parameter varchar(max).
                case ParamDBType.VarcharMax: p.Size = -1; p.Value = part[3]; break;
                case ParamDBType.Int: p.SqlDbType = SqlDbType.Int; p.Value = empty ? (object)DBNull.Value : Convert.ToInt32(part[3]); break;
                case ParamDBType.DateTime: p.SqlDbType = SqlDbType.DateTime; p.Value = empty ? (object)DBNull.Value : Convert.ToDateTime(part[3]); break;
            }
            sqlParameters.Add(p);
        }
        return new DBEngine(null).Fill(procedure, CommandType.StoredProcedure, sqlParameters.ToArray());
    }

    /// <summary>The same call as T-SQL text ("exec procedure @Name='value',..."), for debug files.</summary>
    public string PrepareExecuteSpContent(string[] parameters, string procedure)
    {
        StringBuilder sql = new StringBuilder("exec " + procedure);
        string separator = " ";
        foreach (string parameter in parameters)
        {
            if (parameter == null) continue;
            string[] part = parameter.Split('|');
            // Every value is written as a quoted string literal, ints and dates included, with
            // single quotes doubled: a value a'b gives @Name='a''b'.
            sql.Append(separator).Append("@" + part[0] + "='" + part[3].Replace("'", "''") + "'");
            separator = ",";
        }
        return sql.ToString();
    }
}
