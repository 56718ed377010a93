// Stand-in for SQL Server, written from its callers (the pages' System.Data.SqlClient under Mono 6.8).
// It is a plain stand-in: it speaks only the part of TDS 7.4 that Mono's managed SqlClient uses
// (PRELOGIN without encryption, LOGIN7, SQL batches, RPC, attention) and hands every statement to PostgreSQL.
// Dialect rewriting, and nothing more: [name] -> name; select [distinct] top N ... -> ... limit N;
// convert(varchar[(n)], expr, style) -> dbo.sqlconvert(expr, style) (the schema provides
// dbo.sqlconvert(timestamp, int) returns text); convert(type, expr) -> cast(expr as type); isnull( -> coalesce(; like -> ilike;
// cast('' as <number>) -> 0; column = '' -> 0 or '1900-01-01' by the column's type; '' for a number/date argument likewise.
// Run: dotnet SqlServer.dll [port] [pg connection string]  (or env TDS_PORT, PG_CONN).
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

/// <summary>
/// Accepts TDS clients on the loopback address only, on default port 14330 rather than SQL Server's
/// 1433, and runs each connection as a Session on its own long-running task, with its own
/// PostgreSQL connection opened at login. A session reads one whole message, writes its answer into
/// a buffer and then sends the buffer. So a result set is gathered in full before any of it goes
/// out, unlike SQL Server, which streams rows as it produces them.
/// </summary>
static class Program
{
    public static string PgConn;

    static void Main(string[] args)
    {
        int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("TDS_PORT") ?? "14330");
        PgConn = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("PG_CONN")
            ?? "Host=127.0.0.1;Port=5432;Database=backoffice;Username=backoffice;Password=backoffice";
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.Error.WriteLine("SQL Server stand-in on 127.0.0.1:" + port);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            Task.Factory.StartNew(() => new Session(client).Run(), TaskCreationOptions.LongRunning);
        }
    }
}

class Par
{
    public string Name; public byte Status; public byte Type; public object Value;
}

class Session
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    TcpClient tcp; NetworkStream net; NpgsqlConnection pg; int packetSize = 4096;
    MemoryStream ms; BinaryWriter w;
    readonly object gate = new object(); bool busy, attn; NpgsqlCommand running;

    NpgsqlCommand Cmd(string sql)
    {
        var c = new NpgsqlCommand(sql, pg);
        lock (gate) running = c;
        return c;
    }

    public Session(TcpClient c) { tcp = c; net = c.GetStream(); }

    public void Run()
    {
        try
        {
            Task<(byte[], byte)> next = null;
            while (true)
            {
                var (msg, type) = next != null ? next.Result : ReadMessage();
                next = null;
                if (msg == null) break;
                ms = new MemoryStream(); w = new BinaryWriter(ms, Encoding.Unicode);
                if (type == 0x01 || type == 0x03)
                {
                    // read ahead while the request runs, so that an attention cancels it
                    lock (gate) { busy = true; attn = false; running = null; }
                    next = Task.Factory.StartNew(() =>
                    {
                        var x = ReadMessage();
                        lock (gate) if (busy && x.Item2 == 0x06) { attn = true; try { running?.Cancel(); } catch { } }
                        return x;
                    }, TaskCreationOptions.LongRunning);
                    if (type == 0x01) Guard(() => Batch(Encoding.Unicode.GetString(msg, Skip(msg), msg.Length - Skip(msg)), null, false), 0xFD);
                    else Guard(() => Rpc(msg), 0xFE);
                    lock (gate) busy = false;
                    if (attn) { ms.SetLength(0); next = null; Done(0xFD, 0x20, 0, 0); }
                }
                else switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: Login(msg); break;
                    case 0x06: Done(0xFD, 0x20, 0, 0); break;
                    default: Done(0xFD, 0, 0, 0); break;
                }
                Send();
            }
        }
        catch (Exception e) { Console.Error.WriteLine("tds: " + e.Message); }
        finally { pg?.Dispose(); tcp.Dispose(); }
    }

    static int Skip(byte[] m) => BitConverter.ToInt32(m, 0);

    (byte[], byte) ReadMessage()
    {
        var body = new MemoryStream(); var h = new byte[8];
        while (true)
        {
            if (!ReadFull(h, 8)) return (null, 0);
            int len = (h[2] << 8) | h[3];
            var p = new byte[len - 8];
            if (!ReadFull(p, p.Length)) return (null, 0);
            body.Write(p);
            if ((h[1] & 1) != 0) return (body.ToArray(), h[0]);
        }
    }

    bool ReadFull(byte[] b, int n)
    {
        for (int o = 0; o < n;) { int r = net.Read(b, o, n - o); if (r <= 0) return false; o += r; }
        return true;
    }

    void Send()
    {
        var data = ms.ToArray(); int max = packetSize - 8, id = 1, off = 0;
        do
        {
            int n = Math.Min(max, data.Length - off);
            var p = new byte[n + 8];
            p[0] = 4; p[1] = (byte)(off + n >= data.Length ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
            p[5] = 0x34; p[6] = (byte)id++;
            Array.Copy(data, off, p, 8, n);
            net.Write(p); off += n;
        } while (off < data.Length);
    }

    // ---------- tokens ----------
    void BVar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
    void UsVar(string s) { w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
    void Done(byte token, ushort status, ushort cmd, long count) { w.Write(token); w.Write(status); w.Write(cmd); w.Write(count); }

    void EnvChange(byte type, string nv, string ov)
    {
        w.Write((byte)0xE3); w.Write((ushort)(3 + 2 * (nv.Length + ov.Length))); w.Write(type); BVar(nv); BVar(ov);
    }

    void Error(string msg)
    {
        if (msg.Length > 4000) msg = msg.Substring(0, 4000);
        w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + 2 * msg.Length + 1 + 2 * 3 + 1 + 4));
        // Every error carries number 50000, state 1 and severity 16 whatever went wrong, whereas
        // SQL Server sends the number, state and severity of the actual error.
        w.Write(50000); w.Write((byte)1); w.Write((byte)16); UsVar(msg); BVar("tds"); BVar(""); w.Write(1);
    }

    void PreLogin()
    {
        // VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS
        byte[][] opts = { new byte[] { 12, 0, 7, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++)
        {
            w.Write((byte)i); w.Write((byte)(off >> 8)); w.Write((byte)off); w.Write((byte)0); w.Write((byte)opts[i].Length);
            off += opts[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var o in opts) w.Write(o);
    }

    void Login(byte[] m)
    {
        // The LOGIN7 user name and password are never read, so any login succeeds once PostgreSQL
        // accepts the fixed connection string, whereas SQL Server authenticates the login.
        int size = BitConverter.ToInt32(m, 8);
        if (size >= 512 && size <= 32767) packetSize = size;
        try
        {
            pg = new NpgsqlConnection(Program.PgConn);
            pg.Open();
            using (var c = new NpgsqlCommand("set datestyle to 'ISO, MDY'; set search_path to dbo, public", pg)) c.ExecuteNonQuery();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("tds login: " + e.Message);
            Error(e.Message); Done(0xFD, 2, 0, 0); return;
        }
        EnvChange(1, pg.Database, "master");
        w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
        const string prog = "Microsoft SQL Server";
        w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + 2 * prog.Length + 4)); w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0, 0, 4 }); BVar(prog); w.Write(new byte[] { 12, 0, 7, 0xD0 });
        EnvChange(4, packetSize.ToString(Inv), "4096");
        Done(0xFD, 0, 0, 0);
    }

    void Guard(Action a, byte doneToken)
    {
        try { a(); }
        catch (Exception e)
        {
            var msg = e is PostgresException pe ? pe.MessageText : e.Message;
            Console.Error.WriteLine("tds: " + msg);
            ms.SetLength(0);
            Error(msg); Done(doneToken, 2, 0, 0);
        }
    }

    // ---------- requests ----------
    void Rpc(byte[] m)
    {
        var r = new BinaryReader(new MemoryStream(m), Encoding.Unicode);
        r.BaseStream.Position = Skip(m);
        int nameLen = r.ReadUInt16(); string proc = null;
        if (nameLen == 0xFFFF) r.ReadUInt16(); // procedure id; only sp_executesql (10) is sent
        else proc = Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
        r.ReadUInt16();
        var ps = new List<Par>();
        while (r.BaseStream.Position < m.Length) ps.Add(ReadParam(r));
        if (proc == null)
        {
            var vals = ps.Skip(2).ToList();
            if (vals.Count > 0 && vals[0].Name == "" && ps[1].Value is string decl)
            {
                var names = Regex.Matches(decl, @"@\w+").Select(x => x.Value).ToList();
                for (int i = 0; i < vals.Count && i < names.Count; i++) vals[i].Name = names[i];
            }
            long n = Batch((string)ps[0].Value, vals, true);
            w.Write((byte)0x79); w.Write(0);
            Done(0xFE, 0x10, 0xE0, n);
        }
        else Procedure(proc, ps);
    }

    Par ReadParam(BinaryReader r)
    {
        var p = new Par();
        p.Name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
        p.Status = r.ReadByte();
        byte t = p.Type = r.ReadByte();
        int max = 0; byte scale = 0;
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: max = r.ReadByte(); break;
            case 0x6A: case 0x6C: r.ReadByte(); r.ReadByte(); scale = r.ReadByte(); break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B: scale = r.ReadByte(); break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: max = r.ReadUInt16(); r.ReadBytes(5); break;
            case 0xA5: case 0xAD: max = r.ReadUInt16(); break;
            case 0x23: case 0x63: r.ReadInt32(); r.ReadBytes(5); break;
            case 0x22: r.ReadInt32(); break;
            default: throw new NotSupportedException("parameter type 0x" + t.ToString("X2"));
        }
        byte[] d;
        if (t >= 0xA5 && max == 0xFFFF)
        {
            ulong total = r.ReadUInt64();
            if (total == ulong.MaxValue) return p;
            var b = new MemoryStream();
            for (int n; (n = r.ReadInt32()) != 0;) b.Write(r.ReadBytes(n));
            d = b.ToArray();
        }
        else if (t >= 0xA5) { int n = r.ReadUInt16(); if (n == 0xFFFF) return p; d = r.ReadBytes(n); }
        else if (t == 0x22 || t == 0x23 || t == 0x63) { int n = r.ReadInt32(); if (n == -1) return p; d = r.ReadBytes(n); }
        else { int n = r.ReadByte(); if (n == 0) return p; d = r.ReadBytes(n); }
        p.Value = ParamText(t, d, scale);
        return p;
    }

    static string ParamText(byte t, byte[] d, byte scale)
    {
        switch (t)
        {
            case 0x26: return (d.Length == 1 ? d[0] : d.Length == 2 ? BitConverter.ToInt16(d) : d.Length == 4 ? BitConverter.ToInt32(d) : BitConverter.ToInt64(d)).ToString(Inv);
            case 0x68: return d[0] != 0 ? "1" : "0";
            case 0x6D: return d.Length == 4 ? BitConverter.ToSingle(d).ToString("R", Inv) : BitConverter.ToDouble(d).ToString("R", Inv);
            case 0x6E:
                long money = d.Length == 4 ? BitConverter.ToInt32(d) : ((long)BitConverter.ToInt32(d, 0) << 32) | BitConverter.ToUInt32(d, 4);
                return (money / 10000m).ToString(Inv);
            case 0x6A: case 0x6C:
                var digits = new BigInteger(d.Skip(1).Append((byte)0).ToArray()).ToString().PadLeft(scale + 1, '0');
                if (scale > 0) digits = digits.Insert(digits.Length - scale, ".");
                return (d[0] == 0 ? "-" : "") + digits;
            case 0x6F:
                var dt = d.Length == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(d)).AddMinutes(BitConverter.ToUInt16(d, 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d)).AddTicks((long)BitConverter.ToUInt32(d, 4) * 10000000 / 300);
                return Iso(dt);
            case 0x28: return Iso(Date(d, 0));
            case 0x29: return new TimeSpan(Ticks(d, d.Length, scale)).ToString(@"hh\:mm\:ss\.fffffff");
            case 0x2A: case 0x2B:
                int tl = d.Length - (t == 0x2A ? 3 : 5);
                return Iso(Date(d, tl).AddTicks(Ticks(d, tl, scale)));
            case 0x24: return new Guid(d).ToString();
            case 0xA7: case 0xAF: case 0x23: return Encoding.Latin1.GetString(d);
            case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(d);
            default: return "\\x" + Convert.ToHexString(d);
        }
    }

    static DateTime Date(byte[] d, int o) => new DateTime(1, 1, 1).AddDays(d[o] | d[o + 1] << 8 | d[o + 2] << 16);
    static long Ticks(byte[] d, int n, byte scale)
    {
        long v = 0;
        for (int i = n - 1; i >= 0; i--) v = (v << 8) | d[i];
        for (int i = scale; i < 7; i++) v *= 10;
        return v;
    }
    static string Iso(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", Inv).TrimEnd('.');

    // A batch or sp_executesql: rewritten, run, every result set written; returns rows affected.
    long Batch(string sql, List<Par> ps, bool inProc)
    {
        var pars = new Dictionary<string, Par>(StringComparer.OrdinalIgnoreCase);
        var index = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        foreach (var p in ps ?? new List<Par>()) pars.TryAdd(p.Name.TrimStart('@'), p);
        using var cmd = Cmd(null);
        cmd.CommandText = Rewrite(sql, name =>
        {
            if (!pars.TryGetValue(name, out var p)) return null;
            if (!index.ContainsKey(name))
            {
                index[name] = cmd.Parameters.Count + 1;
                cmd.Parameters.Add(new NpgsqlParameter("p" + index[name], NpgsqlDbType.Unknown) { Value = p.Value ?? DBNull.Value });
            }
            return "@p" + index[name];
        });
        using (var rd = cmd.ExecuteReader())
        {
            do
            {
                if (rd.FieldCount > 0) Result(rd, inProc ? (byte)0xFF : (byte)0xFD);
            } while (rd.NextResult());
            rd.Close();
            long n = rd.RecordsAffected;
            if (!inProc) Done(0xFD, 0x10, 0, n < 0 ? 0 : n);
            return n < 0 ? 0 : n;
        }
    }

    void Procedure(string name, List<Par> ps)
    {
        name = name.Replace("[", "").Replace("]", "");
        name = name.Substring(name.LastIndexOf('.') + 1);
        string proname = null, kind = null, ret = null; string[] argNames = null, modes = null, types = null;
        using (var c = new NpgsqlCommand(@"select p.proname::text, p.prokind::text, p.prorettype::regtype::text, p.proargnames, p.proargmodes::text[],
            coalesce(p.proallargtypes, p.proargtypes::oid[])::regtype[]::text[] from pg_proc p join pg_namespace n on n.oid = p.pronamespace
            where n.nspname = 'dbo' and lower(p.proname) = lower($1) order by p.pronargs desc limit 1", pg))
        {
            c.Parameters.Add(new NpgsqlParameter { Value = name });
            using var r = c.ExecuteReader();
            if (!r.Read()) throw new Exception("Could not find stored procedure '" + name + "'.");
            proname = r.GetString(0); kind = r.GetString(1); ret = r.GetString(2);
            types = r.GetFieldValue<string[]>(5);
            argNames = r.IsDBNull(3) ? new string[types.Length] : r.GetFieldValue<string[]>(3);
            modes = r.IsDBNull(4) ? types.Select(_ => "i").ToArray() : r.GetFieldValue<string[]>(4);
        }
        var args = new List<string>();
        using var cmd = Cmd(null);
        for (int i = 0; i < types.Length; i++)
        {
            var an = argNames[i] ?? "";
            var p = ps.FirstOrDefault(x => string.Equals(x.Name.TrimStart('@'), an, StringComparison.OrdinalIgnoreCase));
            if (modes[i] == "o" && kind == "p") args.Add(Q(an) + " => null");
            if (p == null || modes[i] == "o" || modes[i] == "t") continue;
            object v = p.Value;
            if ("" .Equals(v) && Regex.IsMatch(types[i], "int|numeric|money|double|real|tinyint")) v = "0";
            if ("".Equals(v) && Regex.IsMatch(types[i], "^(timestamp|date)")) v = "1900-01-01";
            cmd.Parameters.Add(new NpgsqlParameter { Value = v ?? DBNull.Value, NpgsqlDbType = NpgsqlDbType.Unknown });
            args.Add(Q(an) + " => $" + cmd.Parameters.Count);
        }
        string call = "dbo." + Q(proname) + "(" + string.Join(", ", args) + ")";
        bool outs = modes.Any(x => x == "o" || x == "b"), table = modes.Contains("t");
        Dictionary<string, object> outVals = null;
        if (kind == "p" || (outs && !table))
        {
            cmd.CommandText = (kind == "p" ? "call " : "select * from ") + call;
            using var r = cmd.ExecuteReader();
            if (r.FieldCount > 0 && r.Read())
            {
                outVals = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < r.FieldCount; i++) outVals[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
            }
        }
        else if (ret == "refcursor")
        {
            using var tx = pg.BeginTransaction();
            cmd.CommandText = "select * from " + call;
            var cursors = new List<string>();
            using (var r = cmd.ExecuteReader())
                while (r.Read()) if (!r.IsDBNull(0)) cursors.Add(r.GetString(0));
            foreach (var cur in cursors)
            {
                using var f = Cmd("fetch all from " + Q(cur));
                using var r = f.ExecuteReader();
                Result(r, 0xFF);
            }
            tx.Commit();
        }
        else
        {
            cmd.CommandText = "select * from " + call;
            using var r = cmd.ExecuteReader();
            if (ret != "void") Result(r, 0xFF);
        }
        // The return status is always written as 0, while SQL Server returns the value of the
        // procedure's RETURN statement.
        w.Write((byte)0x79); w.Write(0);
        for (int i = 0; i < ps.Count; i++)
        {
            if ((ps[i].Status & 1) == 0) continue;
            object v = ps[i].Value;
            if (outVals != null) outVals.TryGetValue(ps[i].Name.TrimStart('@'), out v);
            var k = Kind(v?.GetType() ?? typeof(string), "");
            w.Write((byte)0xAC); w.Write((ushort)i); BVar(ps[i].Name); w.Write((byte)1); w.Write(0); w.Write((ushort)1);
            int scale = v is decimal dv ? dv.Scale : 0;
            bool plp = v is string s && s.Length > 4000;
            TypeInfo(k, scale, plp); Value(k, scale, plp, v);
        }
        Done(0xFE, 0, 0xE0, 0);
    }

    static string Q(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";

    // ---------- results ----------
    enum K { I8, I4, I2, Bit, F8, F4, Dec, Dt, Str }

    static K Kind(Type t, string pgType) =>
        t == typeof(long) ? K.I8 : t == typeof(int) ? K.I4 : t == typeof(short) || t == typeof(byte) ? K.I2 : t == typeof(bool) ? K.Bit
        : t == typeof(double) ? K.F8 : t == typeof(float) ? K.F4 : t == typeof(decimal) ? K.Dec : t == typeof(DateTime) || t == typeof(DateOnly) ? K.Dt : K.Str;

    long Result(NpgsqlDataReader r, byte doneToken)
    {
        int n = r.FieldCount;
        var kinds = new K[n]; var scales = new int[n]; var plp = new bool[n]; var derive = new bool[n];
        for (int i = 0; i < n; i++)
        {
            var dn = r.GetDataTypeName(i);
            kinds[i] = Kind(r.GetFieldType(i), dn);
            var sm = Regex.Match(dn, @"^numeric\(\d+,(\d+)\)");
            scales[i] = dn == "money" ? 4 : sm.Success ? int.Parse(sm.Groups[1].Value) : 0;
            derive[i] = dn != "money" && !sm.Success;
        }
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[n];
            for (int i = 0; i < n; i++)
            {
                if (r.IsDBNull(i)) continue;
                object v = r.GetValue(i);
                if (v is DateTime d && d.Kind == DateTimeKind.Utc) v = d.ToLocalTime();
                if (v is DateOnly don) v = don.ToDateTime(TimeOnly.MinValue);
                if (kinds[i] == K.Str) v = v is TimeSpan ts ? ts.ToString(@"hh\:mm\:ss") : v is TimeOnly to ? to.ToString("HH:mm:ss", Inv) : Convert.ToString(v, Inv);
                if (v is string s && s.Length > 4000) plp[i] = true;
                if (v is decimal dv && derive[i] && scales[i] < dv.Scale) scales[i] = dv.Scale;
                row[i] = v;
            }
            rows.Add(row);
        }
        w.Write((byte)0x81); w.Write((ushort)n);
        for (int i = 0; i < n; i++)
        {
            // Column metadata comes from the .NET type of the values, not from the declared column
            // type and nullability that SQL Server reports. Each column is an integer, bit, float,
            // decimal with precision 38, 8-byte datetime or nvarchar(4000), and each is flagged
            // nullable.
            w.Write(0); w.Write((ushort)1); TypeInfo(kinds[i], scales[i], plp[i]);
            var name = r.GetName(i); BVar(name == "?column?" ? "" : name);
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < n; i++) Value(kinds[i], scales[i], plp[i], row[i]);
        }
        Done(doneToken, 0x11, 0xC1, rows.Count);
        return rows.Count;
    }

    void TypeInfo(K k, int scale, bool plp)
    {
        switch (k)
        {
            case K.I8: w.Write((byte)0x26); w.Write((byte)8); break;
            case K.I4: w.Write((byte)0x26); w.Write((byte)4); break;
            case K.I2: w.Write((byte)0x26); w.Write((byte)2); break;
            case K.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
            case K.F8: w.Write((byte)0x6D); w.Write((byte)8); break;
            case K.F4: w.Write((byte)0x6D); w.Write((byte)4); break;
            case K.Dec: w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write((byte)scale); break;
            case K.Dt: w.Write((byte)0x6F); w.Write((byte)8); break;
            default: w.Write((byte)0xE7); w.Write((ushort)(plp ? 0xFFFF : 8000)); w.Write(Collation); break;
        }
    }

    void Value(K k, int scale, bool plp, object v)
    {
        if (v == null)
        {
            if (k != K.Str) w.Write((byte)0);
            else if (plp) w.Write(ulong.MaxValue);
            else w.Write((ushort)0xFFFF);
            return;
        }
        switch (k)
        {
            case K.I8: w.Write((byte)8); w.Write(Convert.ToInt64(v)); break;
            case K.I4: w.Write((byte)4); w.Write(Convert.ToInt32(v)); break;
            case K.I2: w.Write((byte)2); w.Write(Convert.ToInt16(v)); break;
            case K.Bit: w.Write((byte)1); w.Write((byte)((bool)v ? 1 : 0)); break;
            case K.F8: w.Write((byte)8); w.Write(Convert.ToDouble(v)); break;
            case K.F4: w.Write((byte)4); w.Write((float)v); break;
            case K.Dec:
                decimal dv = Math.Round((decimal)v, scale);
                var b = BigInteger.Parse(Math.Abs(dv).ToString("F" + scale, Inv).Replace(".", "")).ToByteArray();
                var mag = new byte[16]; Array.Copy(b, mag, Math.Min(16, b.Length));
                w.Write((byte)17); w.Write((byte)(dv < 0 ? 0 : 1)); w.Write(mag); break;
            case K.Dt:
                var d = (DateTime)v;
                int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                long t = (d.TimeOfDay.Ticks * 300 + 5000000) / 10000000;
                if (t >= 300L * 86400) { days++; t = 0; }
                w.Write((byte)8); w.Write(days); w.Write((uint)t); break;
            default:
                var s = Encoding.Unicode.GetBytes((string)v);
                if (plp) { w.Write((ulong)s.Length); if (s.Length > 0) { w.Write(s.Length); w.Write(s); } w.Write(0); }
                else { w.Write((ushort)s.Length); w.Write(s); }
                break;
        }
    }

    // ---------- dialect ----------
    string Rewrite(string sql, Func<string, string> param)
    {
        var lits = new List<string>(); var sb = new StringBuilder();
        for (int i = 0; i < sql.Length; i++)
        {
            if (sql[i] != '\'') { sb.Append(sql[i]); continue; }
            int j = i + 1;
            while (j < sql.Length && !(sql[j] == '\'' && (j + 1 >= sql.Length || sql[j + 1] != '\''))) j += sql[j] == '\'' ? 2 : 1;
            lits.Add(sql.Substring(i, Math.Min(j + 1, sql.Length) - i));
            sb.Append('\u0001').Append(lits.Count - 1).Append('\u0002');
            i = j;
        }
        var m = sb.ToString();
        var ic = RegexOptions.IgnoreCase;
        m = Regex.Replace(m, @"\[([^\]\u0001]*)\]", "$1");
        m = Regex.Replace(m, @"\bisnull\s*\(", "coalesce(", ic);
        m = Regex.Replace(m, @"\blike\b", "ilike", ic);
        m = ConvertFn(m);
        m = Top(m);
        string Empty(Match x, string with) => lits[int.Parse(x.Groups[1].Value)] == "''" ? with : null;
        m = Regex.Replace(m, @"\bcast\s*\(\s*\u0001(\d+)\u0002(?=\s+as\s+(tinyint|smallint|int|integer|bigint|money|numeric|decimal|float|real)\b)",
            x => Empty(x, "cast('0'") ?? x.Value, ic);
        var cols = Regex.Matches(m, @"(\w+)\s*=\s*\u0001(\d+)\u0002").Where(x => lits[int.Parse(x.Groups[2].Value)] == "''")
            .Select(x => x.Groups[1].Value.ToLowerInvariant()).Distinct().ToArray();
        if (cols.Length > 0)
        {
            var types = new Dictionary<string, string>();
            using (var c = new NpgsqlCommand("select distinct lower(column_name::text), data_type::text from information_schema.columns where table_schema in ('dbo','public') and lower(column_name::text) = any($1)", pg))
            {
                c.Parameters.Add(new NpgsqlParameter { Value = cols });
                using var r = c.ExecuteReader();
                while (r.Read()) types[r.GetString(0)] = r.GetString(1);
            }
            m = Regex.Replace(m, @"(\w+)(\s*=\s*)\u0001(\d+)\u0002", x =>
            {
                if (lits[int.Parse(x.Groups[3].Value)] != "''" || !types.TryGetValue(x.Groups[1].Value.ToLowerInvariant(), out var t)) return x.Value;
                if (Regex.IsMatch(t, "int|numeric|money|double|real")) return x.Groups[1].Value + x.Groups[2].Value + "'0'";
                if (Regex.IsMatch(t, "^(timestamp|date)")) return x.Groups[1].Value + x.Groups[2].Value + "'1900-01-01'";
                return x.Value;
            });
        }
        m = Regex.Replace(m, @"@(\w+)", x => param(x.Groups[1].Value) ?? x.Value);
        return Regex.Replace(m, "\u0001(\\d+)\u0002", x => lits[int.Parse(x.Groups[1].Value)]);
    }

    static int Close(string s, int from, bool semicolon)
    {
        int depth = 0, j = from;
        for (; j < s.Length; j++)
        {
            if (s[j] == '(') depth++;
            else if (s[j] == ')') { if (depth == 0) break; depth--; }
            else if (s[j] == ';' && depth == 0 && semicolon) break;
        }
        return j;
    }

    static string ConvertFn(string s)
    {
        var x = Regex.Match(s, @"\bconvert\s*\(", RegexOptions.IgnoreCase);
        if (!x.Success) return s;
        int start = x.Index + x.Length, end = Close(s, start, false);
        var args = new List<string>();
        for (int a = start, depth = 0, j = start; j <= end && j < s.Length + 1; j++)
        {
            char c = j < end ? s[j] : ',';
            if (c == '(') depth++;
            else if (c == ')') depth--;
            else if (c == ',' && depth == 0) { args.Add(ConvertFn(s.Substring(a, j - a)).Trim()); a = j + 1; }
        }
        string repl = args.Count == 3 && Regex.IsMatch(args[0], @"^n?(var)?char\b", RegexOptions.IgnoreCase)
            ? "dbo.sqlconvert(" + args[1] + ", " + args[2] + ")"
            : "cast(" + args[1] + " as " + args[0] + ")";
        return s.Substring(0, x.Index) + repl + ConvertFn(s.Substring(Math.Min(end + 1, s.Length)));
    }

    static string Top(string s)
    {
        var re = new Regex(@"\bselect(\s+distinct)?\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
        for (Match x; (x = re.Match(s)).Success;)
        {
            int from = x.Index + x.Length, end = Close(s, from, true);
            s = s.Substring(0, x.Index) + "select" + x.Groups[1].Value + " " + s.Substring(from, end - from).TrimEnd()
                + " limit " + x.Groups[2].Value + s.Substring(end);
        }
        return s;
    }
}
