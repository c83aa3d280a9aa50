// Stand-in for SQL Server: the TDS front. A TdsConnection speaks TDS 7.4 with one client (PRELOGIN
// without encryption, LOGIN7, SQL batch, RPC sp_executesql, attention), hands the T-SQL to the Engine
// and sends back what it returns as TDS tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    sealed class TdsConnection
    {
        static readonly byte[] Collation = { 0x04, 0x08, 0x90, 0x01, 0x00 };   // Chinese_PRC_CI_AS
        static readonly byte[] Version = { 15, 0, 0x07, 0xD0 };                 // 15.0.2000
        static readonly Encoding Ansi = CodePagesEncodingProvider.Instance.GetEncoding(936);
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);

        readonly Socket sock;
        readonly NetworkStream net;
        readonly Engine engine;
        readonly string user, password;
        readonly MemoryStream output = new MemoryStream();
        readonly BinaryWriter w;                                                  // tokens, little-endian
        Session session;
        int packetSize = 4096;
        byte[] m; int p;                                                          // message being read, position

        public TdsConnection(Socket socket, Engine engine, string user, string password)
        {
            sock = socket; net = new NetworkStream(socket); this.engine = engine; this.user = user; this.password = password;
            w = new BinaryWriter(output);
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type = ReadMessage(out byte status);
                    if ((status & 0x18) != 0 && (type == 1 || type == 3)) engine.Reset(session);   // RESETCONNECTION(SKIPTRAN)
                    switch (type)
                    {
                        // The PRELOGIN answer says encryption is not supported, so a client that
                        // insists on encryption cannot connect. Real SQL Server can negotiate TLS.
                        case 0x12: PreLogin(); break;
                        case 0x10: if (!Login()) return; break;
                        case 0x01: p = BitConverter.ToInt32(m, 0); SendResults(engine.Execute(session, Encoding.Unicode.GetString(m, p, m.Length - p), null), false); break;
                        case 0x03: Rpc(); break;
                        case 0x06: Done(0xFD, 0x20, 0, 0); break;                                 // attention: DONE_ATTN
                    }
                    Flush();
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
            catch (Exception e) { Console.Error.WriteLine("tds: " + e); }
            finally
            {
                if (session != null) engine.Close(session);
                sock.Close();
            }
        }

        // ---- packets ----

        byte ReadMessage(out byte status)
        {
            var body = new MemoryStream();
            var h = new byte[8];
            byte type = 0; status = 0;
            for (bool first = true; ; first = false)
            {
                net.ReadExactly(h, 0, 8);
                if (first) { type = h[0]; status = h[1]; }
                var b = new byte[(h[2] << 8 | h[3]) - 8];
                net.ReadExactly(b, 0, b.Length);
                body.Write(b, 0, b.Length);
                if ((h[1] & 1) != 0) break;                                                       // EOM
            }
            m = body.ToArray();
            return type;
        }

        void Flush()
        {
            byte[] data = output.ToArray();
            output.SetLength(0);
            byte id = 1;
            for (int off = 0, max = packetSize - 8; off < data.Length; off += max)
            {
                int n = Math.Min(max, data.Length - off), spid = session?.Spid ?? 0;
                var pk = new byte[n + 8];
                pk[0] = 4; pk[1] = (byte)(off + n == data.Length ? 1 : 0);
                pk[2] = (byte)((n + 8) >> 8); pk[3] = (byte)(n + 8); pk[4] = (byte)(spid >> 8); pk[5] = (byte)spid; pk[6] = id++;
                Array.Copy(data, off, pk, 8, n);
                net.Write(pk, 0, pk.Length);
            }
        }

        int U16(int at) => m[at] | m[at + 1] << 8;

        // ---- login ----

        void PreLogin()
        {
            // VERSION, ENCRYPTION = NOT_SUP, INSTOPT, THREADID, MARS off
            byte[][] opts = { [.. Version, 0, 0], new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int off = opts.Length * 5 + 1;
            for (int i = 0; i < opts.Length; i++)
            {
                w.Write(new byte[] { (byte)i, (byte)(off >> 8), (byte)off, 0, (byte)opts[i].Length });
                off += opts[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var o in opts) w.Write(o);
        }

        bool Login()
        {
            string Str(int at) => Encoding.Unicode.GetString(m, U16(at), U16(at + 2) * 2);
            string login = Str(40), db = Str(68);
            var pw = new byte[U16(46) * 2];
            for (int i = 0; i < pw.Length; i++) { int b = m[U16(44) + i] ^ 0xA5; pw[i] = (byte)(b << 4 | b >> 4); }
            if (!string.Equals(login, user, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(pw) != password)
                return LoginFailed(new SqlServerError($"Login failed for user '{login}'.", 18456, 14));
            if (db == "") db = "master";
            try { session = engine.Open(db, () => sock.Close()); }
            catch (Exception e)
            {
                return LoginFailed(e as SqlServerError ?? new SqlServerError($"Cannot open database \"{db}\" requested by the login. The login failed.", 4060, 11));
            }

            int size = BitConverter.ToInt32(m, 8);
            // Any positive size the client asks for is taken as it is. SQL Server keeps the
            // network packet size between 512 and 32767.
            if (size <= 0) size = 4096;
            EnvChange(1, session.Database, "master");
            EnvChange(2, "us_english", "");
            w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
            EnvChange(4, size.ToString(CultureInfo.InvariantCulture), "4096");
            const string prog = "Microsoft SQL Server";
            w.Write((byte)0xAD); w.Write((ushort)(10 + prog.Length * 2));
            w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 }); BVar(prog); w.Write(Version);     // TDS 7.4
            Done(0xFD, 0, 0, 0);
            Flush();
            packetSize = size;
            return true;
        }

        bool LoginFailed(SqlServerError e)
        {
            Error(e);
            Done(0xFD, 2, 0, 0);
            Flush();
            return false;
        }

        // ---- RPC ----

        void Rpc()
        {
            p = BitConverter.ToInt32(m, 0);                                                       // skip ALL_HEADERS
            int len = U16(p); p += 2;
            string proc;
            if (len == 0xFFFF) { proc = U16(p) == 10 ? "sp_executesql" : "#" + U16(p); p += 2; }
            else { proc = Encoding.Unicode.GetString(m, p, len * 2).ToLowerInvariant(); p += len * 2; }
            p += 2;                                                                               // option flags
            var args = new List<SqlParam>();
            while (p < m.Length && m[p] != 0xFF)                                                  // batched RPCs: only the first
            {
                string name = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
                p += 2 + m[p] * 2;                                                                // name, status flags
                args.Add(new SqlParam(name, ReadValue()));
            }
            // Only sp_executesql and sp_reset_connection are run here, and output parameters are
            // not sent back. Every other procedure, including system ones SQL Server has such as
            // sp_prepexec, gets error 2812. Of batched RPCs, SQL Server runs each one, not only
            // the first.
            if (proc.EndsWith("sp_executesql") && args.Count > 0)
                SendResults(engine.Execute(session, Convert.ToString(args[0].Value), args.GetRange(Math.Min(2, args.Count), Math.Max(0, args.Count - 2))), true);
            else if (proc.EndsWith("sp_reset_connection")) { engine.Reset(session); Done(0xFE, 0, 0, 0); }
            else SendResults(new List<StatementResult> { new StatementResult { Error = new SqlServerError($"Could not find stored procedure '{proc}'.", 2812) } }, true);
        }

        object ReadValue()
        {
            byte t = m[p++];
            switch (t)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F:                                        // INTN BITN FLTN DATETIMN
                {
                    int n = m[p + 1], at = p + 2;
                    p = at + n;
                    if (n == 0) return DBNull.Value;
                    if (t == 0x68) return (int)m[at];
                    if (t == 0x6D) return n == 4 ? BitConverter.ToSingle(m, at) : BitConverter.ToDouble(m, at);
                    if (t == 0x6F) return n == 4 ? Epoch.AddDays(U16(at)).AddMinutes(U16(at + 2))
                        : Epoch.AddDays(BitConverter.ToInt32(m, at)).AddMilliseconds((int)(BitConverter.ToUInt32(m, at + 4) / 0.3 + 0.5));
                    return n == 8 ? BitConverter.ToInt64(m, at) : n == 4 ? BitConverter.ToInt32(m, at) : n == 2 ? BitConverter.ToInt16(m, at) : (object)m[at];
                }
                case 0x6A: case 0x6C:                                                              // DECIMALN NUMERICN
                {
                    byte scale = m[p + 2];
                    int n = m[p + 3], at = p + 4;
                    p = at + n;
                    if (n == 0) return DBNull.Value;
                    var b = new byte[16];
                    Array.Copy(m, at + 1, b, 0, n - 1);
                    return new decimal(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), m[at] == 0, scale);
                }
                case 0x23: case 0x63: case 0x22:                                                   // TEXT NTEXT IMAGE
                {
                    p += t == 0x22 ? 4 : 9;                                                        // max length (, collation)
                    int n = BitConverter.ToInt32(m, p);
                    p += 4;
                    if (n == -1) return DBNull.Value;
                    p += n;
                    return Decode(t, m, p - n, n);
                }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:                  // (N)VARCHAR (N)CHAR VARBINARY BINARY
                {
                    int max = U16(p);
                    p += t == 0xA5 || t == 0xAD ? 2 : 7;                                           // max length (, collation)
                    if (max != 0xFFFF)
                    {
                        int n = U16(p);
                        p += 2;
                        if (n == 0xFFFF) return DBNull.Value;
                        p += n;
                        return Decode(t, m, p - n, n);
                    }
                    ulong total = BitConverter.ToUInt64(m, p);                                     // PLP (max)
                    p += 8;
                    if (total == ulong.MaxValue) return DBNull.Value;
                    var data = new MemoryStream();
                    for (int n; (n = BitConverter.ToInt32(m, p)) != 0; p += 4 + n) data.Write(m, p + 4, n);
                    p += 4;
                    return Decode(t, data.ToArray(), 0, (int)data.Length);
                }
                // Parameters of any type not handled above, such as uniqueidentifier, date,
                // datetime2 or table-valued ones, throw here. This ends the connection, whereas
                // SQL Server accepts them.
                default: throw new NotSupportedException("RPC parameter type 0x" + t.ToString("X2"));
            }
        }

        static object Decode(byte t, byte[] b, int at, int n)
        {
            if (t == 0xE7 || t == 0xEF || t == 0x63) return Encoding.Unicode.GetString(b, at, n);
            if (t == 0xA7 || t == 0xAF || t == 0x23) return Ansi.GetString(b, at, n);
            var r = new byte[n];
            Array.Copy(b, at, r, 0, n);
            return r;
        }

        // ---- results ----

        void SendResults(List<StatementResult> results, bool rpc)
        {
            bool failed = false;
            for (int i = 0; i < results.Count; i++)
            {
                var r = results[i];
                int status = rpc || i < results.Count - 1 ? 1 : 0, cmd = 0;                       // DONE_MORE
                long count = r.RowCount;
                if (r.Columns != null && r.Columns.Count > 0) { ResultSet(r); count = r.Rows.Count; cmd = 0xC1; }   // SELECT
                if (count >= 0) status |= 0x10;                                                   // DONE_COUNT
                if (r.Error != null)
                {
                    Error(r.Error);
                    if (r.Error.Severity > 10) { status |= 2; failed = true; }                   // DONE_ERROR
                }
                Done(rpc ? (byte)0xFF : (byte)0xFD, status, cmd, Math.Max(count, 0));
            }
            if (rpc) { w.Write((byte)0x79); w.Write(0); Done(0xFE, failed ? 2 : 0, 0, 0); }      // RETURNSTATUS, DONEPROC
            else if (results.Count == 0) Done(0xFD, 0, 0, 0);
        }

        void ResultSet(StatementResult r)
        {
            int n = r.Columns.Count;
            var type = new byte[n]; var len = new int[n]; var scale = new int[n];
            w.Write((byte)0x81); w.Write((ushort)n);                                              // COLMETADATA
            for (int c = 0; c < n; c++)
            {
                Type t = r.Columns[c].Type;
                bool max = false;
                foreach (var row in r.Rows)
                {
                    object v = row[c];
                    if (v is string s && s.Length > 4000 || v is byte[] b && b.Length > 8000) max = true;
                    if (v is decimal d) scale[c] = Math.Max(scale[c], d.Scale);
                }
                w.Write(0); w.Write((ushort)1);                                                   // user type, flags: nullable
                // Wire types come only from the CLR type of the column. As a result, varchar, char
                // and text all go out as nvarchar; smallint and tinyint go out as int; decimals go
                // out as decimal(38, s), where s is the largest scale among the rows. SQL Server
                // sends each column's declared type.
                if (t == typeof(int) || t == typeof(long)) { type[c] = 0x26; len[c] = t == typeof(int) ? 4 : 8; }
                else if (t == typeof(double)) { type[c] = 0x6D; len[c] = 8; }
                else if (t == typeof(DateTime)) { type[c] = 0x6F; len[c] = 8; }
                else if (t == typeof(bool)) { type[c] = 0x68; len[c] = 1; }
                else if (t == typeof(decimal)) { type[c] = 0x6A; len[c] = 17; }
                else { type[c] = t == typeof(byte[]) ? (byte)0xA5 : (byte)0xE7; len[c] = max ? 0xFFFF : 8000; }
                w.Write(type[c]);
                if (len[c] > 255) w.Write((ushort)len[c]); else w.Write((byte)len[c]);
                if (type[c] == 0x6A) { w.Write((byte)38); w.Write((byte)scale[c]); }
                if (type[c] == 0xE7) w.Write(Collation);
                string name = r.Columns[c].Name ?? "";
                BVar(name.Length > 255 ? name.Substring(0, 255) : name);
            }
            foreach (var row in r.Rows)
            {
                w.Write((byte)0xD1);                                                              // ROW
                for (int c = 0; c < n; c++) Value(type[c], len[c], scale[c], row[c]);
            }
        }

        void Value(byte t, int len, int scale, object v)
        {
            bool isNull = v == null || v is DBNull;
            if (t == 0xE7 || t == 0xA5)
            {
                byte[] b = isNull ? null : v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                if (len != 0xFFFF) { w.Write((ushort)(b == null ? 0xFFFF : b.Length)); if (b != null) w.Write(b); }
                else if (b == null) w.Write(ulong.MaxValue);                                     // PLP null
                else { w.Write((ulong)b.Length); if (b.Length > 0) { w.Write(b.Length); w.Write(b); } w.Write(0); }
                return;
            }
            if (isNull) { w.Write((byte)0); return; }
            w.Write((byte)len);
            if (t == 0x26) { if (len == 4) w.Write(Convert.ToInt32(v)); else w.Write(Convert.ToInt64(v)); }
            else if (t == 0x6D) w.Write(Convert.ToDouble(v));
            else if (t == 0x68) w.Write(Convert.ToBoolean(v));
            else if (t == 0x6F)
            {
                DateTime d = Convert.ToDateTime(v);
                int days = (int)(d.Date - Epoch).TotalDays;
                long ticks = (d.TimeOfDay.Ticks * 3 + 50000) / 100000;                           // 1/300 s
                if (ticks >= 300 * 86400) { days++; ticks = 0; }
                w.Write(days); w.Write((uint)ticks);
            }
            else
            {
                int[] bits = decimal.GetBits(Convert.ToDecimal(v));
                var mant = (new BigInteger((uint)bits[2]) << 64 | new BigInteger((uint)bits[1]) << 32 | (uint)bits[0])
                           * BigInteger.Pow(10, scale - ((bits[3] >> 16) & 0xFF));
                var b = new byte[16];
                mant.TryWriteBytes(b, out _, isUnsigned: true);
                w.Write((byte)(bits[3] < 0 ? 0 : 1)); w.Write(b);
            }
        }

        // ---- tokens ----

        void Done(byte token, int status, int cmd, long count)
        {
            w.Write(token); w.Write((ushort)status); w.Write((ushort)cmd); w.Write(count);
        }

        void Error(SqlServerError e)
        {
            string msg = e.Message, server = Environment.MachineName;
            w.Write((byte)(e.Severity > 10 ? 0xAA : 0xAB));                                      // ERROR or INFO
            w.Write((ushort)(14 + msg.Length * 2 + server.Length * 2));
            // State and, two lines below, line number are written as 1 for every message. The
            // procedure name is written empty. SQL Server reports the error's own state and the
            // line in the batch where it arose.
            w.Write(e.Number); w.Write((byte)1); w.Write((byte)e.Severity);
            w.Write((ushort)msg.Length); w.Write(Encoding.Unicode.GetBytes(msg));
            BVar(server); BVar(""); w.Write(1);
        }

        void EnvChange(byte type, string value, string old)
        {
            w.Write((byte)0xE3); w.Write((ushort)(3 + (value.Length + old.Length) * 2)); w.Write(type); BVar(value); BVar(old);
        }

        void BVar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
    }
}
