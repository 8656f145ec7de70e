// Execution side of the SQL Server stand-in: runs translated batches and stored-procedure calls on
// PostgreSQL through Npgsql and writes the results as TDS tokens (convention: see Program.cs).
using System.Collections.Concurrent;
using System.Data;
using Npgsql;
using NpgsqlTypes;

namespace SqlStandIn;

/// <summary>A PostgreSQL function standing for a stored procedure (from pg_proc).</summary>
sealed record Fn(string Name, string[] Args, char[] Modes, string[] Types, string Ret, bool Set, string Src)
{
    public bool OutRow => !Set && Modes.Any(m => m is 'o' or 'b');
    public IEnumerable<string> InArgs => Args.Where((a, i) => Modes[i] is 'i' or 'b' or 'v');
}

sealed class Pg : IDisposable
{
    static readonly NpgsqlDataSource Source = NpgsqlDataSource.Create(ConnString());
    static readonly ConcurrentDictionary<string, (Fn fn, DateTime at)> Cache = new();
    static readonly bool Log = Environment.GetEnvironmentVariable("SQLSTANDIN_LOG") == "1";
    NpgsqlConnection conn;
    bool inTx; long txId;

    static string ConnString()
    {
        var b = new NpgsqlConnectionStringBuilder(Environment.GetEnvironmentVariable("SQLSTANDIN_PG")
            ?? "Host=127.0.0.1;Port=5432;Database=backoffice;Username=backoffice;Password=backoffice");
        b.Options ??= "-c DateStyle=ISO,DMY"; // the site runs in en-GB: a British login reads '14/12/2025' as day/month
        return b.ConnectionString;
    }

    NpgsqlConnection Conn
    {
        get
        {
            if (conn != null && conn.State != ConnectionState.Open) Drop();
            return conn ??= Source.OpenConnection();
        }
    }

    void Drop() { try { conn?.Dispose(); } catch { } conn = null; inTx = false; }
    public void Dispose() => Drop();

    NpgsqlCommand Cmd(string sql, IEnumerable<object> args = null)
    {
        if (Log) Console.Error.WriteLine("[sql] " + sql);
        var c = new NpgsqlCommand(sql, Conn);
        foreach (var v in args ?? Enumerable.Empty<object>())
            c.Parameters.Add(v is byte[] ? new NpgsqlParameter { Value = v, NpgsqlDbType = NpgsqlDbType.Bytea }
                : new NpgsqlParameter { Value = v ?? DBNull.Value, NpgsqlDbType = NpgsqlDbType.Unknown });
        return c;
    }
    void Exec(string sql) { using var c = Cmd(sql); c.ExecuteNonQuery(); }

    /// <summary>The reset-connection flag of a request: roll back whatever the previous user left open.</summary>
    public void Reset() { if (inTx) try { Exec("rollback"); } catch { Drop(); } inTx = false; }

    /// <summary>Runs one request body and writes the closing DONE/DONEPROC; an exception becomes an ERROR token
    /// (SqlException on the client). A lost PostgreSQL connection is reopened and the request tried once more.</summary>
    public void Run(TdsOut o, Action body, byte doneTok, string proc, bool last = true)
    {
        long mark = o.M.Length;
        for (int attempt = 0; ; attempt++)
        {
            try { body(); o.DoneTok(doneTok, last ? 0 : TdsOut.More, 0, 0); return; }
            catch (Exception ex)
            {
                bool lost = ex is NpgsqlException and not PostgresException || ex is PostgresException pe0 && pe0.SqlState.StartsWith("57P");
                bool hadTx = inTx;
                if (lost) Drop();
                if (lost && attempt == 0 && !hadTx && o.M.Length == mark) continue;
                string msg = ex is PostgresException pe ? pe.MessageText : ex.Message;
                Console.Error.WriteLine("[error] " + msg);
                o.ErrorTok(msg, proc);
                o.DoneTok(doneTok, TdsOut.Error | (last ? 0 : TdsOut.More), 0, 0);
                return;
            }
        }
    }

    /// <summary>A result set: rows are read first so that decimal precision/scale fit every value.</summary>
    static int Rows(NpgsqlDataReader r, TdsOut o, string src)
    {
        int n = r.FieldCount;
        var rows = new List<object[]>();
        while (r.Read())
        {
            var v = new object[n];
            for (int i = 0; i < n; i++) v[i] = r.IsDBNull(i) ? null : r.GetValue(i);
            rows.Add(v);
        }
        var types = Enumerable.Range(0, n).Select(i => TypeInfo.For(r.GetFieldType(i), rows.Select(x => x[i]))).ToArray();
        o.ColMeta(Enumerable.Range(0, n).Select(i => TSql.Name(r.GetName(i), src)).ToArray(), types);
        foreach (var row in rows) o.Row(types, row);
        return rows.Count;
    }

    static int CurCmd(string w) => w switch { "select" => 0xC1, "insert" => 0xC3, "delete" => 0xC4, _ => 0xC5 };

    /// <summary>A T-SQL batch (or sp_executesql statement): each statement runs on its own, in order.</summary>
    public void Batch(string text, List<Param> ps, TdsOut o, bool inProc)
    {
        byte tok = inProc ? TdsOut.DoneInProc : TdsOut.Done;
        foreach (var st in TSql.Split(text))
        {
            var sig = TSql.Sig(st);
            var alt = TSql.Noise(sig, out bool skip);
            if (skip) continue;
            string w0 = sig[0].S.ToLowerInvariant();
            if (w0 is "exec" or "execute") { ExecStmt(sig, ps, o); continue; }
            // @name -> the value as an untyped literal ('text', NULL): each occurrence takes its type from its
            // context as T-SQL's implicit conversions would ("@x is null or col = @x" works; a $n could not)
            string sql = alt ?? TSql.Translate(st, v =>
            {
                var p = ps?.FirstOrDefault(q => string.Equals(q.Name, v, StringComparison.OrdinalIgnoreCase));
                return p == null ? v : p.Value switch
                {
                    null => "NULL",
                    byte[] b => "'\\x" + Convert.ToHexString(b) + "'::bytea",
                    var x => "'" + x.ToString().Replace("'", "''") + "'"
                };
            });
            using (var c = Cmd(sql))
            using (var r = c.ExecuteReader())
            {
                bool any = false;
                do
                    if (r.FieldCount > 0) { any = true; o.DoneTok(tok, TdsOut.More | TdsOut.Count, CurCmd(w0), Rows(r, o, TSql.Names(TSql.Text(st)))); }
                while (r.NextResult());
                if (!any) o.DoneTok(tok, TdsOut.More | (r.RecordsAffected >= 0 ? TdsOut.Count : 0), CurCmd(w0), r.RecordsAffected);
            }
            if (w0 is "begin" or "start") inTx = true;
            else if (w0 is "commit" or "end" or "abort" || w0 == "rollback" && !(sig.Count > 1 && sig[1].S.Equals("to", StringComparison.OrdinalIgnoreCase))) inTx = false;
        }
    }

    /// <summary>EXEC name [@p =] value, ... inside a batch: literal (or sp_executesql parameter) arguments.</summary>
    void ExecStmt(List<TSql.T> sig, List<Param> outer, TdsOut o)
    {
        int i = 1;
        // A return-status target such as exec @ret = proc is skipped, so @ret is never assigned
        // here, unlike SQL Server, which stores the procedure's return status in it.
        if (i + 1 < sig.Count && sig[i].K == TSql.K.Var && sig[i + 1].S == "=") i += 2; // exec @ret = proc
        string name = sig[i++].S;
        while (i + 1 < sig.Count && sig[i].S == ".") { name += "." + sig[i + 1].S; i += 2; }
        var ps = new List<Param>();
        var rest = sig.Skip(i).ToList();
        while (rest.Count > 0)
        {
            int comma = rest.FindIndex(t => t.S == ",");
            var a = comma < 0 ? rest : rest.Take(comma).ToList();
            rest = comma < 0 ? new() : rest.Skip(comma + 1).ToList();
            var p = new Param { Ordinal = ps.Count };
            if (a.Count > 2 && a[0].K == TSql.K.Var && a[1].S == "=") { p.Name = a[0].S; a = a.Skip(2).ToList(); }
            if (a.Count > 1 && a[^1].S.ToLowerInvariant() is "output" or "out") { p.Output = true; a.RemoveAt(a.Count - 1); }
            // A variable argument is looked up only among the sp_executesql parameters. For a
            // plain batch, outer is null, so NULL is passed, whereas SQL Server would pass the
            // value of a variable declared earlier in the batch.
            if (a.Count == 1 && a[0].K == TSql.K.Var)
                p.Value = outer?.FirstOrDefault(q => string.Equals(q.Name, a[0].S, StringComparison.OrdinalIgnoreCase))?.Value;
            else if (a.Count == 1 && a[0].S.Equals("default", StringComparison.OrdinalIgnoreCase)) p.Default = true;
            else p.Value = TSql.Literal(a);
            ps.Add(p);
        }
        Proc(name, ps, o, false);
    }

    /// <summary>An RPC request: sp_executesql, or a stored procedure by name.</summary>
    public void Rpc(string name, List<Param> ps, TdsOut o)
    {
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            // The parameter definition list (the second parameter) is dropped, so the declared
            // types are not applied as SQL Server applies them; the values go into the statement
            // as untyped literals instead.
            Batch(ps[0].Value as string ?? "", ps.Skip(2).ToList(), o, true);
            o.ReturnStatus(0);
        }
        else Proc(name, ps, o, true);
    }

    static string Q(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";

    Fn Lookup(string name)
    {
        string key = name.Replace("[", "").Replace("]", "").Split('.')[^1].ToLowerInvariant();
        if (Cache.TryGetValue(key, out var e) && DateTime.UtcNow - e.at < TimeSpan.FromSeconds(30)) return e.fn;
        using var c = Cmd(@"select p.proname, coalesce(p.proargnames, '{}'), coalesce(p.proargmodes::text[], '{}'),
            coalesce(p.proallargtypes::regtype[]::text[], p.proargtypes::oid[]::regtype[]::text[]), p.prorettype::regtype::text, p.proretset, p.prosrc
            from pg_proc p where lower(p.proname) = $1 and pg_function_is_visible(p.oid) order by p.pronargs desc limit 1", new object[] { key });
        using var r = c.ExecuteReader();
        if (!r.Read()) throw new Exception($"Could not find stored procedure '{name}'.");
        var types = r.GetFieldValue<string[]>(3);
        var args = r.GetFieldValue<string[]>(1).Concat(Enumerable.Repeat("", types.Length)).Take(types.Length).ToArray();
        var modes = r.GetFieldValue<string[]>(2).Select(s => s[0]).Concat(Enumerable.Repeat('i', types.Length)).Take(types.Length).ToArray();
        var fn = new Fn(r.GetString(0), args, modes, types, r.GetString(4), r.GetBoolean(5), TSql.Names(r.GetString(6)));
        Cache[key] = (fn, DateTime.UtcNow);
        return fn;
    }

    /// <summary>T-SQL converts '' to 0 for numbers and to 1900-01-01 for dates; PostgreSQL would refuse it.</summary>
    static object Blank(string pgType) => pgType switch
    {
        "smallint" or "integer" or "bigint" or "numeric" or "real" or "double precision" or "money" or "bit" => "0",
        "boolean" => "false",
        _ when pgType.StartsWith("timestamp") || pgType == "date" => "1900-01-01",
        _ => ""
    };

    /// <summary>A stored procedure call (see the convention in Program.cs).</summary>
    void Proc(string name, List<Param> ps, TdsOut o, bool rpc)
    {
        Fn f;
        try { f = Lookup(name); } catch { Cache.Clear(); throw; }
        var args = new List<string>(); var vals = new List<object>();
        var inArgs = f.InArgs.ToList();
        int pos = 0;
        foreach (var p in ps)
        {
            string argName = string.IsNullOrEmpty(p.Name) ? (pos < inArgs.Count ? inArgs[pos] : "") : "p_" + p.Name.TrimStart('@');
            pos++;
            int k = Array.FindIndex(f.Args, x => x.Equals(argName, StringComparison.OrdinalIgnoreCase));
            if (k < 0) { Cache.Clear(); throw new Exception($"{p.Name ?? "argument " + pos} is not a parameter for procedure {name} (function {f.Name} has no {argName})."); }
            if (p.Default || f.Modes[k] == 'o') continue;
            args.Add($"{Q(f.Args[k])} => ${args.Count + 1}");
            vals.Add(p.Value is "" ? Blank(f.Types[k]) : p.Value);
        }
        string sql = $"select * from {Q(f.Name)}({string.Join(", ", args)})";
        byte tok = rpc ? TdsOut.DoneInProc : TdsOut.Done;
        if (f.Ret == "refcursor")
        {
            bool own = !inTx;
            if (own) Exec("begin");
            try
            {
                var cursors = new List<string>();
                using (var c = Cmd(sql, vals)) using (var r = c.ExecuteReader())
                    while (r.Read()) if (!r.IsDBNull(0)) cursors.Add(r.GetString(0));
                foreach (var cur in cursors)
                {
                    using var c = Cmd("fetch all from " + Q(cur));
                    using var r = c.ExecuteReader();
                    o.DoneTok(tok, TdsOut.More | TdsOut.Count, 0xC1, Rows(r, o, f.Src));
                }
                if (own) Exec("commit");
            }
            catch { if (own) try { Exec("rollback"); } catch { Drop(); } throw; }
            if (rpc) o.ReturnStatus(0);
            return;
        }
        using (var c = Cmd(sql, vals))
        using (var r = c.ExecuteReader())
        {
            int status = 0;
            var outs = ps.Where(p => p.Output).ToList();
            // OUTPUT parameters come back as return values only on an RPC call. From an EXEC
            // inside a batch, the OUT row falls through to an ordinary result set instead of being
            // assigned to the batch's variables as SQL Server would.
            if (f.OutRow && outs.Count > 0 && rpc)
            {
                var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                if (r.Read()) for (int i = 0; i < r.FieldCount; i++) row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
                o.ReturnStatus(0);
                foreach (var p in outs) o.ReturnValue(p, row.TryGetValue("p_" + p.Name.TrimStart('@'), out var v) ? v : p.Value);
                return;
            }
            if (f.Ret == "void") { }
            else if (!f.Set && !f.OutRow && f.Ret is "integer" or "bigint" or "smallint")
            {
                object v = r.Read() && !r.IsDBNull(0) ? r.GetValue(0) : null;
                var t = new[] { TypeInfo.For(r.GetFieldType(0), new[] { v }) };
                o.ColMeta(new[] { TSql.Name(r.GetName(0), f.Src) }, t); o.Row(t, new[] { v });
                o.DoneTok(tok, TdsOut.More | TdsOut.Count, 0xC1, 1);
                // The function's integer result is both the rows-affected count and the return
                // status, so a result of 5 reports 5 rows affected, unlike SQL Server, where the
                // two are independent; a bigint of 3000000000 gives that count but a status
                // clamped to int.MaxValue.
                long n = v == null ? 0 : Convert.ToInt64(v);
                o.DoneTok(tok, TdsOut.More | TdsOut.Count, 0xC5, n);
                status = (int)Math.Clamp(n, int.MinValue, int.MaxValue);
            }
            else o.DoneTok(tok, TdsOut.More | TdsOut.Count, 0xC1, Rows(r, o, f.Src));
            if (rpc) o.ReturnStatus(status);
        }
    }

    /// <summary>Transaction manager request (SqlConnection.BeginTransaction, Commit, Rollback, Save).</summary>
    public void Tm(TdsIn r, TdsOut o)
    {
        int type = r.U16();
        byte[] none = Array.Empty<byte>();
        void Begin() { Exec("begin"); inTx = true; o.EnvChange(8, BitConverter.GetBytes(++txId), none); }
        switch (type)
        {
            // The isolation-level byte and the transaction name are read and discarded, so a plain
            // begin at the session's default level is run, unlike SQL Server, which applies the
            // requested isolation level.
            case 5: r.U8(); r.BVarChar(); Begin(); break;
            case 7:
            case 8:
                string name = r.BVarChar(); int flags = r.More ? r.U8() : 0;
                if (type == 8 && name != "") { Exec("rollback to savepoint " + Q(name)); break; }
                Exec(type == 7 ? "commit" : "rollback"); inTx = false;
                o.EnvChange((byte)(type == 7 ? 9 : 10), none, BitConverter.GetBytes(txId));
                if ((flags & 1) != 0) { if (r.More) r.U8(); Begin(); }
                break;
            case 9: Exec("savepoint " + Q(r.BVarChar())); break;
            // Only begin, commit, rollback and save are handled here. Any other transaction
            // manager request throws, including the distributed-transaction requests that SQL
            // Server accepts.
            default: throw new NotSupportedException($"transaction manager request {type} is not supported");
        }
    }
}
