// T-SQL -> PostgreSQL text translation of the SQL Server stand-in. Only the forms the project's SQL
// uses are rewritten here; the rest (isnull, getdate, len, string +, ...) are PostgreSQL functions
// and operators in db/00_tsql.sql.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlStandIn;

static class TSql
{
    public enum K { Ws, Word, Str, QId, Num, Punct, Var }
    public readonly record struct T(K K, string S);

    /// <summary>Splits text into tokens; whitespace and comments are kept so that output keeps the layout.
    /// N'..' loses its N, [x] and "x" become QId holding x.</summary>
    public static List<T> Lex(string s)
    {
        var tokens = new List<T>();
        for (int i = 0; i < s.Length;)
        {
            char c = s[i], n = i + 1 < s.Length ? s[i + 1] : '\0';
            int j = i + 1;
            if (char.IsWhiteSpace(c)) { while (j < s.Length && char.IsWhiteSpace(s[j])) j++; tokens.Add(new(K.Ws, s[i..j])); }
            else if (c == '-' && n == '-') { j = s.IndexOf('\n', i); if (j < 0) j = s.Length; tokens.Add(new(K.Ws, " ")); }
            else if (c == '/' && n == '*') { j = s.IndexOf("*/", i + 2, StringComparison.Ordinal); j = j < 0 ? s.Length : j + 2; tokens.Add(new(K.Ws, " ")); }
            else if (c == '\'' || (c is 'N' or 'n' && n == '\''))
            {
                if (c != '\'') i++;
                j = i + 1;
                while (j < s.Length && (s[j] != '\'' || (j + 1 < s.Length && s[j + 1] == '\''))) j += s[j] == '\'' ? 2 : 1;
                j = Math.Min(j + 1, s.Length);
                tokens.Add(new(K.Str, s[i..j]));
            }
            else if (c is '[' or '"')
            {
                char close = c == '[' ? ']' : '"';
                j = s.IndexOf(close, i + 1); if (j < 0) j = s.Length - 1;
                tokens.Add(new(K.QId, s[(i + 1)..j])); j++;
            }
            else if (char.IsLetter(c) || c is '_' or '#')
            {
                while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] is '_' or '$' or '#')) j++;
                tokens.Add(new(K.Word, s[i..j]));
            }
            else if (c == '@')
            {
                while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] is '_' or '@' or '#' or '$')) j++;
                tokens.Add(new(K.Var, s[i..j]));
            }
            else if (char.IsDigit(c) || (c == '.' && char.IsDigit(n)))
            {
                while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.' ||
                       (s[j] is 'e' or 'E' && j + 1 < s.Length && (char.IsDigit(s[j + 1]) || s[j + 1] is '-' or '+')))) j += s[j] is 'e' or 'E' ? 2 : 1;
                tokens.Add(new(K.Num, s[i..j]));
            }
            else tokens.Add(new(K.Punct, c.ToString()));
            i = j;
        }
        return tokens;
    }

    /// <summary>Statements of a batch: split at top-level semicolons, empty ones dropped.</summary>
    public static List<List<T>> Split(string sql)
    {
        var all = new List<List<T>>(); var cur = new List<T>(); int depth = 0;
        foreach (var t in Lex(sql))
        {
            if (t.K == K.Punct) depth += t.S == "(" ? 1 : t.S == ")" ? -1 : 0;
            if (t.K == K.Punct && t.S == ";" && depth <= 0) { all.Add(cur); cur = new(); continue; }
            cur.Add(t);
        }
        all.Add(cur);
        return all.Where(x => x.Any(t => t.K != K.Ws)).ToList();
    }

    /// <summary>Text without string literals: where result column names are looked up.</summary>
    public static string Names(string src) => src == null ? null : string.Concat(Lex(src).Where(t => t.K != K.Str).Select(t => t.S + " "));
    public static string Text(IEnumerable<T> toks) => string.Concat(toks.Select(t => t.K == K.QId ? "[" + t.S + "]" : t.S));
    public static List<T> Sig(List<T> toks) => toks.Where(t => t.K != K.Ws).ToList();
    static string Lower(T t) => t.S.ToLowerInvariant();

    /// <summary>Translates one statement; var maps @name to its PostgreSQL form (a literal).</summary>
    public static string Translate(List<T> toks, Func<string, string> var)
    {
        var sb = new StringBuilder();
        Emit(toks, 0, toks.Count, sb, var);
        return sb.ToString();
    }

    static int Next(List<T> t, int i, int e) { for (i++; i < e && t[i].K == K.Ws; i++) { } return i; }
    static int Prev(List<T> t, int i, int a) { for (i--; i >= a && t[i].K == K.Ws; i--) { } return i; }
    static int Match(List<T> t, int open, int e)
    {
        int d = 0;
        for (int i = open; i < e; i++)
            if (t[i].K == K.Punct) { if (t[i].S == "(") d++; else if (t[i].S == ")" && --d == 0) return i; }
        return e;
    }
    static bool Is(List<T> t, int i, int e, string s) => i >= 0 && i < e && t[i].K is K.Word or K.Punct && t[i].S.Equals(s, StringComparison.OrdinalIgnoreCase);
    static readonly Regex Simple = new(@"^[A-Za-z_][A-Za-z0-9_$#]*$");
    static string QuoteId(string s) => "\"" + s.Replace("\"", "\"\"") + "\"";

    static void Emit(List<T> t, int a, int e, StringBuilder sb, Func<string, string> var)
    {
        string limit = null;
        for (int i = a; i < e; i++)
        {
            var x = t[i];
            int n = Next(t, i, e);
            switch (x.K)
            {
                case K.Punct when x.S == "(":
                    int m = Match(t, i, e);
                    sb.Append('('); Emit(t, i + 1, m, sb, var); if (m < e) sb.Append(')');
                    i = m; continue;
                case K.Var:
                    // @@identity becomes PostgreSQL lastval(), which gives the last value taken
                    // from any sequence in the session and raises an error if none has been taken
                    // yet. SQL Server gives the last identity value, or NULL.
                    sb.Append(x.S.Equals("@@identity", StringComparison.OrdinalIgnoreCase) ? "lastval()" : var(x.S));
                    continue;
                case K.QId: // [Name] -> "name" (folded like an unquoted name); names that need quoting keep their case
                    if (Is(t, n, e, ".") && x.S.Equals("dbo", StringComparison.OrdinalIgnoreCase)) { i = n; continue; }
                    sb.Append(QuoteId(Simple.IsMatch(x.S) ? x.S.ToLowerInvariant() : x.S));
                    continue;
                case K.Word:
                    string w = Lower(x);
                    if (w == "dbo" && Is(t, n, e, ".")) { i = n; continue; }
                    if (w == "with" && Is(t, n, e, "(") && Is(t, Next(t, n, e), e, "nolock")) { i = Match(t, n, e); continue; }
                    if (w == "as" && n < e && t[n].K == K.Str) { sb.Append("as ").Append(QuoteId(t[n].S[1..^1].Replace("''", "'"))); i = n; continue; }
                    if (w == "top" && (Is(t, Prev(t, i, a), e, "select") || Is(t, Prev(t, i, a), e, "distinct")))
                    {
                        int k = n;
                        if (Is(t, k, e, "(")) { int close = Match(t, k, e); limit = Translate(t.GetRange(k + 1, close - k - 1), var); i = close; }
                        else if (k < e) { limit = t[k].K == K.Var ? var(t[k].S) : t[k].S; i = k; }
                        // SQL Server accepts TOP n PERCENT, but here it throws
                        // NotSupportedException.
                        if (Is(t, Next(t, i, e), e, "percent")) throw new NotSupportedException("TOP .. PERCENT is not supported");
                        continue;
                    }
                    if (Is(t, n, e, "(") && w is "convert" or "cast" or "datediff" or "dateadd" or "datepart" or "datename")
                    {
                        int close = Match(t, n, e);
                        sb.Append(Func(w, t, n + 1, close, var));
                        i = close; continue;
                    }
                    sb.Append(x.S); continue;
                default: sb.Append(x.S); continue;
            }
        }
        if (limit != null) sb.Append(" limit ").Append(limit);
    }

    /// <summary>convert(type, expr[, style]), cast(expr as type), date functions' datepart keyword.</summary>
    static string Func(string w, List<T> t, int a, int e, Func<string, string> var)
    {
        var args = new List<(int a, int e)>(); int d = 0, s = a;
        for (int i = a; i < e; i++)
        {
            if (t[i].K != K.Punct) continue;
            if (t[i].S == "(") d++; else if (t[i].S == ")") d--;
            else if (t[i].S == "," && d == 0) { args.Add((s, i)); s = i + 1; }
        }
        args.Add((s, e));
        string Sub(int x, int y) { var sb = new StringBuilder(); Emit(t, x, y, sb, var); return sb.ToString().Trim(); }
        if (w == "cast")
        {
            int asAt = -1; d = 0;
            for (int i = a; i < e; i++)
            {
                if (t[i].K == K.Punct) d += t[i].S == "(" ? 1 : t[i].S == ")" ? -1 : 0;
                if (d == 0 && t[i].K == K.Word && Lower(t[i]) == "as") asAt = i;
            }
            if (asAt < 0) return "cast(" + Sub(a, e) + ")";
            string to = MapType(Text(t.GetRange(asAt + 1, e - asAt - 1)));
            // T-SQL truncates a decimal cast to an integer type; PostgreSQL rounds.
            return Regex.IsMatch(to, "^(int|integer|bigint|smallint)$") ? $"cast(tsql_trunc({Sub(a, asAt)}) as {to})" : $"cast({Sub(a, asAt)} as {to})";
        }
        if (w == "convert" && args.Count >= 2)
        {
            string type = MapType(Text(t.GetRange(args[0].a, args[0].e - args[0].a))), expr = Sub(args[1].a, args[1].e);
            if (args.Count < 3) return $"cast({expr} as {type})";
            string style = Sub(args[2].a, args[2].e);
            if (Regex.IsMatch(type, "^(var)?char|^text")) return $"cast(tsql_fmt({expr}, {style}) as {type})";
            if (Regex.IsMatch(type, "^(timestamp|date)")) return $"cast(tsql_todate({expr}, {style}) as {type})";
            return $"cast({expr} as {type})";
        }
        var parts = args.Select((r, i) => i == 0 && w != "convert" && r.e - r.a >= 1 && Sig(t.GetRange(r.a, r.e - r.a)) is { Count: 1 } one && one[0].K == K.Word
            ? "'" + one[0].S.ToLowerInvariant() + "'" : Sub(r.a, r.e));
        return w + "(" + string.Join(", ", parts) + ")";
    }

    /// <summary>T-SQL type name -> PostgreSQL type name.</summary>
    public static string MapType(string s)
    {
        var x = Regex.Replace(s.ToLowerInvariant(), @"[\s\[\]]", "");
        var m = Regex.Match(x, @"^(\w+)(\(.*\))?$");
        if (!m.Success) return s;
        string name = m.Groups[1].Value, args = m.Groups[2].Value;
        if (args == "(max)") return name is "varbinary" ? "bytea" : "text";
        return name switch
        {
            "datetime" or "smalldatetime" or "datetime2" => "timestamp",
            "nvarchar" or "varchar" => "varchar" + (args == "" ? "(30)" : args),
            "nchar" or "char" => "char" + (args == "" ? "(30)" : args),
            "ntext" or "sql_variant" or "xml" => "text",
            "money" => "numeric(19,4)",
            "smallmoney" => "numeric(10,4)",
            "tinyint" => "smallint",
            "float" => "float8",
            "uniqueidentifier" => "uuid",
            "image" or "varbinary" or "binary" => "bytea",
            "decimal" or "numeric" => "numeric" + (args == "" ? "(18,0)" : args),
            _ => x
        };
    }

    /// <summary>T-SQL statements with no PostgreSQL meaning (SET NOCOUNT ON, SET ANSI_..., USE, PRINT): skipped.
    /// SET DATEFORMAT dmy/mdy becomes a DateStyle setting.</summary>
    public static string Noise(List<T> sig, out bool skip)
    {
        skip = false;
        if (sig.Count == 0) { skip = true; return null; }
        string w0 = Lower(sig[0]), w1 = sig.Count > 1 ? Lower(sig[1]) : "";
        if (w0 == "set" && w1 == "dateformat" && sig.Count > 2)
            return "set datestyle to 'ISO, " + sig[2].S.Trim('\'').ToUpperInvariant() + "'";
        // SET options switched ON or OFF, such as NOCOUNT, are dropped, so unlike in SQL Server
        // they change nothing in the session.
        if (w0 == "set" && (sig.Count == 3 && Lower(sig[2]) is "on" or "off" || w1 is "transaction" or "language" or "textsize" or "lock_timeout" or "deadlock_priority")
            || w0 is "use" or "print") skip = true;
        if (w0 is "begin" or "commit" or "rollback" && w1 is "tran" or "transaction") return w0;
        return null;
    }

    /// <summary>Literal value of an EXEC argument (string, number, NULL), as text or null.</summary>
    public static string Literal(List<T> sig)
    {
        if (sig.Count == 1 && sig[0].K == K.Str) return sig[0].S[1..^1].Replace("''", "'");
        if (sig.Count == 1 && Lower(sig[0]) == "null") return null;
        return string.Concat(sig.Select(t => t.S));
    }

    /// <summary>Restores the case of a column name that PostgreSQL folded to lower case, from the text that named it.</summary>
    public static string Name(string pgName, string src)
    {
        if (pgName == "?column?") return "";
        if (src == null || pgName != pgName.ToLowerInvariant() || pgName.Length == 0) return pgName;
        var m = Regex.Match(src, @"(?<![\w@$#])" + Regex.Escape(pgName) + @"(?![\w$#])", RegexOptions.IgnoreCase);
        return m.Success ? m.Value : pgName;
    }
}
