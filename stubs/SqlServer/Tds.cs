// Stands in for Microsoft SQL Server for the galnorel tests and runs.
// This file: the TDS 7.4 protocol as Mono's System.Data.SqlClient speaks it. PRELOGIN (no
// encryption), LOGIN7, SQL batches, RPC (sp_executesql), attention, reset-connection, and
// SqlBulkCopy's bulk load; result sets go out as COLMETADATA/ROW/DONE tokens.
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Reads little-endian TDS data.</summary>
sealed class Cursor
{
    public readonly byte[] B;
    public int P;
    public Cursor(byte[] b, int p = 0) { B = b; P = p; }
    public bool End => P >= B.Length;
    public byte U8() => B[P++];
    public ushort U16() { var v = BitConverter.ToUInt16(B, P); P += 2; return v; }
    public uint U32() { var v = BitConverter.ToUInt32(B, P); P += 4; return v; }
    public ulong U64() { var v = BitConverter.ToUInt64(B, P); P += 8; return v; }
    public byte[] Bytes(int n) { var r = B.AsSpan(P, n).ToArray(); P += n; return r; }
    public string Ucs2(int chars) { var s = Encoding.Unicode.GetString(B, P, chars * 2); P += chars * 2; return s; }
    public string BVarChar() => Ucs2(U8());
}

/// <summary>A TYPE_INFO as the client sends it (RPC parameters, bulk load columns).</summary>
sealed class TdsType
{
    public byte Id;
    public int MaxLen;
    public byte Prec, Scale;
    public bool Fixed;
    public bool Plp => MaxLen == 0xFFFF && Id is 0xA5 or 0xA7 or 0xAD or 0xAF or 0xE7 or 0xEF or 0xF1;
}

/// <summary>Builds a token stream.</summary>
sealed class TokenWriter
{
    readonly MemoryStream ms = new();
    public byte[] ToArray() => ms.ToArray();
    public int Length => (int)ms.Length;
    public void U8(int b) => ms.WriteByte((byte)b);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void U32(uint v) { U16((int)(v & 0xFFFF)); U16((int)(v >> 16)); }
    public void I32(int v) => U32((uint)v);
    public void I64(long v) { U32((uint)v); U32((uint)((ulong)v >> 32)); }
    public void Bytes(byte[] b) => ms.Write(b);
    public void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void BVarByte(byte[] b) { U8(b.Length); Bytes(b); }

    /// <summary>A token whose body starts with a 2-byte length.</summary>
    public void Sized(int token, Action<TokenWriter> body)
    {
        var inner = new TokenWriter();
        body(inner);
        U8(token); U16(inner.Length); Bytes(inner.ToArray());
    }

    public void Done(int token, int status, int cmd, long count) { U8(token); U16(status); U16(cmd); I64(count); }

    public void Message(bool error, int number, string msg, int cls = 16, int state = 1) => Sized(error ? 0xAA : 0xAB, w =>
    {
        w.I32(number); w.U8(state); w.U8(cls);
        w.UsVarChar(msg.Length > 4000 ? msg.Substring(0, 4000) : msg);
        w.BVarChar("SQLSTANDIN"); w.BVarChar(""); w.I32(1);
    });

    public void EnvChange(int type, string newValue, string oldValue) => Sized(0xE3, w => { w.U8(type); w.BVarChar(newValue); w.BVarChar(oldValue); });
    public void EnvChange(int type, byte[] newValue, byte[] oldValue) => Sized(0xE3, w => { w.U8(type); w.BVarByte(newValue); w.BVarByte(oldValue); });
}

static class Tds
{
    /// <summary>SQL_Latin1_General_CP1_CI_AS as TDS writes a collation.</summary>
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // ---------------------------------------------------------------- reading client values
    public static TdsType ReadType(Cursor c)
    {
        var t = new TdsType { Id = c.U8() };
        switch (t.Id)
        {
            case 0x1F: t.Fixed = true; break;
            case 0x30: case 0x32: t.Fixed = true; t.MaxLen = 1; break;
            case 0x34: t.Fixed = true; t.MaxLen = 2; break;
            case 0x38: case 0x3A: case 0x3B: case 0x7A: t.Fixed = true; t.MaxLen = 4; break;
            case 0x3C: case 0x3D: case 0x3E: case 0x7F: t.Fixed = true; t.MaxLen = 8; break;
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: t.MaxLen = c.U8(); break;
            case 0x6A: case 0x6C: t.MaxLen = c.U8(); t.Prec = c.U8(); t.Scale = c.U8(); break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B: t.Scale = c.U8(); break;
            case 0xA5: case 0xAD: t.MaxLen = c.U16(); break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.MaxLen = c.U16(); c.P += 5; break;
            case 0x22: t.MaxLen = (int)c.U32(); break;
            case 0x23: case 0x63: t.MaxLen = (int)c.U32(); c.P += 5; break;
            case 0xF1:
                t.MaxLen = 0xFFFF;
                if (c.U8() != 0) { c.BVarChar(); c.BVarChar(); c.Ucs2(c.U16()); }
                break;
            case 0x62: t.MaxLen = (int)c.U32(); break;
            // Any type id not listed here throws, and the caller turns that into error 50000,
            // while SQL Server accepts every TDS data type in RPC parameters and bulk loads.
            default: throw new NotSupportedException($"TDS data type 0x{t.Id:X2} is not supported by this stand-in.");
        }
        return t;
    }

    static byte[] ReadPlp(Cursor c)
    {
        ulong total = c.U64();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (uint n; (n = c.U32()) != 0; c.P += (int)n) ms.Write(c.B, c.P, (int)n);
        return ms.ToArray();
    }

    static DateTime DateFromDays(byte[] b, int at) => new DateTime(1, 1, 1).AddDays(b[at] | (b[at + 1] << 8) | (b[at + 2] << 16));

    static TimeSpan TimeFromBytes(byte[] b, int len, int scale)
    {
        ulong v = 0;
        for (int i = len - 1; i >= 0; i--) v = (v << 8) | b[i];
        return TimeSpan.FromTicks((long)(v * (ulong)Math.Pow(10, 7 - scale)));
    }

    /// <summary>A value as SQLite takes it: long, double, string (datetimes as 'yyyy-MM-dd HH:mm:ss.fff'), byte[] or null.</summary>
    public static object ReadValue(Cursor c, TdsType t)
    {
        int len;
        if (t.Fixed) len = t.MaxLen;
        else if (t.Plp)
        {
            var b = ReadPlp(c);
            return b == null ? null : t.Id is 0xA5 or 0xAD ? b : t.Id is 0xA7 or 0xAF ? Encoding.Latin1.GetString(b) : Encoding.Unicode.GetString(b);
        }
        else if (t.Id is 0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF) { len = c.U16(); if (len == 0xFFFF) return null; }
        else if (t.Id is 0x22 or 0x23 or 0x63 or 0x62) { uint l = c.U32(); if (l == uint.MaxValue || (t.Id == 0x62 && l == 0)) return null; len = (int)l; }
        else len = c.U8();
        if (len == 0 && !(t.Id is 0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF or 0x22 or 0x23 or 0x63)) return null;
        var d = c.Bytes(len);
        switch (t.Id)
        {
            case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x26: case 0x68:
                return len switch { 1 => (long)d[0], 2 => (long)BitConverter.ToInt16(d), 4 => (long)BitConverter.ToInt32(d), _ => BitConverter.ToInt64(d) };
            case 0x3B: case 0x3E: case 0x6D:
                return len == 4 ? (double)BitConverter.ToSingle(d) : BitConverter.ToDouble(d);
            case 0x3C: case 0x7A: case 0x6E:
                long m = len == 4 ? BitConverter.ToInt32(d) : ((long)BitConverter.ToInt32(d, 0) << 32) | BitConverter.ToUInt32(d, 4);
                return (double)(m / 10000m);
            case 0x3A: case 0x3D: case 0x6F:
                var dt = len == 4
                    ? Conv.Base.AddDays(BitConverter.ToUInt16(d, 0)).AddMinutes(BitConverter.ToUInt16(d, 2))
                    : Conv.Base.AddDays(BitConverter.ToInt32(d, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, 4) * 10 / 3.0));
                return Conv.Canon(dt);
            case 0x6A: case 0x6C:
                var mag = new BigInteger(d.AsSpan(1), isUnsigned: true);
                if (d[0] == 0) mag = -mag;
                if (t.Scale == 0 && mag >= long.MinValue && mag <= long.MaxValue) return (long)mag;
                return (double)mag / Math.Pow(10, t.Scale);
            case 0x24: return new Guid(d).ToString().ToUpperInvariant();
            case 0x28: return Conv.Canon(DateFromDays(d, 0));
            case 0x29: return TimeFromBytes(d, len, t.Scale).ToString(@"hh\:mm\:ss\.fffffff", Inv);
            case 0x2A: return Conv.Canon(DateFromDays(d, len - 3).Add(TimeFromBytes(d, len - 3, t.Scale)));
            case 0x2B: return Conv.Canon(DateFromDays(d, len - 5).Add(TimeFromBytes(d, len - 5, t.Scale)));
            case 0xA5: case 0xAD: case 0x22: return d;
            case 0xA7: case 0xAF: case 0x23: return Encoding.Latin1.GetString(d);
            case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(d);
            default: return null;
        }
    }

    // ---------------------------------------------------------------- writing results
    static int DecLen(int prec) => prec <= 9 ? 5 : prec <= 19 ? 9 : prec <= 28 ? 13 : 17;

    public static void ColMetadata(TokenWriter w, List<Col> cols)
    {
        w.U8(0x81);
        w.U16(cols.Count);
        foreach (var c in cols)
        {
            w.U32(0);
            w.U16(0x01 | 0x08 | (c.Identity ? 0x10 : 0));   // always "nullable": the client reads non-nullable columns as fixed-length types
            var t = c.Type;
            switch (t.Kind)
            {
                case SqlKind.Int: w.U8(0x26); w.U8(4); break;
                case SqlKind.BigInt: w.U8(0x26); w.U8(8); break;
                case SqlKind.SmallInt: w.U8(0x26); w.U8(2); break;
                case SqlKind.TinyInt: w.U8(0x26); w.U8(1); break;
                case SqlKind.Bit: w.U8(0x68); w.U8(1); break;
                case SqlKind.Decimal: w.U8(0x6A); w.U8(17); w.U8(t.Prec); w.U8(t.Scale); break;   // as SQL Server does; SqlBulkCopy writes this length
                case SqlKind.Money: w.U8(0x6E); w.U8(8); break;
                case SqlKind.SmallMoney: w.U8(0x6E); w.U8(4); break;
                case SqlKind.Float: w.U8(0x6D); w.U8(8); break;
                case SqlKind.Real: w.U8(0x6D); w.U8(4); break;
                case SqlKind.DateTime: w.U8(0x6F); w.U8(8); break;
                case SqlKind.Binary: w.U8(0xA5); w.U16(t.Max ? 0xFFFF : 8000); break;
                // Every kind not matched above, dates and uniqueidentifier among them, is
                // described as nvarchar(4000) or nvarchar(max) in a fixed collation. SQL Server
                // describes such columns with their own TDS types, so a client here reads them
                // back as strings.
                default: w.U8(0xE7); w.U16(t.Max ? 0xFFFF : 8000); w.Bytes(Collation); break;
            }
            w.BVarChar(c.Name.Length > 128 ? c.Name.Substring(0, 128) : c.Name);
        }
    }

    public static void Row(TokenWriter w, List<Col> cols, object[] row)
    {
        w.U8(0xD1);
        for (int i = 0; i < cols.Count; i++) Value(w, cols[i].Type, row[i]);
    }

    static long? Long(object v) => v switch
    {
        long l => l,
        double d when !double.IsNaN(d) && Math.Abs(d) < 9.2e18 => (long)Math.Truncate(d),
        string s => Conv.Number(s) switch { long l => l, double d when Math.Abs(d) < 9.2e18 => (long)Math.Truncate(d), _ => null },
        _ => null
    };

    static decimal? Dec(object v)
    {
        try
        {
            return v switch
            {
                long l => l,
                double d when !double.IsNaN(d) && !double.IsInfinity(d) => (decimal)d,
                string s => Conv.Number(s) switch { long l => l, double d => (decimal)d, _ => null },
                _ => null
            };
        }
        catch (OverflowException) { return null; }
    }

    static void Plp(TokenWriter w, byte[] b)
    {
        if (b == null) { w.I64(-1); return; }
        w.I64(b.Length);
        if (b.Length > 0) { w.U32((uint)b.Length); w.Bytes(b); }
        w.U32(0);
    }

    static void Value(TokenWriter w, TypeSpec t, object v)
    {
        switch (t.Kind)
        {
            case SqlKind.Int: case SqlKind.BigInt: case SqlKind.SmallInt: case SqlKind.TinyInt:
                {
                    var l = Long(v);
                    if (l == null) { w.U8(0); break; }
                    switch (t.Kind)
                    {
                        case SqlKind.Int: w.U8(4); w.I32((int)l.Value); break;
                        case SqlKind.BigInt: w.U8(8); w.I64(l.Value); break;
                        case SqlKind.SmallInt: w.U8(2); w.U16((int)(short)l.Value); break;
                        default: w.U8(1); w.U8((int)l.Value); break;
                    }
                    break;
                }
            case SqlKind.Bit:
                {
                    var l = Long(v);
                    if (l == null) w.U8(0); else { w.U8(1); w.U8(l.Value != 0 ? 1 : 0); }
                    break;
                }
            case SqlKind.Decimal:
                {
                    var d = Dec(v);
                    if (d == null) { w.U8(0); break; }
                    var r = Math.Round(d.Value, Math.Min(t.Scale, 28), MidpointRounding.AwayFromZero);
                    var digits = Math.Abs(r).ToString("F" + t.Scale, Inv).Replace(".", "");
                    var mag = BigInteger.Parse(digits, Inv).ToByteArray(isUnsigned: true);
                    int len = Math.Max(DecLen(t.Prec), mag.Length <= 4 ? 5 : mag.Length <= 8 ? 9 : mag.Length <= 12 ? 13 : 17);
                    w.U8(len); w.U8(r >= 0 ? 1 : 0);
                    var buf = new byte[len - 1];
                    Array.Copy(mag, buf, Math.Min(mag.Length, buf.Length));
                    w.Bytes(buf);
                    break;
                }
            case SqlKind.Money: case SqlKind.SmallMoney:
                {
                    var d = Dec(v);
                    if (d == null || Math.Abs(d.Value) >= 922337203685477m) { w.U8(0); break; }
                    long m = (long)Math.Round(d.Value * 10000m, MidpointRounding.AwayFromZero);
                    if (t.Kind == SqlKind.SmallMoney) { w.U8(4); w.I32((int)m); }
                    else { w.U8(8); w.I32((int)(m >> 32)); w.U32((uint)m); }
                    break;
                }
            case SqlKind.Float: case SqlKind.Real:
                {
                    double? d = v is long l ? l : v is double x ? x : v is string s ? Conv.Double(s) : null;
                    if (d == null) w.U8(0);
                    else if (t.Kind == SqlKind.Real) { w.U8(4); w.Bytes(BitConverter.GetBytes((float)d.Value)); }
                    else { w.U8(8); w.Bytes(BitConverter.GetBytes(d.Value)); }
                    break;
                }
            case SqlKind.DateTime:
                {
                    if (v == null || v is byte[] || !Conv.TryDate(v, out var dt) || dt < new DateTime(1753, 1, 1)) { w.U8(0); break; }
                    int days = (int)(dt.Date - Conv.Base).TotalDays;
                    long ticks = (long)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                    if (ticks >= 25920000) { days++; ticks = 0; }
                    w.U8(8); w.I32(days); w.U32((uint)ticks);
                    break;
                }
            case SqlKind.Binary:
                {
                    byte[] b = v switch { null => null, byte[] x => x, string s => Encoding.UTF8.GetBytes(s), _ => Encoding.UTF8.GetBytes(Conv.ToText(v, null, null)) };
                    if (t.Max) Plp(w, b);
                    else if (b == null) w.U16(0xFFFF);
                    else { w.U16(b.Length); w.Bytes(b); }
                    break;
                }
            default:
                {
                    string s = Conv.ToText(v, null, null);
                    byte[] b = s == null ? null : Encoding.Unicode.GetBytes(s);
                    if (t.Max) Plp(w, b);
                    else if (b == null) w.U16(0xFFFF);
                    else { w.U16(b.Length); w.Bytes(b); }
                    break;
                }
        }
    }
}

/// <summary>One client connection.</summary>
sealed class TdsSession
{
    readonly TcpClient client;
    readonly NetworkStream ns;
    readonly string dataDir;
    readonly int spid;
    int packetSize = 4096;
    Engine engine;
    string loginCatalog;

    public TdsSession(TcpClient client, string dataDir, int spid)
    {
        this.client = client;
        ns = client.GetStream();
        this.dataDir = dataDir;
        this.spid = spid;
    }

    public void Run()
    {
        try
        {
            while (Read() is var (type, status, payload))
            {
                try { Dispatch(type, status, payload); }
                catch (Exception ex) when (ex is not IOException)
                {
                    if (Engine.Log) Console.Error.WriteLine($"[{spid}] protocol error: {ex}");
                    var w = new TokenWriter();
                    w.Message(true, 50000, ex.Message, 16);
                    w.Done(0xFD, 0x02, 0, 0);
                    Send(w.ToArray());
                }
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        finally
        {
            engine?.Dispose();
            client.Close();
        }
    }

    bool ReadExact(byte[] b)
    {
        int off = 0;
        while (off < b.Length)
        {
            int n = ns.Read(b, off, b.Length - off);
            if (n <= 0) return false;
            off += n;
        }
        return true;
    }

    (byte type, byte status, byte[] payload)? Read()
    {
        var ms = new MemoryStream();
        byte type = 0, status = 0;
        bool first = true;
        var h = new byte[8];
        while (true)
        {
            if (!ReadExact(h)) return null;
            int len = (h[2] << 8) | h[3];
            var body = new byte[Math.Max(0, len - 8)];
            if (!ReadExact(body)) return null;
            if (first) { type = h[0]; status = h[1]; first = false; }
            ms.Write(body);
            if ((h[1] & 0x01) != 0) return (type, status, ms.ToArray());
        }
    }

    void Send(byte[] data)
    {
        int max = packetSize - 8, off = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - off);
            var p = new byte[n + 8];
            p[0] = 0x04;
            p[1] = (byte)(off + n >= data.Length ? 1 : 0);
            p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
            p[4] = (byte)(spid >> 8); p[5] = (byte)spid;
            p[6] = id++;
            Buffer.BlockCopy(data, off, p, 8, n);
            ns.Write(p);
            off += n;
        } while (off < data.Length);
        ns.Flush();
    }

    void Dispatch(byte type, byte status, byte[] payload)
    {
        if ((status & 0x18) != 0 && engine != null && type is 0x01 or 0x03) engine.Reset(loginCatalog);
        switch (type)
        {
            case 0x12: PreLogin(); break;
            case 0x10: Login(payload); break;
            case 0x01: Batch(payload); break;
            case 0x03: Rpc(payload); break;
            case 0x07: BulkLoad(payload); break;
            // An attention only gets its DONE reply with the attention bit set. Each request has
            // already run to its end before the next packet is read, so nothing is cancelled,
            // unlike SQL Server, which stops the running request.
            case 0x06: { var w = new TokenWriter(); w.Done(0xFD, 0x20, 0, 0); Send(w.ToArray()); break; }
            default: throw new NotSupportedException($"TDS message type 0x{type:X2} is not supported by this stand-in.");
        }
    }

    /// <summary>
    /// The reply always offers ENCRYPTION as not supported and never starts a TLS handshake, so the
    /// login and every later packet travel in clear text. SQL Server, by contrast, supports
    /// encryption and can require it.
    /// </summary>
    void PreLogin()
    {
        // VERSION 15.0.2000, ENCRYPTION = NOT_SUP, INSTOPT, THREADID, MARS off
        var opts = new (byte token, byte[] data)[]
        {
            (0x00, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }),
            (0x01, new byte[] { 2 }),
            (0x02, new byte[] { 0 }),
            (0x03, BitConverter.GetBytes(spid)),
            (0x04, new byte[] { 0 }),
        };
        var w = new TokenWriter();
        int offset = opts.Length * 5 + 1;
        foreach (var (tok, data) in opts)
        {
            w.U8(tok); w.U8(offset >> 8); w.U8(offset); w.U8(data.Length >> 8); w.U8(data.Length);
            offset += data.Length;
        }
        w.U8(0xFF);
        foreach (var (_, data) in opts) w.Bytes(data);
        Send(w.ToArray());
    }

    void Login(byte[] p)
    {
        var c = new Cursor(p, 8);
        uint requested = c.U32();
        string Str(int at) { int ib = BitConverter.ToUInt16(p, at), cch = BitConverter.ToUInt16(p, at + 2); return Encoding.Unicode.GetString(p, ib, cch * 2); }
        // The password and the other login fields are never read; only the catalog and, for
        // logging, the user name are used. Any credentials therefore log in, whereas SQL Server
        // checks them and refuses a bad login with error 18456.
        string catalog = Str(68);
        if (catalog == "") catalog = "master";
        var w = new TokenWriter();
        try
        {
            engine = new Engine(dataDir, spid);
            engine.Open(catalog);
        }
        catch (Exception ex)
        {
            w.Message(true, 4060, $"Cannot open database \"{catalog}\" requested by the login. The login failed. ({ex.Message})", 11);
            w.Done(0xFD, 0x02, 0, 0);
            Send(w.ToArray());
            return;
        }
        loginCatalog = catalog;
        int size = requested == 0 ? 4096 : (int)Math.Clamp(requested, 512u, 32767u);
        if (Engine.Log) Console.Error.WriteLine($"[{spid}] login: user {Str(40)}, catalog {catalog}, packet size {size}");
        w.EnvChange(1, catalog, "master");
        w.Message(false, 5701, $"Changed database context to '{catalog}'.", 0);
        // The collation sent at login is always SQL_Latin1_General_CP1_CI_AS, whatever the catalog
        // is, whereas SQL Server sends the collation of the database that was opened.
        w.EnvChange(7, Tds.Collation, Array.Empty<byte>());
        w.EnvChange(2, "us_english", "");
        w.EnvChange(4, size.ToString(CultureInfo.InvariantCulture), "4096");
        w.Sized(0xAD, x =>
        {
            x.U8(1);
            x.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            x.BVarChar("Microsoft SQL Server");
            x.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        });
        w.Done(0xFD, 0, 0, 0);
        Send(w.ToArray());
        packetSize = size;
    }

    static int SkipHeaders(byte[] p) => p.Length >= 4 ? (int)BitConverter.ToUInt32(p, 0) : 0;

    void Batch(byte[] p)
    {
        int at = SkipHeaders(p);
        string sql = Encoding.Unicode.GetString(p, at, p.Length - at);
        var w = new TokenWriter();
        Write(w, engine.Execute(sql, null), rpc: false);
        Send(w.ToArray());
    }

    void Rpc(byte[] p)
    {
        var c = new Cursor(p, SkipHeaders(p));
        var w = new TokenWriter();
        while (!c.End)
        {
            ushort nl = c.U16();
            string proc = nl == 0xFFFF
                ? c.U16() switch { 10 => "sp_executesql", 11 => "sp_prepare", 12 => "sp_execute", 13 => "sp_prepexec", 15 => "sp_unprepare", var id => "proc#" + id }
                : c.Ucs2(nl);
            c.U16();   // option flags
            var ps = new List<(string name, object value)>();
            while (!c.End && c.B[c.P] is not (0x80 or 0xFF or 0xFE))
            {
                string name = c.BVarChar();
                c.U8();   // status flags (output parameters are not returned)
                var type = Tds.ReadType(c);
                ps.Add((name, Tds.ReadValue(c, type)));
            }
            if (!c.End) c.P++;
            List<Outcome> outs;
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && ps.Count > 0)
            {
                var args = new Dictionary<string, object>();
                foreach (var (name, value) in ps.Skip(2)) args[name.StartsWith('@') ? name : "@" + name] = value;
                outs = engine.Execute(ps[0].value as string ?? "", args);
            }
            else if (proc.Equals("sp_reset_connection", StringComparison.OrdinalIgnoreCase))
            {
                engine.Reset(loginCatalog);
                outs = new List<Outcome>();
            }
            else outs = new List<Outcome> { new() { Error = $"Could not find stored procedure '{proc}'.", ErrNo = 2812 } };
            Write(w, outs, rpc: true);
        }
        Send(w.ToArray());
    }

    void Write(TokenWriter w, List<Outcome> outs, bool rpc)
    {
        int doneToken = rpc ? 0xFF : 0xFD;
        for (int i = 0; i < outs.Count; i++)
        {
            var o = outs[i];
            int more = rpc || i < outs.Count - 1 ? 0x01 : 0x00;
            var tran = BitConverter.GetBytes(engine.TranId);
            if (o.Env == 1) w.EnvChange(1, o.EnvValue, loginCatalog);
            if (o.Env == 8 && engine.TranCount == 1) w.EnvChange(8, tran, Array.Empty<byte>());
            if (o.Env is 9 or 10 && engine.TranCount == 0) w.EnvChange(o.Env, Array.Empty<byte>(), tran);
            if (o.Error != null)
            {
                w.Message(true, o.ErrNo, o.Error);
                w.Done(doneToken, more | 0x02, 0, 0);
                continue;
            }
            if (o.Rs != null)
            {
                Tds.ColMetadata(w, o.Rs.Cols);
                foreach (var row in o.Rs.Rows) Tds.Row(w, o.Rs.Cols, row);
            }
            int status = more | (o.Count >= 0 && (!engine.NoCount || o.Rs != null) ? 0x10 : 0);
            w.Done(doneToken, status, o.Cmd, Math.Max(0, o.Count));
        }
        if (rpc)
        {
            w.U8(0x79); w.I32(0);
            w.Done(0xFE, 0, 0, 0);
        }
        else if (outs.Count == 0) w.Done(0xFD, 0, 0, 0);
    }

    void BulkLoad(byte[] p)
    {
        var c = new Cursor(p);
        var names = new List<string>();
        var types = new List<TdsType>();
        var rows = new List<object[]>();
        var w = new TokenWriter();
        try
        {
            while (!c.End)
            {
                byte token = c.U8();
                if (token == 0x81)
                {
                    int n = c.U16();
                    if (n == 0xFFFF) n = 0;
                    for (int i = 0; i < n; i++)
                    {
                        // The user type and column flags of the bulk load metadata are skipped.
                        // Values are passed on only by the column names the client sent.
                        c.U32(); c.U16();
                        var t = Tds.ReadType(c);
                        if (t.Id is 0x22 or 0x23 or 0x63) { int parts = c.U8(); for (int k = 0; k < parts; k++) c.Ucs2(c.U16()); }
                        types.Add(t);
                        names.Add(c.BVarChar());
                    }
                }
                else if (token == 0xD1)
                {
                    var row = new object[types.Count];
                    for (int i = 0; i < types.Count; i++) row[i] = Tds.ReadValue(c, types[i]);
                    rows.Add(row);
                }
                else if (token == 0xFD) break;
                else throw new NotSupportedException($"Unexpected token 0x{token:X2} in a bulk load.");
            }
            var o = engine.BulkLoad(names, rows);
            w.Done(0xFD, 0x10, 0, o.Count);
        }
        catch (Exception ex)
        {
            if (Engine.Log) Console.Error.WriteLine($"[{spid}] bulk load error: {ex}");
            // Any failure that carries no number of its own is reported as error 4819, whatever
            // its cause.
            w.Message(true, ex is TSqlException te ? te.Number : 4819, ex.Message);
            w.Done(0xFD, 0x02, 0, 0);
        }
        Send(w.ToArray());
    }
}
