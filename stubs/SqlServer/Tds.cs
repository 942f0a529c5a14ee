// The SQL Server stand-in for this project: the TDS 7.4 side of one client connection (PRELOGIN
// without encryption, LOGIN7, SQL batches, RPC sp_executesql, transaction-manager requests,
// ATTENTION) and the response tokens.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Serves one client socket: Read joins packets until the end-of-message status bit is set, and Run
/// dispatches each message by its packet type. Every handler writes response tokens into an
/// in-memory buffer, which Flush then splits into packets of the negotiated size. Login has to come
/// first, because it creates the Session that the request handlers and the ISink callbacks use.
/// Request wraps each batch, RPC or transaction-manager call so that it ends with a DONE or
/// DONEPROC token, and it turns failures into ERROR tokens.
/// </summary>
sealed class TdsConnection : ISink
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    static readonly byte[] None = Array.Empty<byte>();
    static readonly DateTime Base1900 = new(1900, 1, 1);
    readonly TcpClient client;
    readonly Stream net;
    readonly MemoryStream buf = new();
    readonly BinaryWriter w;
    Session s;
    int packetSize = 4096;
    bool inProc;

    public TdsConnection(TcpClient c)
    {
        client = c;
        net = c.GetStream();
        w = new BinaryWriter(buf, Encoding.Unicode);
    }

    public void Run()
    {
        try
        {
            while (Read(out byte type, out byte status, out byte[] p))
            {
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: if (!Login(p)) return; break;
                    case 0x01: Request(status, false, () => s.ExecuteBatch(Encoding.Unicode.GetString(p, Headers(p), p.Length - Headers(p)), null)); break;
                    case 0x03: Request(status, true, () => Rpc(p)); break;
                    case 0x0E: Request(status, false, () => Tm(p)); break;
                    case 0x06: Done(0xFD, 0x20, 0, 0); break; // attention: the request has already been answered
                    default: throw new IOException($"unsupported TDS packet type {type}");
                }
                Flush();
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally
        {
            s?.Dispose();
            client.Close();
        }
    }

    bool Read(out byte type, out byte status, out byte[] payload)
    {
        var ms = new MemoryStream();
        var h = new byte[8];
        type = status = 0;
        payload = null;
        for (bool first = true; ; first = false)
        {
            if (!Fill(h)) return false;
            if (first) (type, status) = (h[0], h[1]);
            var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(h.AsSpan(2)) - 8];
            if (!Fill(body)) return false;
            ms.Write(body);
            if ((h[1] & 1) != 0) break;
        }
        payload = ms.ToArray();
        return true;
    }

    bool Fill(byte[] b)
    {
        for (int off = 0, n; off < b.Length; off += n)
            if ((n = net.Read(b, off, b.Length - off)) == 0) return false;
        return true;
    }

    void Flush()
    {
        if (buf.Length == 0) return;
        var data = buf.ToArray();
        buf.SetLength(0);
        var o = new MemoryStream();
        byte id = 1;
        for (int off = 0; off < data.Length;)
        {
            int n = Math.Min(packetSize - 8, data.Length - off);
            o.Write(new byte[] { 0x04, (byte)(off + n >= data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, (byte)(s?.Spid ?? 0), id++, 0 });
            o.Write(data, off, n);
            off += n;
        }
        net.Write(o.GetBuffer(), 0, (int)o.Length);
        net.Flush();
    }

    static int U16(byte[] p, int at) => BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at));

    /// <summary>Where the request proper starts after ALL_HEADERS.</summary>
    static int Headers(byte[] p) => p.Length >= 4 && BitConverter.ToInt32(p, 0) is var n && n >= 4 && n <= p.Length ? n : 0;

    // ---- login ----------------------------------------------------------------------------------------

    void PreLogin()
    {
        // VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS, terminator
        byte[][] opts = { new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, None, new byte[] { 0 } };
        // The ENCRYPTION answer turns TLS off for the whole connection, and the VERSION sent is
        // fixed. SQL Server itself can negotiate encryption and reports its own build.
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++)
        {
            w.Write((byte)i);
            w.Write(BinaryPrimitives.ReverseEndianness((ushort)off));
            w.Write(BinaryPrimitives.ReverseEndianness((ushort)opts[i].Length));
            off += opts[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var o in opts) w.Write(o);
    }

    /// <summary>LOGIN7: a SQL login's password is checked (see Catalog); an integrated login is let in.
    /// The database is the login's, else master.</summary>
    bool Login(byte[] p)
    {
        string Field(int at) => Encoding.Unicode.GetString(p, U16(p, at), U16(p, at + 2) * 2);
        // An integrated login is let in without any SSPI exchange and takes the user name of the
        // server process. SQL Server instead authenticates the client's Windows identity through
        // SSPI.
        bool integrated = (p[25] & 0x80) != 0;
        string user = integrated ? Environment.UserName : Field(40), db = Field(68);
        // the password's bytes have their nibbles swapped and are XORed with 0xA5
        var pwd = p.AsSpan(U16(p, 44), U16(p, 46) * 2).ToArray();
        for (int i = 0; i < pwd.Length; i++) pwd[i] = (byte)((pwd[i] ^ 0xA5) << 4 | (pwd[i] ^ 0xA5) >> 4);
        try
        {
            if (!integrated && !Catalog.CheckLogin(user, Encoding.Unicode.GetString(pwd))) throw new SqlError(18456, $"Login failed for user '{user}'.", 14);
            // An empty database name gives master here. SQL Server instead opens the login's
            // configured default database.
            s = new Session(user, db.Length > 0 ? db : "master", this);
        }
        catch (SqlError e)
        {
            Error(e);
            if (e.Number != 18456) Error(new SqlError(18456, $"Login failed for user '{user}'.", 14));
            Done(0xFD, 0x02, 0, 0);
            Flush();
            return false;
        }
        Env(1, s.Db, "master");
        Env(7, Collation, None);
        Env(2, "us_english", "");
        const string prog = "Microsoft SQL Server";
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + 1 + prog.Length * 2 + 4));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0, 0, 4 }); // TDS 7.4
        BVarChar(prog);
        w.Write(new byte[] { 12, 0, 0x07, 0xD0 }); // 12.0.2000
        int size = Math.Clamp(BitConverter.ToInt32(p, 8), 512, 32767);
        Env(4, size.ToString(), "4096");
        Done(0xFD, 0, 0, 0);
        Flush();
        packetSize = size;
        return true;
    }

    // ---- requests ---------------------------------------------------------------------------------------

    void Request(byte status, bool rpc, Action run)
    {
        inProc = rpc;
        ushort token = rpc ? (ushort)0xFE : (ushort)0xFD;
        try
        {
            if ((status & 0x18) != 0) // RESETCONNECTION / RESETCONNECTIONSKIPTRAN
            {
                s.Reset();
                Env(18, None, None);
            }
            run();
            if (rpc)
            {
                w.Write((byte)0x79);
                w.Write(0);
            }
            Done(token, 0, 0, 0);
        }
        catch (SqlError e)
        {
            Error(e);
            Done(token, 0x02, 0, 0);
        }
        catch (Exception e) when (e is not IOException)
        {
            Error(new SqlError(50000, "SQL Server stand-in: " + e.Message));
            Done(token, 0x02, 0, 0);
        }
    }

    void Tm(byte[] p)
    {
        int pos = Headers(p), type = U16(p, pos);
        switch (type)
        {
            case 5: s.Begin(); break;
            case 7:
            case 8:
                pos += 2;
                pos += 1 + p[pos] * 2; // transaction name
                bool again = pos < p.Length && (p[pos] & 1) != 0;
                if (type == 7) { s.TranCount = Math.Min(s.TranCount, 1); s.Commit(); }
                else s.Rollback();
                if (again) s.Begin();
                break;
            // A save point request is acknowledged but records nothing, so no later rollback can
            // return to it. SQL Server creates the named save point.
            case 9: break; // save point
            default: throw new SqlError(50000, $"Transaction manager request {type} is not supported by the SQL Server stand-in.");
        }
    }

    void Rpc(byte[] p)
    {
        int pos = Headers(p);
        while (pos < p.Length)
        {
            string name;
            int nl = U16(p, pos);
            pos += 2;
            if (nl == 0xFFFF)
            {
                int id = U16(p, pos);
                pos += 2;
                name = id switch { 10 => "sp_executesql", 11 => "sp_prepare", 12 => "sp_execute", 13 => "sp_prepexec", 15 => "sp_unprepare", _ => "procedure #" + id };
            }
            else
            {
                name = Encoding.Unicode.GetString(p, pos, nl * 2);
                pos += nl * 2;
            }
            pos += 2; // option flags
            var args = new List<(string name, Var v)>();
            while (pos < p.Length && p[pos] != 0xFF && p[pos] != 0xFE)
            {
                string pn = Encoding.Unicode.GetString(p, pos + 1, p[pos] * 2);
                pos += 1 + p[pos] * 2 + 1; // name, status flags
                args.Add((pn, Param(p, ref pos)));
            }
            if (pos < p.Length) pos++;
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var prms = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
                foreach (var a in args.Skip(2)) prms[a.name] = a.v;
                s.ExecuteBatch(Types.Str(args[0].v.Value), prms);
            }
            else Catalog.Procedure(s, name, args.Select(a => (a.name, a.v.Value)).ToList());
        }
    }

    /// <summary>One RPC parameter (TYPE_INFO and value) as a typed variable holding a SQLite value.</summary>
    static Var Param(byte[] p, ref int pos)
    {
        byte t = p[pos++];
        // fixed-length types: no length bytes
        int fixedLen = t switch { 0x30 or 0x32 => 1, 0x34 => 2, 0x38 or 0x3B or 0x3A or 0x7A => 4, 0x7F or 0x3E or 0x3D or 0x3C => 8, 0x1F => 0, _ => -1 };
        if (fixedLen >= 0)
        {
            byte nt = t switch { 0x32 => 0x68, 0x3B or 0x3E => 0x6D, 0x3A or 0x3D => 0x6F, 0x3C or 0x7A => 0x6E, _ => 0x26 };
            var v = Fixed(nt, p.AsSpan(pos, fixedLen), fixedLen);
            pos += fixedLen;
            return v;
        }
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
            {
                int max = p[pos++], len = p[pos++];
                var v = len == 0 ? new Var(Fixed(t, default, max).Type, null) : Fixed(t, p.AsSpan(pos, len), len);
                pos += len;
                return v;
            }
            case 0x6A: case 0x6C:
            {
                byte prec = p[pos + 1], scale = p[pos + 2];
                int len = p[pos + 3];
                pos += 4;
                string type = $"decimal({prec},{scale})";
                if (len == 0) return new Var(type, null);
                var mag = new BigInteger(p.AsSpan(pos + 1, len - 1), isUnsigned: true);
                decimal d = (decimal)mag / (decimal)Math.Pow(10, scale);
                if (p[pos] == 0) d = -d;
                pos += len;
                return new Var(type, Types.FromNet(d));
            }
            case 0x28: case 0x29: case 0x2A: case 0x2B:
            {
                int scale = t == 0x28 ? 0 : p[pos++], len = p[pos++];
                string type = t switch { 0x28 => "date", 0x29 => "time", 0x2A => "datetime2", _ => "datetimeoffset" };
                if (len == 0) return new Var(type, null);
                var b = p.AsSpan(pos, len);
                pos += len;
                int tlen = t == 0x28 ? 0 : t == 0x2B ? len - 5 : t == 0x29 ? len : len - 3;
                long units = 0;
                for (int i = tlen - 1; i >= 0; i--) units = units * 256 + b[i];
                var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - scale));
                if (t == 0x29) return new Var(type, time.ToString("c"));
                int days = b[tlen] | b[tlen + 1] << 8 | b[tlen + 2] << 16;
                var dt = DateTime.MinValue.AddDays(days) + time;
                if (t == 0x2B) dt = dt.AddMinutes(BinaryPrimitives.ReadInt16LittleEndian(b.Slice(len - 2)));
                return new Var(type, Types.FromNet(dt));
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
            {
                int max = U16(p, pos);
                pos += 2;
                bool text = t is 0xE7 or 0xEF or 0xA7 or 0xAF, wide = t is 0xE7 or 0xEF;
                if (text) pos += 5; // collation
                byte[] data;
                if (max == 0xFFFF) data = Plp(p, ref pos);
                else
                {
                    int len = U16(p, pos);
                    pos += 2;
                    data = len == 0xFFFF ? null : p.AsSpan(pos, len).ToArray();
                    if (data != null) pos += len;
                }
                string type = (text ? wide ? "nvarchar" : "varchar" : "varbinary") + (max == 0xFFFF ? "(max)" : $"({(wide ? max / 2 : max)})");
                return new Var(type, data == null ? null : !text ? data : wide ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data));
            }
            case 0x63: case 0x23: case 0x22:
            {
                pos += 4 + (t == 0x22 ? 0 : 5); // max length, collation
                int len = BitConverter.ToInt32(p, pos);
                pos += 4;
                string type = t switch { 0x63 => "ntext", 0x23 => "text", _ => "image" };
                if (len < 0) return new Var(type, null);
                var data = p.AsSpan(pos, len).ToArray();
                pos += len;
                return new Var(type, t == 0x22 ? data : t == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data));
            }
            default: throw new SqlError(8016, $"Parameter type 0x{t:X2} is not supported by the SQL Server stand-in.");
        }
    }

    /// <summary>Values of the nullable fixed-size types (INTN, BITN, FLTN, DATETIMN, MONEYN, GUID).</summary>
    static Var Fixed(byte t, ReadOnlySpan<byte> b, int len)
    {
        bool v = b.Length > 0;
        switch (t)
        {
            case 0x26:
                string it = len switch { 1 => "tinyint", 2 => "smallint", 4 => "int", _ => "bigint" };
                return new Var(it, !v ? null : len switch { 1 => (long)b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) });
            case 0x68: return new Var("bit", !v ? null : b[0] != 0 ? 1L : 0L);
            case 0x6D: return new Var("float", !v ? null : len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b));
            case 0x6F:
                if (!v) return new Var("datetime", null);
                var d = len == 4 ? Base1900.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b[2..]))
                    : Base1900.AddDays(BitConverter.ToInt32(b)).AddTicks((long)Math.Round(BitConverter.ToInt32(b[4..]) * (TimeSpan.TicksPerSecond / 300.0)));
                return new Var("datetime", Types.FromNet(d));
            case 0x6E:
                return new Var("money", !v ? null : Types.FromNet((len == 4 ? BitConverter.ToInt32(b) : ((long)BitConverter.ToInt32(b) << 32) | BitConverter.ToUInt32(b[4..])) / 10000m));
            default: return new Var("uniqueidentifier", !v ? null : Types.FromNet(new Guid(b)));
        }
    }

    static byte[] Plp(byte[] p, ref int pos)
    {
        ulong total = BitConverter.ToUInt64(p, pos);
        pos += 8;
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int n; (n = BitConverter.ToInt32(p, pos)) != 0; pos += n)
        {
            pos += 4;
            ms.Write(p, pos, n);
        }
        pos += 4;
        return ms.ToArray();
    }

    // ---- response tokens ------------------------------------------------------------------------------

    void BVarChar(string v)
    {
        w.Write((byte)v.Length);
        w.Write(Encoding.Unicode.GetBytes(v));
    }

    void Done(ushort token, ushort status, ushort cmd, long count)
    {
        w.Write((byte)token);
        w.Write(status);
        w.Write(cmd);
        w.Write(count);
    }

    void Error(SqlError e)
    {
        string msg = e.Message.Length > 4000 ? e.Message[..4000] : e.Message;
        // The server name is a fixed string and the procedure name is always empty. SQL Server
        // sends its own instance name and the name of the procedure that raised the error.
        const string server = "ITA-SQL";
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        w.Write(e.Number);
        w.Write((byte)1);
        w.Write(e.Class);
        w.Write((ushort)msg.Length);
        w.Write(Encoding.Unicode.GetBytes(msg));
        BVarChar(server);
        BVarChar("");
        w.Write(e.Line);
    }

    public void Env(byte type, object newValue, object oldValue)
    {
        var b = new List<byte> { type };
        foreach (var v in new[] { newValue, oldValue })
        {
            var bytes = v is string str ? Encoding.Unicode.GetBytes(str) : (byte[])v;
            b.Add((byte)(v is string str2 ? str2.Length : bytes.Length));
            b.AddRange(bytes);
        }
        w.Write((byte)0xE3);
        w.Write((ushort)b.Count);
        w.Write(b.ToArray());
    }

    public void Done(long count) => Done(inProc ? (ushort)0xFF : (ushort)0xFD, 0x11, 0xC3, count);

    public void Result(Col[] cols, List<object[]> rows)
    {
        w.Write((byte)0x81);
        w.Write((ushort)cols.Length);
        foreach (var c in cols)
        {
            w.Write(0);           // user type
            // Every column is reported as nullable whatever its source. SQL Server sends each
            // column's real nullability.
            w.Write((ushort)1);   // flags: nullable
            TypeInfo(c);
            BVarChar(c.Name);
        }
        foreach (var r in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < cols.Length; i++) Value(cols[i], r[i]);
        }
        Done(inProc ? (ushort)0xFF : (ushort)0xFD, s.NoCount ? (ushort)0x01 : (ushort)0x11, 0xC1, rows.Count);
    }

    void TypeInfo(Col c)
    {
        switch (c.Kind)
        {
            case K.NVarChar:
                w.Write((byte)0xE7);
                w.Write(c.Len < 0 ? (ushort)0xFFFF : (ushort)(c.Len * 2));
                w.Write(Collation);
                break;
            case K.VarBinary:
                w.Write((byte)0xA5);
                w.Write(c.Len < 0 ? (ushort)0xFFFF : (ushort)c.Len);
                break;
            // Decimal columns always go out as precision 38 with a 17-byte length, keeping only
            // the scale. SQL Server sends the column's declared precision with a matching length.
            case K.Decimal: w.Write(new byte[] { 0x6A, 17, 38, c.Scale }); break;
            default:
                w.Write(c.Kind switch { K.Bit => (byte)0x68, K.Float => (byte)0x6D, K.DateTime => (byte)0x6F, K.Guid => (byte)0x24, _ => (byte)0x26 });
                w.Write(Size(c.Kind));
                break;
        }
    }

    static byte Size(K k) => k switch { K.Int1 or K.Bit => 1, K.Int2 => 2, K.Int4 => 4, K.Guid => 16, K.Decimal => 17, _ => 8 };

    void Value(Col c, object v)
    {
        if (c.Kind is K.NVarChar or K.VarBinary)
        {
            var b = v == null ? null : v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
            if (c.Len >= 0)
            {
                w.Write(b == null ? (ushort)0xFFFF : (ushort)b.Length);
                if (b != null) w.Write(b);
                return;
            }
            w.Write(b == null ? ulong.MaxValue : (ulong)b.Length);
            if (b == null) return;
            if (b.Length > 0)
            {
                w.Write(b.Length);
                w.Write(b);
            }
            w.Write(0);
            return;
        }
        if (v == null)
        {
            w.Write((byte)0);
            return;
        }
        w.Write(Size(c.Kind));
        switch (v)
        {
            case byte x: w.Write(x); break;
            case short x: w.Write(x); break;
            case int x: w.Write(x); break;
            case long x: w.Write(x); break;
            case bool x: w.Write(x ? (byte)1 : (byte)0); break;
            case double x: w.Write(x); break;
            case Guid x: w.Write(x.ToByteArray()); break;
            case DateTime d:
                int days = (d.Date - Base1900).Days, t300 = (int)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (t300 >= 25920000) { days++; t300 = 0; }
                w.Write(days);
                w.Write(t300);
                break;
            case decimal m:
                int[] bits = decimal.GetBits(m);
                var mag = (new BigInteger((uint)bits[2]) << 64 | new BigInteger((uint)bits[1]) << 32 | (uint)bits[0])
                          * BigInteger.Pow(10, c.Scale - ((bits[3] >> 16) & 0xFF));
                var bytes = new byte[16];
                mag.TryWriteBytes(bytes, out _, isUnsigned: true);
                w.Write(m < 0 ? (byte)0 : (byte)1);
                w.Write(bytes);
                break;
        }
    }
}
