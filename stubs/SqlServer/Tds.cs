// TDS 7.4 wire helpers of the SQL Server stand-in: reading requests (LOGIN7, batches, RPC parameters,
// transaction manager requests) and writing response tokens (COLMETADATA, ROW, DONE*, ERROR,
// ENVCHANGE, LOGINACK, RETURNSTATUS, RETURNVALUE).
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlStandIn;

/// <summary>A TDS type: token type byte, max length (0xFFFF = MAX/PLP), precision and scale.</summary>
sealed class TypeInfo
{
    public byte Type; public int MaxLen; public byte Prec, Scale;
    public const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, DecN = 0x6A, NumN = 0x6C, MoneyN = 0x6E, DateTimN = 0x6F,
        DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, DtoN = 0x2B, Guid = 0x24, VarBin = 0xA5, Bin = 0xAD,
        VarChar = 0xA7, Char = 0xAF, NVarChar = 0xE7, NChar = 0xEF, Text = 0x23, NText = 0x63, Image = 0x22, Xml = 0xF1;
    public TypeInfo(byte type, int maxLen = 0, byte prec = 0, byte scale = 0) { Type = type; MaxLen = maxLen; Prec = prec; Scale = scale; }
    public bool UShortLen => Type is VarBin or Bin or VarChar or Char or NVarChar or NChar;
    public bool Plp => Type == Xml || (UShortLen && MaxLen == 0xFFFF);
    public bool Collated => Type is VarChar or Char or NVarChar or NChar or Text or NText;
    public bool Unicode => Type is NVarChar or NChar or NText or Xml;
    public bool Stringy => Type is VarChar or Char or NVarChar or NChar or Text or NText or Xml;
    /// <summary>Types whose values the writer can encode (used to mirror an OUTPUT parameter's type).</summary>
    public bool Writable => Type is IntN or BitN or FltN or DecN or NumN or MoneyN or DateTimN or VarBin or Bin
        or VarChar or Char or NVarChar or NChar;
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    public static TypeInfo NVarMax => new(NVarChar, 0xFFFF);

    /// <summary>Column type for a .NET type that Npgsql reads; decimals get a precision/scale that fits all values.</summary>
    public static TypeInfo For(Type t, IEnumerable<object> values)
    {
        if (t == typeof(short)) return new(IntN, 2);
        if (t == typeof(int)) return new(IntN, 4);
        if (t == typeof(long)) return new(IntN, 8);
        if (t == typeof(byte)) return new(IntN, 1);
        if (t == typeof(float)) return new(FltN, 4);
        if (t == typeof(double)) return new(FltN, 8);
        if (t == typeof(bool)) return new(BitN, 1);
        // DateTime and DateOnly values are both sent as the 8-byte legacy datetime type. Date
        // columns therefore reach the client as datetime, and time fractions are rounded to 1/300
        // second, whereas SQL Server sends date and datetime2 columns in their own types.
        if (t == typeof(DateTime) || t == typeof(DateOnly)) return new(DateTimN, 8);
        if (t == typeof(byte[])) return new(VarBin, 0xFFFF);
        if (t != typeof(decimal)) return NVarMax;
        int scale = 0, ip = 1;
        foreach (var v in values)
            if (v is decimal d)
            {
                scale = Math.Max(scale, d.Scale);
                ip = Math.Max(ip, decimal.Truncate(Math.Abs(d)).ToString(CultureInfo.InvariantCulture).Length);
            }
        return new(DecN, 17, (byte)Math.Min(38, ip + scale), (byte)scale);
    }
}

/// <summary>One RPC parameter as the client sent it; Value is a string (invariant/ISO text), byte[] or null.</summary>
sealed class Param
{
    public string Name; public TypeInfo T; public bool Output, Default; public object Value; public int Ordinal;
}

/// <summary>Reads a request payload (little endian).</summary>
sealed class TdsIn
{
    readonly byte[] b; public int Pos;
    public TdsIn(byte[] buf) { b = buf; }
    public bool More => Pos < b.Length;
    public byte Peek => b[Pos];
    public byte U8() => b[Pos++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(Pos)); Pos += 2; return v; }
    public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
    public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(b.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var r = b.AsSpan(Pos, n).ToArray(); Pos += n; return r; }
    public string Ucs2(int chars) { var s = Encoding.Unicode.GetString(b, Pos, chars * 2); Pos += chars * 2; return s; }
    public string BVarChar() => Ucs2(U8());
    public string Rest() => Ucs2((b.Length - Pos) / 2);
    /// <summary>ALL_HEADERS (TDS 7.2+) precede batches, RPCs and transaction manager requests.</summary>
    public void SkipAllHeaders() { if (b.Length - Pos >= 4) { int n = I32(); Pos += n - 4; } }

    public TypeInfo ReadType()
    {
        var t = new TypeInfo(U8());
        switch (t.Type)
        {
            case 0x30: case 0x32: t.MaxLen = 1; break;             // INT1, BIT
            case 0x34: t.MaxLen = 2; break;                         // INT2
            case 0x38: case 0x3A: case 0x3B: case 0x7A: t.MaxLen = 4; break; // INT4, DATETIM4, FLT4, MONEY4
            case 0x3C: case 0x3D: case 0x3E: case 0x7F: t.MaxLen = 8; break; // MONEY, DATETIME, FLT8, INT8
            case 0x1F: case TypeInfo.DateN: break;
            case TypeInfo.TimeN: case TypeInfo.DateTime2N: case TypeInfo.DtoN: t.Scale = U8(); break;
            case TypeInfo.DecN: case TypeInfo.NumN: t.MaxLen = U8(); t.Prec = U8(); t.Scale = U8(); break;
            case TypeInfo.Text: case TypeInfo.NText: case TypeInfo.Image: case 0x62: t.MaxLen = I32(); break;
            case TypeInfo.Xml: if (U8() != 0) { BVarChar(); BVarChar(); Ucs2(U16()); } break;
            default:
                if (t.UShortLen) t.MaxLen = U16(); else t.MaxLen = U8(); // byte-length types: INTN, FLTN, GUID, ...
                break;
        }
        // The collation the client sends is skipped, and ReadValue later decodes non-Unicode bytes
        // as Latin-1 whatever that collation's code page is.
        if (t.Collated) Pos += 5;
        return t;
    }

    byte[] ReadPlp()
    {
        ulong total = U64();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int n; (n = I32()) != 0;) ms.Write(Bytes(n));
        return ms.ToArray();
    }

    /// <summary>Reads one value of type t as text for PostgreSQL (ISO dates, invariant numbers), byte[] or null.</summary>
    public object ReadValue(TypeInfo t)
    {
        byte[] raw;
        if (t.Plp) raw = ReadPlp();
        else if (t.UShortLen) { int n = U16(); raw = n == 0xFFFF ? null : Bytes(n); }
        else if (t.Type is TypeInfo.Text or TypeInfo.NText or TypeInfo.Image or 0x62)
        {
            int n = I32(); raw = n == -1 ? null : Bytes(n);
        }
        else if (t.Type is 0x1F) raw = null;
        else if (t.Type is 0x30 or 0x32 or 0x34 or 0x38 or 0x3A or 0x3B or 0x7A or 0x3C or 0x3D or 0x3E or 0x7F) raw = Bytes(t.MaxLen);
        else { int n = U8(); raw = n == 0 ? null : Bytes(n); }
        if (raw == null) return null;
        var inv = CultureInfo.InvariantCulture;
        switch (t.Type)
        {
            case TypeInfo.IntN: case 0x30: case 0x34: case 0x38: case 0x7F:
                return (raw.Length switch { 1 => raw[0], 2 => BitConverter.ToInt16(raw), 4 => BitConverter.ToInt32(raw), _ => BitConverter.ToInt64(raw) }).ToString(inv);
            case TypeInfo.BitN: case 0x32: return raw[0] != 0 ? "1" : "0";
            case TypeInfo.FltN: case 0x3B: case 0x3E:
                return raw.Length == 4 ? BitConverter.ToSingle(raw).ToString("R", inv) : BitConverter.ToDouble(raw).ToString("R", inv);
            case TypeInfo.DecN: case TypeInfo.NumN:
            {
                var digits = new BigInteger(raw.AsSpan(1), isUnsigned: true).ToString().PadLeft(t.Scale + 1, '0');
                if (t.Scale > 0) digits = digits.Insert(digits.Length - t.Scale, ".");
                return (raw[0] == 0 ? "-" : "") + digits;
            }
            case TypeInfo.MoneyN: case 0x3C: case 0x7A:
                return (raw.Length == 4 ? BitConverter.ToInt32(raw) / 10000m
                    : (((long)BitConverter.ToInt32(raw, 0) << 32) | BitConverter.ToUInt32(raw, 4)) / 10000m).ToString(inv);
            case TypeInfo.DateTimN: case 0x3A: case 0x3D:
                var dt = raw.Length == 4
                    ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(raw, 0)).AddMinutes(BitConverter.ToUInt16(raw, 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(raw, 0)).AddTicks(BitConverter.ToUInt32(raw, 4) * 100000L / 3);
                return dt.ToString("yyyy-MM-dd HH:mm:ss.fff", inv);
            case TypeInfo.DateN: return Date3(raw, 0).ToString("yyyy-MM-dd", inv);
            case TypeInfo.TimeN: return new DateTime(Time(raw, t.Scale)).ToString("HH:mm:ss.ffffff", inv);
            case TypeInfo.DateTime2N: case TypeInfo.DtoN:
            {
                int timeLen = raw.Length - (t.Type == TypeInfo.DtoN ? 5 : 3);
                var d = Date3(raw, timeLen).AddTicks(Time(raw.AsSpan(0, timeLen).ToArray(), t.Scale));
                if (t.Type == TypeInfo.DateTime2N) return d.ToString("yyyy-MM-dd HH:mm:ss.ffffff", inv);
                int off = BitConverter.ToInt16(raw, raw.Length - 2);
                return new DateTimeOffset(d.AddMinutes(off), TimeSpan.FromMinutes(off)).ToString("yyyy-MM-dd HH:mm:ss.ffffffzzz", inv);
            }
            case TypeInfo.Guid: return new Guid(raw).ToString();
            case TypeInfo.VarBin: case TypeInfo.Bin: case TypeInfo.Image: case 0x25: case 0x2D: return raw;
            // SQL Server decodes by the collation's code page, but here non-Unicode bytes are read
            // as Latin-1, so bytes 0x80 to 0x9F give control characters rather than Windows-1252
            // characters.
            default: return t.Unicode ? Encoding.Unicode.GetString(raw) : Encoding.Latin1.GetString(raw);
        }
    }

    static DateTime Date3(byte[] r, int at) => new DateTime(1, 1, 1).AddDays(r[at] | r[at + 1] << 8 | r[at + 2] << 16);
    static long Time(byte[] r, int scale)
    {
        long v = 0;
        for (int i = r.Length - 1; i >= 0; i--) v = v << 8 | r[i];
        for (int i = scale; i < 7; i++) v *= 10;
        return v;
    }
}

/// <summary>Builds a response message; Session splits it into packets.</summary>
sealed class TdsOut
{
    public readonly MemoryStream M = new();
    public const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    public const int More = 0x01, Error = 0x02, Count = 0x10, Attn = 0x20;
    public void U8(int v) => M.WriteByte((byte)v);
    public void U16(int v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(s, (ushort)v); M.Write(s); }
    public void I32(int v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(s, v); M.Write(s); }
    public void U64(ulong v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteUInt64LittleEndian(s, v); M.Write(s); }
    public void Bytes(byte[] b) => M.Write(b);
    public void Ucs2(string s) => M.Write(Encoding.Unicode.GetBytes(s));
    public void BVarChar(string s) { s ??= ""; if (s.Length > 255) s = s[..255]; U8(s.Length); Ucs2(s); }
    public void UsVarChar(string s) { if (s.Length > 32000) s = s[..32000]; U16(s.Length); Ucs2(s); }

    /// <summary>Writes token, a USHORT length placeholder, the body, and patches the length.</summary>
    void Sized(byte token, Action body)
    {
        U8(token); long at = M.Position; U16(0); body();
        long end = M.Position; M.Position = at; U16((int)(end - at - 2)); M.Position = end;
    }

    public void DoneTok(byte token, int status, int curCmd, long count) { U8(token); U16(status); U16(curCmd); U64((ulong)Math.Max(0, count)); }
    public void ErrorTok(string msg, string proc, byte cls = 16, int number = 50000, bool info = false) =>
        Sized(info ? (byte)0xAB : (byte)0xAA, () => { I32(number); U8(1); U8(cls); UsVarChar(msg ?? ""); BVarChar("SQLSTANDIN"); BVarChar(proc ?? ""); I32(1); });
    public void EnvChange(byte type, byte[] newV, byte[] oldV) =>
        Sized(0xE3, () => { U8(type); U8(newV.Length); Bytes(newV); U8(oldV.Length); Bytes(oldV); });
    public void EnvChange(byte type, string newV, string oldV) =>
        Sized(0xE3, () => { U8(type); BVarChar(newV); BVarChar(oldV); });
    /// <summary>
    /// The LOGINACK body is fixed and does not depend on anything the client sent in LOGIN7.
    /// </summary>
    public void LoginAck() => Sized(0xAD, () => { U8(1); Bytes(new byte[] { 0x74, 0, 0, 4 }); BVarChar("Microsoft SQL Server"); Bytes(new byte[] { 11, 0, 0x0B, 0xB8 }); });
    public void ReturnStatus(int v) { U8(0x79); I32(v); }
    public void ReturnValue(Param p, object v)
    {
        var t = p.T != null && p.T.Writable ? p.T : v == null ? p.T != null && p.T.Stringy ? TypeInfo.NVarMax : new TypeInfo(TypeInfo.IntN, 4)
            : TypeInfo.For(v.GetType(), new[] { v });
        U8(0xAC); U16(p.Ordinal); BVarChar(p.Name); U8(1); I32(0); U16(0x0009); TypeW(t); Value(t, v);
    }

    public void ColMeta(string[] names, TypeInfo[] types)
    {
        U8(0x81); U16(names.Length);
        for (int i = 0; i < names.Length; i++) { I32(0); U16(0x0009); TypeW(types[i]); BVarChar(names[i]); }
    }

    public void Row(TypeInfo[] types, object[] values)
    {
        U8(0xD1);
        for (int i = 0; i < types.Length; i++) Value(types[i], values[i]);
    }

    public void TypeW(TypeInfo t)
    {
        U8(t.Type);
        switch (t.Type)
        {
            // DECIMAL and NUMERIC metadata always declares 17 bytes, and Value always writes 17,
            // whereas SQL Server picks 5, 9, 13 or 17 from the precision.
            case TypeInfo.DecN: case TypeInfo.NumN: U8(17); U8(Math.Max((int)t.Prec, 1)); U8(t.Scale); break;
            case TypeInfo.DateN: break;
            default:
                if (t.UShortLen) U16(t.MaxLen); else U8(t.MaxLen);
                if (t.Collated) Bytes(TypeInfo.Collation);
                break;
        }
    }

    void Plp(byte[] d)
    {
        if (d == null) { U64(ulong.MaxValue); return; }
        U64((ulong)d.Length);
        for (int i = 0; i < d.Length; i += 0x10000) { int n = Math.Min(0x10000, d.Length - i); I32(n); M.Write(d, i, n); }
        I32(0);
    }

    static string Str(object v) => v switch
    {
        null => null,
        string s => s,
        bool b => b ? "1" : "0",
        DateTime d => d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.FFFFFF", CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        Array a => string.Join(",", a.Cast<object>().Select(Str)),
        _ => v.ToString()
    };

    /// <summary>Writes one value in type t (converting from whatever Npgsql gave).</summary>
    public void Value(TypeInfo t, object v)
    {
        var inv = CultureInfo.InvariantCulture;
        if (v is DBNull) v = null;
        switch (t.Type)
        {
            case TypeInfo.IntN:
                if (v == null) { U8(0); return; }
                long x = v is bool flag ? (flag ? 1 : 0) : Convert.ToInt64(v is string s0 ? decimal.Parse(s0, inv) : v, inv);
                U8(t.MaxLen); for (int i = 0; i < t.MaxLen; i++) U8((int)(x >> (8 * i)));
                return;
            case TypeInfo.BitN:
                if (v == null) { U8(0); return; }
                U8(1); U8(v is bool b ? (b ? 1 : 0) : v is string s1 ? (s1 is "1" or "true" or "True" or "Y" ? 1 : 0) : Convert.ToDecimal(v, inv) != 0 ? 1 : 0);
                return;
            case TypeInfo.FltN:
                if (v == null) { U8(0); return; }
                U8(t.MaxLen); double dbl = Convert.ToDouble(v, inv);
                Bytes(t.MaxLen == 4 ? BitConverter.GetBytes((float)dbl) : BitConverter.GetBytes(dbl));
                return;
            case TypeInfo.DecN: case TypeInfo.NumN:
            {
                if (v == null) { U8(0); return; }
                decimal d = Math.Round(Convert.ToDecimal(v, inv), Math.Min((int)t.Scale, 28));
                var bits = decimal.GetBits(d);
                var mag = (new BigInteger((uint)bits[2]) << 64 | new BigInteger((uint)bits[1]) << 32 | (uint)bits[0])
                          * BigInteger.Pow(10, t.Scale - ((bits[3] >> 16) & 0xFF));
                var buf = new byte[16]; mag.TryWriteBytes(buf, out _, isUnsigned: true);
                U8(17); U8(bits[3] < 0 ? 0 : 1); Bytes(buf);
                return;
            }
            case TypeInfo.MoneyN:
            {
                if (v == null) { U8(0); return; }
                long m = (long)Math.Round(Convert.ToDecimal(v, inv) * 10000m);
                U8(t.MaxLen);
                if (t.MaxLen == 4) I32((int)m); else { I32((int)(m >> 32)); I32((int)m); }
                return;
            }
            case TypeInfo.DateTimN:
            {
                if (v == null) { U8(0); return; }
                // A UTC DateTime is converted to this process's local time before encoding,
                // because the datetime type carries no time zone.
                var dt = v is DateTime d0 ? (d0.Kind == DateTimeKind.Utc ? d0.ToLocalTime() : d0)
                    : v is DateOnly d1 ? d1.ToDateTime(TimeOnly.MinValue) : Convert.ToDateTime(v, inv);
                var baseDate = new DateTime(1900, 1, 1);
                U8(t.MaxLen);
                if (t.MaxLen == 4) { U16((dt.Date - baseDate).Days); U16((int)Math.Round(dt.TimeOfDay.TotalMinutes)); return; }
                long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 3 / 100000.0);
                int days = (dt.Date - baseDate).Days;
                if (ticks >= 300L * 86400) { ticks = 0; days++; }
                I32(days); I32((int)ticks);
                return;
            }
            case TypeInfo.VarBin: case TypeInfo.Bin:
            {
                var d = v as byte[] ?? (v == null ? null : Encoding.UTF8.GetBytes(Str(v)));
                if (t.Plp) Plp(d);
                else if (d == null) U16(0xFFFF);
                else { if (d.Length > t.MaxLen) d = d[..t.MaxLen]; U16(d.Length); Bytes(d); }
                return;
            }
            default: // character types
            {
                var s = Str(v);
                // Non-Unicode text is written as Latin-1, and .NET replaces each character outside
                // Latin-1 with '?'.
                var d = s == null ? null : t.Unicode ? Encoding.Unicode.GetBytes(s) : Encoding.Latin1.GetBytes(s);
                if (t.Plp) Plp(d);
                else if (d == null) U16(0xFFFF);
                else { if (d.Length > t.MaxLen) d = d[..t.MaxLen]; U16(d.Length); Bytes(d); }
                return;
            }
        }
    }
}
