// SQL Server stand-in. This program is NOT SQL Server: it stands in for the SQL Server that the back
// office was written against. It listens on 127.0.0.1 (port from env SQLSTANDIN_PORT, default 14330),
// speaks TDS 7.4 (what Mono's System.Data.SqlClient negotiates) and hands every statement on to
// PostgreSQL through Npgsql (connection string from env SQLSTANDIN_PG, default
// Host=127.0.0.1;Port=5432;Database=backoffice;Username=backoffice;Password=backoffice).
// Any login is accepted; no encryption; SQLSTANDIN_LOG=1 prints every statement sent to PostgreSQL.
//
// DATABASE CONVENTION (how db/*.sql must be written for the code's SQL Server calls to work)
// * A stored procedure X(@A, @B) is the PostgreSQL function x(p_a, p_b): lower case, parameter
//   names "p_" + the T-SQL name without "@". It is called in named notation,
//   `select * from x(p_a => $1, p_b => $2)`, with only the parameters the caller sent, so missing
//   ones take the function's DEFAULTs; a parameter the function lacks is an error. Values are sent
//   untyped (text; dates as ISO text, bit as 1/0) so PostgreSQL coerces them to the declared types;
//   an empty string becomes 0 for numeric, 1900-01-01 for date/timestamp, false for boolean
//   arguments (as T-SQL converts '').
// * What the function returns decides the response (read from pg_proc, cached 30 s per name):
//   - refcursor or SETOF refcursor: run inside a transaction (the caller's, else one of its own),
//     then FETCH ALL from each cursor in order: one result set per cursor (DataSet tables 0, 1, ...).
//   - OUT/INOUT parameters (not SETOF), when the caller passed OUTPUT parameters: the single row's
//     column p_x goes back to the caller's @x (RETURNVALUE); no result set. Without caller OUTPUT
//     parameters the row is one result set.
//   - void: no result set; ExecuteNonQuery returns -1.
//   - a plain integer/bigint/smallint (not SETOF, no OUT): the value is the rows-affected count that
//     ExecuteNonQuery returns and the procedure's return status (@RETURN_VALUE); it also comes as a
//     one-row, one-column result set, so ExecuteScalar gives it too.
//   - anything else (SETOF/TABLE, other scalars): one result set.
//   Result column names are PostgreSQL's; a lower-case name gets back the case in which the statement
//   text (or the function's source) spells it, so `select ... as AlertStatus` arrives as AlertStatus.
//   A RAISE EXCEPTION reaches the caller as SqlException with the message text.
// * Batches and sp_executesql statements: split at top-level ';', each statement run on its own; see
//   TSql.cs for the rewritten T-SQL forms (convert/cast types and styles, [names], TOP n, dbo.,
//   as 'alias', N'..', with(nolock), EXEC, SET NOCOUNT ...; sp_executesql's @name becomes its value as an
//   untyped literal, 'text' or NULL, typed by its context); the rest are functions and
//   operators in db/00_tsql.sql (isnull, getdate, len, string +, tsql_fmt for convert styles, ...).
//   Result types: int2/4/8 -> INTN, numeric -> DECIMALN (precision/scale fitted to the values),
//   float4/8 -> FLTN, bool -> BITN, timestamp/date -> DATETIMN(8), bytea -> VARBINARY(MAX),
//   everything else -> NVARCHAR(MAX).
using System.Net;
using System.Net.Sockets;

namespace SqlStandIn;

static class Program
{
    static void Main()
    {
        int port = int.TryParse(Environment.GetEnvironmentVariable("SQLSTANDIN_PORT"), out var p) ? p : 14330;
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>One client connection: packet framing, PRELOGIN, LOGIN7, and dispatch of requests.</summary>
sealed class Session(TcpClient client)
{
    readonly NetworkStream stream = client.GetStream();
    readonly Pg pg = new();
    int packetSize = 4096;
    byte packetId;

    public void Run()
    {
        try
        {
            while (Read() is var (type, status, body) && body != null)
            {
                var o = new TdsOut();
                switch (type)
                {
                    case 0x12: Prelogin(o); break;
                    case 0x10: Login(body, o); break;
                    case 0x06: o.DoneTok(TdsOut.Done, TdsOut.Attn, 0, 0); break; // attention: nothing runs concurrently
                    case 0x01: case 0x03: case 0x0E:
                        if ((status & 0x08) != 0) pg.Reset();
                        var r = new TdsIn(body);
                        r.SkipAllHeaders();
                        if (type == 0x01) { string sql = r.Rest(); pg.Run(o, () => pg.Batch(sql, null, o, false), TdsOut.Done, null); }
                        else if (type == 0x0E) pg.Run(o, () => pg.Tm(r, o), TdsOut.Done, null);
                        else Rpc(r, o);
                        break;
                    default:
                        o.ErrorTok($"packet type {type} is not supported", null);
                        o.DoneTok(TdsOut.Done, TdsOut.Error, 0, 0);
                        break;
                }
                Send(o.M.ToArray());
                if (type == 0x10) packetSize = loginPacketSize;
            }
        }
        catch (IOException) { }
        catch (Exception ex) { Console.Error.WriteLine("[session] " + ex); }
        finally { pg.Dispose(); client.Dispose(); }
    }

    void Rpc(TdsIn r, TdsOut o)
    {
        while (r.More)
        {
            int len = r.U16();
            string name = len == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "unsupported system procedure") : r.Ucs2(len);
            r.U16(); // option flags
            var ps = new List<Param>();
            while (r.More && r.Peek is not (0x80 or 0xFE or 0xFF))
            {
                var p = new Param { Ordinal = ps.Count, Name = r.BVarChar() };
                int st = r.U8();
                p.Output = (st & 1) != 0; p.Default = (st & 2) != 0;
                p.T = r.ReadType(); p.Value = r.ReadValue(p.T);
                ps.Add(p);
            }
            if (r.More) r.U8(); // batch separator
            pg.Run(o, () => pg.Rpc(name, ps, o), TdsOut.DoneProc, name, !r.More);
        }
    }

    int loginPacketSize = 4096;

    static void Prelogin(TdsOut o)
    {
        // options VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS (off)
        byte[] head = { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 4, 4, 0, 38, 0, 1, 0xFF };
        o.Bytes(head);
        o.Bytes(new byte[] { 11, 0, 0x0B, 0xB8, 0, 0, 2, 0, 0, 0, 0, 0, 0 });
    }

    void Login(byte[] body, TdsOut o)
    {
        int size = BitConverter.ToInt32(body, 8);
        loginPacketSize = size is >= 512 and <= 32767 ? size : 4096;
        int dbAt = BitConverter.ToUInt16(body, 68), dbLen = BitConverter.ToUInt16(body, 70);
        string db = dbLen > 0 ? System.Text.Encoding.Unicode.GetString(body, dbAt, dbLen * 2) : "backoffice";
        o.EnvChange(1, db, "master");
        o.EnvChange(7, TypeInfo.Collation, Array.Empty<byte>());
        o.LoginAck();
        o.EnvChange(4, loginPacketSize.ToString(), "4096");
        o.DoneTok(TdsOut.Done, 0, 0, 0);
    }

    bool Fill(byte[] buf)
    {
        for (int at = 0, n; at < buf.Length; at += n)
            if ((n = stream.Read(buf, at, buf.Length - at)) <= 0) return false;
        return true;
    }

    /// <summary>One message: packets up to the one with the end-of-message status bit.</summary>
    (byte type, byte status, byte[] body) Read()
    {
        var ms = new MemoryStream();
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            var h = new byte[8];
            if (!Fill(h)) return (0, 0, null);
            var payload = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(payload)) return (0, 0, null);
            if (first) { type = h[0]; status = h[1]; }
            ms.Write(payload);
            if ((h[1] & 1) != 0) return (type, status, ms.ToArray());
        }
    }

    void Send(byte[] data)
    {
        int max = packetSize - 8, off = 0;
        do
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x33, ++packetId, 0 });
            stream.Write(data, off, n);
            off += n;
        } while (off < data.Length);
    }
}
