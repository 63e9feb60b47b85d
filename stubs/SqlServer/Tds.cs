// Stand-in for Microsoft SQL Server: the TDS side (MS-TDS PRELOGIN, LOGIN7, SQL batch, RPC
// sp_executesql, attention) listening on 127.0.0.1; statements go to PostgreSQL through Db.
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;

/// <summary>
/// After running the script file through Db, accepts connections on the loopback port, one
/// background thread each; Tds reads whole request messages, writes each reply's token stream into
/// a fresh MemoryStream and sends it split into packets of the size set at login.
/// </summary>
static class Program
{
    static void Main(string[] a)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        int port = int.Parse(a[0]);
        using (var db = new Db(a[1])) db.RunScript(File.ReadAllText(a[2]));
        var l = new TcpListener(IPAddress.Loopback, port); l.Start();
        Console.WriteLine("listening on " + port);
        while (true) { var c = l.AcceptTcpClient(); new Thread(() => new Tds(c, a[1]).Run()) { IsBackground = true }.Start(); }
    }
}

class Tds
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x00 }; // Latin1_General_CI_AS
    static readonly DateTime Base = new(1900, 1, 1);
    readonly TcpClient client; readonly Stream ns; readonly string cs;
    Db db; int psize = 4096;
    MemoryStream ms; BinaryWriter w; long lastDone = -1;
    Task<(int, byte[])> pending; // the next request, read while a batch runs so that an attention can cancel it

    public Tds(TcpClient c, string cs) { client = c; ns = c.GetStream(); this.cs = cs; }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, d) = pending != null ? pending.Result : Read(); pending = null;
                if (d == null) break;
                ms = new MemoryStream(); w = new BinaryWriter(ms, Encoding.Unicode); lastDone = -1;
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: Login(d); break;
                    case 0x01: { int h = BitConverter.ToInt32(d, 0); Exec(Encoding.Unicode.GetString(d, h, d.Length - h), new(), false); break; }
                    case 0x03: try { Rpc(d); } catch (Exception e) when (e is not IOException) { ms.SetLength(0); Error(e); Done(0xFD, 2, 0, 0); } break;
                    case 0x06: Done(0xFD, 0x20, 0, 0); break;
                    // Other request types, such as bulk load or transaction manager requests, get
                    // an error here, while SQL Server handles them.
                    default: Error(new PgError(50000, "request type " + type + " is not supported")); Done(0xFD, 2, 0, 0); break;
                }
                Send(ms.ToArray());
            }
        }
        catch (Exception e) when (e is IOException or AggregateException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { db?.Dispose(); client.Dispose(); }
    }

    (int, byte[]) Read()
    {
        var body = new MemoryStream(); var h = new byte[8]; int type = 0;
        do
        {
            if (!Fill(h)) return (0, null);
            type = h[0]; var p = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(p)) return (0, null);
            body.Write(p);
        } while ((h[1] & 1) == 0);
        return (type, body.ToArray());
    }

    bool Fill(byte[] b) { for (int o = 0, n; o < b.Length; o += n) if ((n = ns.Read(b, o, b.Length - o)) <= 0) return false; return true; }

    void Send(byte[] data)
    {
        int max = psize - 8, o = 0; byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - o); bool last = o + n >= data.Length;
            var p = new byte[n + 8];
            p[0] = 4; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[5] = 0x33; p[6] = id++;
            Buffer.BlockCopy(data, o, p, 8, n); ns.Write(p); o += n;
        } while (o < data.Length);
    }

    /// <summary>
    /// The client's PRELOGIN data is not read and the reply is the same fixed bytes every time,
    /// unlike SQL Server, which answers the client's encryption option.
    /// </summary>
    void PreLogin()
    {   // VERSION, ENCRYPTION (ENCRYPT_NOT_SUP), INSTOPT, MARS
        w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 });
    }

    void BVar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
    void Env(byte type, string nv, string ov) { w.Write((byte)0xE3); w.Write((ushort)(3 + 2 * (nv.Length + ov.Length))); w.Write(type); BVar(nv); BVar(ov); }

    /// <summary>
    /// The login is accepted without checking user name or password, unlike SQL Server, which
    /// refuses bad credentials.
    /// </summary>
    void Login(byte[] d)
    {
        uint ver = BitConverter.ToUInt32(d, 4);
        psize = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        string dbn = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 68), 2 * BitConverter.ToUInt16(d, 70));
        // An empty name becomes book and any name is accepted without changing database, unlike
        // SQL Server, which uses the login's default database and fails on one that does not
        // exist.
        if (dbn == "") dbn = "book";
        db = new Db(cs);
        Env(1, dbn, "master");
        w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
        Env(2, "us_english", "");
        string prog = "Microsoft SQL Server";
        w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + 2 * prog.Length + 4)); w.Write((byte)1);
        w.Write(BitConverter.GetBytes(ver).Reverse().ToArray()); BVar(prog); w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        Env(4, psize.ToString(), psize.ToString());
        Done(0xFD, 0, 0, 0);
    }

    void Done(byte token, ushort status, ushort cmd, long count)
    {
        if (token == 0xFD) lastDone = ms.Position;
        w.Write(token); w.Write(status); w.Write(cmd); w.Write(count);
    }

    void Error(Exception e)
    {
        // Numbers come from a short SQLSTATE table, 50000 otherwise, and every error gets state 1
        // and severity 16, while SQL Server errors carry their own.
        int num = 50000; string msg = e.Message;
        if (e is PgError pe) num = pe.Number;
        else if (e is PostgresException p)
        {
            msg = p.MessageText;
            num = p.SqlState switch { "23505" => 2627, "42P01" => 208, "42703" => 207, "42601" => 102, "42P07" => 2714, "22P02" or "22007" or "22008" => 245, "22001" => 8152, "23502" => 515, _ => 50000 };
        }
        string srv = "SqlServerStandIn";
        w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + 2 * msg.Length + 1 + 2 * srv.Length + 1 + 4));
        w.Write(num); w.Write((byte)1); w.Write((byte)16); w.Write((ushort)msg.Length); w.Write(Encoding.Unicode.GetBytes(msg)); BVar(srv); BVar(""); w.Write(1);
    }

    void Exec(string sql, Dictionary<string, object> p, bool rpc)
    {
        bool failed = false;
        db.Cancelled = false;
        pending = Task.Run(Read);
        pending.ContinueWith(t => { if (t.Result.Item1 == 6) db.Cancel(); }, TaskContinuationOptions.OnlyOnRanToCompletion);
        try { db.Batch(sql, p, r => Output(r, rpc)); }
        catch (Exception e) when (e is not IOException)
        { Error(e); failed = true; }
        if (rpc) { w.Write((byte)0x79); w.Write(0); Done(0xFE, (ushort)(failed ? 2 : 0), 0xE0, 0); }
        else if (failed) Done(0xFD, 2, 0, 0);
        else if (lastDone < 0) Done(0xFD, 0, 0, 0);
        else ms.GetBuffer()[lastDone + 1] &= 0xFE;
        if (pending.IsCompletedSuccessfully && pending.Result.Item1 == 6) { pending = null; ms.SetLength(0); Done(0xFD, 0x20, 0, 0); }
    }

    // One statement's result: COLMETADATA + ROWs for a query, then DONE / DONEINPROC with the row count.
    void Output(Result r, bool rpc)
    {
        if (r.Names != null)
        {
            int n = r.Names.Length; var kind = new char[n]; var scale = new byte[n];
            w.Write((byte)0x81); w.Write((ushort)n);
            for (int k = 0; k < n; k++)
            {
                Type t = r.Types[k];
                kind[k] = t == typeof(int) || t == typeof(short) || t == typeof(byte) ? 'i' : t == typeof(long) ? 'l' : t == typeof(bool) ? 'b'
                    : t == typeof(double) || t == typeof(float) ? 'f' : t == typeof(DateTime) || t == typeof(DateOnly) ? 'd' : t == typeof(decimal) ? 'm' : t == typeof(Guid) ? 'g'
                    : t == typeof(byte[]) ? 'x' : 's';
                bool big = r.Rows.Any(row => row[k] is byte[] a ? a.Length > 8000 : row[k] != null && kind[k] == 's' && Str(row[k]).Length > 4000);
                if (big) kind[k] = char.ToUpper(kind[k]);
                w.Write(0); w.Write((ushort)1);
                switch (kind[k])
                {
                    case 'i': w.Write((byte)0x26); w.Write((byte)4); break;
                    case 'l': w.Write((byte)0x26); w.Write((byte)8); break;
                    case 'b': w.Write((byte)0x68); w.Write((byte)1); break;
                    case 'f': w.Write((byte)0x6D); w.Write((byte)8); break;
                    case 'd': w.Write((byte)0x6F); w.Write((byte)8); break;
                    case 'g': w.Write((byte)0x24); w.Write((byte)16); break;
                    case 'm':
                        scale[k] = (byte)Math.Min(38, r.Rows.Select(row => row[k] is decimal v ? (int)v.Scale : 0).DefaultIfEmpty(0).Max());
                        w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write(scale[k]); break;
                    case 'x': case 'X': w.Write((byte)0xA5); w.Write((ushort)(kind[k] == 'x' ? 8000 : 0xFFFF)); break;
                    default: w.Write((byte)0xE7); w.Write((ushort)(kind[k] == 's' ? 8000 : 0xFFFF)); w.Write(Collation); break;
                }
                BVar(r.Names[k]);
            }
            foreach (var row in r.Rows)
            {
                w.Write((byte)0xD1);
                for (int k = 0; k < n; k++) Value(kind[k], scale[k], row[k]);
            }
        }
        long count = r.Names != null ? r.Rows.Count : r.Count;
        Done(rpc ? (byte)0xFF : (byte)0xFD, (ushort)(count >= 0 ? 0x11 : 0x01), (ushort)(r.Names != null ? 0xC1 : 0), Math.Max(count, 0));
    }

    static string Str(object v) => v switch
    {
        null => null,
        TimeSpan t => t.ToString("c"),
        TimeOnly t => t.ToString("HH:mm:ss.FFFFFFF"),
        _ => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)
    };

    void Value(char kind, byte scale, object v)
    {
        if (v == null)
        {
            if (kind == 's' || kind == 'x') w.Write((ushort)0xFFFF); else if (kind is 'S' or 'X') w.Write(ulong.MaxValue); else w.Write((byte)0);
            return;
        }
        switch (kind)
        {
            case 'i': w.Write((byte)4); w.Write(Convert.ToInt32(v)); break;
            case 'l': w.Write((byte)8); w.Write((long)v); break;
            case 'b': w.Write((byte)1); w.Write((bool)v ? (byte)1 : (byte)0); break;
            case 'f': w.Write((byte)8); w.Write(Convert.ToDouble(v)); break;
            case 'g': w.Write((byte)16); w.Write(((Guid)v).ToByteArray()); break;
            case 'd':
                {
                    var t = v is DateOnly o ? o.ToDateTime(default) : (DateTime)v; if (t.Kind == DateTimeKind.Utc) t = t.ToLocalTime();
                    int days = (int)(t.Date - Base).TotalDays; long ticks = (long)Math.Round((t - t.Date).TotalMilliseconds * 0.3);
                    if (ticks >= 25920000) { days++; ticks = 0; }
                    w.Write((byte)8); w.Write(days); w.Write((uint)ticks); break;
                }
            case 'm':
                {
                    decimal d = (decimal)v; int[] bits = decimal.GetBits(d);
                    var m = ((BigInteger)(uint)bits[2] << 64 | (BigInteger)(uint)bits[1] << 32 | (uint)bits[0]) * BigInteger.Pow(10, scale - d.Scale);
                    var bytes = new byte[16]; m.ToByteArray(true, false).CopyTo(bytes, 0);
                    w.Write((byte)17); w.Write((byte)(d < 0 ? 0 : 1)); w.Write(bytes); break;
                }
            default:
                {
                    byte[] b = v as byte[] ?? Encoding.Unicode.GetBytes(Str(v));
                    if (kind is 's' or 'x') { w.Write((ushort)b.Length); w.Write(b); }
                    else { w.Write((ulong)b.Length); if (b.Length > 0) { w.Write(b.Length); w.Write(b); } w.Write(0); }
                    break;
                }
        }
    }

    // RPC: only sp_executesql (ProcID 10 or by name); the first parameter is the statement.
    void Rpc(byte[] d)
    {
        int o = BitConverter.ToInt32(d, 0);
        int nl = BitConverter.ToUInt16(d, o); o += 2; string proc;
        if (nl == 0xFFFF) { proc = BitConverter.ToUInt16(d, o) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(d, o); o += 2; }
        else { proc = Encoding.Unicode.GetString(d, o, 2 * nl).ToLowerInvariant(); o += 2 * nl; }
        o += 2;
        var list = new List<(string, object)>();
        while (o < d.Length && d[o] != 0x80 && d[o] != 0xFF)
        {
            int len = d[o++]; string name = Encoding.Unicode.GetString(d, o, 2 * len).ToLowerInvariant(); o += 2 * len + 1;
            list.Add((name, Param(d, ref o)));
        }
        if (!proc.EndsWith("sp_executesql") || list.Count == 0) { Error(new PgError(2812, "Could not find stored procedure '" + proc + "'.")); w.Write((byte)0x79); w.Write(0); Done(0xFE, 2, 0xE0, 0); return; }
        var p = new Dictionary<string, object>();
        // The second argument, the parameter declaration, is skipped, so types come only from the
        // sent values and are never checked against it as SQL Server does.
        foreach (var (name, v) in list.Skip(2)) p[name.StartsWith('@') ? name : "@" + name] = v;
        Exec(list[0].Item2 as string ?? "", p, true);
    }

    static object Param(byte[] d, ref int o)
    {
        byte t = d[o++]; int l;
        switch (t)
        {
            case 0x1F: return null;
            case 0x30: case 0x32: l = 1; break;
            case 0x34: l = 2; break;
            case 0x38: case 0x3B: l = 4; break;
            case 0x7F: case 0x3E: case 0x3D: l = 8; break;
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: o++; l = d[o++]; if (l == 0) return null; break;
            case 0x6A: case 0x6C:
                {
                    o += 2; int sc = d[o++]; l = d[o++]; if (l == 0) return null;
                    decimal v = (decimal)new BigInteger(d.AsSpan(o + 1, l - 1), true, false) / (decimal)BigInteger.Pow(10, sc);
                    o += l; return d[o - l] == 0 ? -v : v;
                }
            case 0x28: case 0x2A:
                {
                    int sc = t == 0x2A ? d[o++] : 7; l = d[o++]; if (l == 0) return null;
                    long time = 0; for (int k = l - 4; k >= 0; k--) time = time << 8 | d[o + k];
                    o += l; return DateTime.MinValue.AddDays(d[o - 3] | d[o - 2] << 8 | d[o - 1] << 16).AddTicks(time * (long)Math.Pow(10, 7 - sc));
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: case 0x63: case 0x23: case 0x22:
                {
                    bool longLen = t is 0x63 or 0x23 or 0x22, chr = t is not (0xA5 or 0xAD or 0x22);
                    int max = longLen ? -1 : BitConverter.ToUInt16(d, o), lcid = 0; o += longLen ? 4 : 2;
                    if (chr) { lcid = BitConverter.ToInt32(d, o) & 0xFFFFF; o += 5; }
                    var acc = new MemoryStream();
                    if (max == 0xFFFF)
                    {
                        if (BitConverter.ToUInt64(d, o) == ulong.MaxValue) { o += 8; return null; }
                        for (o += 8; (l = BitConverter.ToInt32(d, o)) > 0; o += 4 + l) acc.Write(d, o + 4, l);
                        o += 4;
                    }
                    else
                    {
                        l = longLen ? BitConverter.ToInt32(d, o) : BitConverter.ToUInt16(d, o); o += longLen ? 4 : 2;
                        if (l == -1 || (!longLen && l == 0xFFFF)) return null;
                        acc.Write(d, o, l); o += l;
                    }
                    byte[] b = acc.ToArray();
                    return t is 0xE7 or 0xEF or 0x63 ? Encoding.Unicode.GetString(b) : chr ? Encoding.GetEncoding(lcid == 0x804 ? 936 : lcid == 0x404 ? 950 : 1252).GetString(b) : b;
                }
            // Types not listed, such as time or datetimeoffset, fail here, while SQL Server
            // accepts them.
            default: throw new NotSupportedException("parameter type 0x" + t.ToString("X2"));
        }
        var s = d.AsSpan(o, l); o += l;
        return t switch
        {
            0x32 or 0x68 => s[0] != 0,
            0x24 => new Guid(s),
            0x3B or 0x3E or 0x6D => l == 4 ? (double)BitConverter.ToSingle(s) : BitConverter.ToDouble(s),
            0x3D or 0x6F => l == 4 ? Base.AddDays(BitConverter.ToUInt16(s)).AddMinutes(BitConverter.ToUInt16(s[2..]))
                : Base.AddDays(BitConverter.ToInt32(s)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(s[4..]) / 0.3)),
            _ => l switch { 1 => (int)s[0], 2 => (int)BitConverter.ToInt16(s), 4 => BitConverter.ToInt32(s), _ => BitConverter.ToInt64(s) }
        };
    }
}
