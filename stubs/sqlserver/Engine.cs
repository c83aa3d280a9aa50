// Stand-in for SQL Server: the T-SQL engine. Each database is one SQLite file in the data folder.
// A batch is parsed with ScriptDom; control flow, variables, transactions, USE, BACKUP, RESTORE and
// KILL run here, every other statement is translated to SQLite (EngineSql.cs) and run there.
// master is virtual: an empty in-memory database per session, with sysprocesses and db_id().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    public sealed class Engine
    {
        sealed class State
        {
            public string LoginDb, TranDb;
            public readonly Dictionary<string, SqliteConnection> Conns = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, Var> Vars = new Dictionary<string, Var>();
            public int TranCount, Error;
            public long RowCount;
        }

        sealed class Batch { public Session S; public State St; public List<StatementResult> Results = new List<StatementResult>(); }
        sealed class ReturnSignal : Exception { }

        // Errors that end the batch and roll back its transaction, as SQL Server's compile and conversion
        // errors do; the others end only their statement.
        static readonly HashSet<int> batchEnding = new HashSet<int> { 102, 137, 195, 207, 208, 209, 213, 241, 245, 8114, 40000 };

        readonly string dataDir, schemaPath;
        int nextSpid = 51;
        readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();
        readonly Dictionary<string, Dictionary<string, List<Col>>> schemas = new Dictionary<string, Dictionary<string, List<Col>>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, int> dbIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { ["master"] = 1, ["tempdb"] = 2, ["model"] = 3, ["msdb"] = 4 };
        readonly object createLock = new object();

        public Engine(string dataDir, string schemaPath)
        {
            this.dataDir = dataDir; this.schemaPath = schemaPath;
            Directory.CreateDirectory(dataDir);
        }

        static bool IsMaster(string db) => string.Equals(db, "master", StringComparison.OrdinalIgnoreCase);
        static State St(Session s) => (State)s.State;
        string DbPath(string db) => Path.Combine(dataDir, db.ToLowerInvariant() + ".db");
        bool Exists(string db) => IsMaster(db) || (Regex.IsMatch(db, @"^\w+$") && File.Exists(DbPath(db)));

        /// <summary>Opens a session on a database (created from the schema when it is the program's and missing).</summary>
        public Session Open(string database, Action kill)
        {
            // A missing database other than master is created here from the schema file, while SQL
            // Server would refuse the login with error 4060.
            if (string.IsNullOrEmpty(database) || IsMaster(database)) database = "master";
            else if (!Regex.IsMatch(database, @"^\w+$"))
                throw new SqlServerError("Cannot open database \"" + database + "\" requested by the login. The login failed.", 4060, 11);
            else lock (createLock) if (!File.Exists(DbPath(database))) Create(database);
            lock (sessions)
            {
                var s = new Session { Spid = nextSpid++, Database = database, Kill = kill, State = new State { LoginDb = database } };
                sessions[s.Spid] = s;
                return s;
            }
        }

        /// <summary>Makes a database by running the schema file (T-SQL) through the engine itself.</summary>
        void Create(string db)
        {
            var s = new Session { Database = db, State = new State { LoginDb = db } };
            SqlServerError err;
            try
            {
                var c = Conn(s);
                Exec(c, "BEGIN");
                err = Execute(s, File.ReadAllText(schemaPath), null).FirstOrDefault(r => r.Error != null)?.Error;
                Exec(c, err == null ? "COMMIT" : "ROLLBACK");
            }
            catch (Exception e) { err = Values.Error(e); }
            finally { CloseConns(St(s)); }
            if (err == null) return;
            foreach (var f in new[] { "", "-wal", "-shm", "-journal" }) File.Delete(DbPath(db) + f);
            throw new SqlServerError("Cannot open database \"" + db + "\": its schema " + schemaPath + " failed: " + err.Message, 4060, 11);
        }

        public void Close(Session s)
        {
            lock (sessions) sessions.Remove(s.Spid);
            CloseConns(St(s));
        }

        static void CloseConns(State st)
        {
            foreach (var c in st.Conns.Values) try { c.Dispose(); } catch (Exception) { }
            st.Conns.Clear(); st.TranCount = 0;
        }

        /// <summary>The reset that connection pooling asks for: back to the login's state.</summary>
        public void Reset(Session s)
        {
            Rollback(s);
            var st = St(s);
            st.Vars.Clear(); st.Error = 0; st.RowCount = 0;
            s.Database = st.LoginDb;
        }

        void Rollback(Session s)
        {
            var st = St(s);
            if (st.TranCount > 0 && st.Conns.TryGetValue(st.TranDb, out var c)) try { Exec(c, "ROLLBACK"); } catch (Exception) { }
            st.TranCount = 0;
        }

        /// <summary>Runs a batch; never throws for a T-SQL error: the entry of the failed statement carries it,
        /// the last entry when the error ended the batch.</summary>
        public List<StatementResult> Execute(Session s, string sql, IList<SqlParam> parameters)
        {
            var st = St(s);
            var b = new Batch { S = s, St = st };
            st.Vars = new Dictionary<string, Var>();
            if (parameters != null) foreach (var p in parameters) st.Vars[Translator.VarName(p.Name)] = Param(p.Value);
            var script = (TSqlScript)new TSql160Parser(false).Parse(new StringReader(sql ?? ""), out var errors);
            // Every parse error is reported as number 102 with only the first message, while SQL
            // Server uses other numbers too, such as 156 for a keyword, and lists each error.
            if (errors.Count > 0)
                return new List<StatementResult> { new StatementResult { Error = new SqlServerError(errors[0].Message, 102, 15) } };
            // Batches separated by GO all run in this one call, whereas SQL Server itself rejects
            // GO as a syntax error because only client tools split on it.
            try { foreach (var batch in script.Batches) foreach (var x in batch.Statements) Run(b, x); }
            catch (ReturnSignal) { }
            catch (Exception e)
            {
                b.Results.Add(new StatementResult { Error = Values.Error(e) });
                Rollback(s);
            }
            return b.Results;
        }

        void Run(Batch b, TSqlStatement x)
        {
            switch (x)
            {
                case BeginEndBlockStatement be: foreach (var y in be.StatementList.Statements) Run(b, y); return;
                case IfStatement i:
                    if (Truth(b, i.Predicate)) Run(b, i.ThenStatement);
                    else if (i.ElseStatement != null) Run(b, i.ElseStatement);
                    return;
                case WhileStatement w: while (Truth(b, w.Predicate)) Run(b, w.Statement); return;
                case ReturnStatement _: throw new ReturnSignal();
            }
            try { Leaf(b, x); b.St.Error = 0; }
            catch (Exception e)
            {
                var err = Values.Error(e);
                b.St.Error = err.Number;
                if (batchEnding.Contains(err.Number)) throw err;
                b.Results.Add(new StatementResult { Error = err }); // SQL Server goes on with the next statement; @@ERROR tells it
            }
        }

        void Leaf(Batch b, TSqlStatement x)
        {
            Session s = b.S; State st = b.St;
            switch (x)
            {
                case DeclareVariableStatement d:
                    foreach (var v in d.Declarations)
                    {
                        var type = Translator.TypeName(v.DataType);
                        st.Vars[Translator.VarName(v.VariableName.Value)] = new Var(type, v.Value == null ? null : Values.Coerce(type, Eval(b, v.Value)));
                    }
                    return;
                case SetVariableStatement sv:
                    { var v = Variable(b, sv.Variable.Name); v.Value = Values.Coerce(v.Type, Eval(b, sv.Expression)); }
                    return;
                case BeginTransactionStatement _:
                    // The transaction covers only the connection of the database current at BEGIN.
                    // Statements after a USE of another database run outside it, unlike SQL
                    // Server, where one transaction spans databases.
                    if (st.TranCount == 0) { Exec(Conn(s), IsMaster(s.Database) ? "BEGIN" : "BEGIN IMMEDIATE"); st.TranDb = s.Database; }
                    st.TranCount++;
                    return;
                case CommitTransactionStatement _:
                    if (st.TranCount == 0) throw new SqlServerError("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
                    if (--st.TranCount == 0) Exec(st.Conns[st.TranDb], "COMMIT");
                    return;
                case RollbackTransactionStatement _:
                    if (st.TranCount == 0) throw new SqlServerError("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
                    Rollback(s);
                    return;
                case UseStatement u:
                    var db = u.DatabaseName.Value;
                    if (!Exists(db)) throw new SqlServerError("Database '" + db + "' does not exist. Make sure that the name is entered correctly.", 911);
                    s.Database = IsMaster(db) ? "master" : db;
                    return;
                case KillStatement k: Kill(s, Convert.ToInt32(Values.Int(Eval(b, k.Parameter)))); return;
                case BackupDatabaseStatement bk: Backup(Name(b, bk.DatabaseName), Device(b, bk.Devices)); return;
                case RestoreStatement rs: Restore(s, Name(b, rs.DatabaseName), Device(b, rs.Devices)); return;
                // PRINT sends nothing back here, while SQL Server returns its text to the client
                // as an informational message.
                case PrintStatement _: return;
            }
            // SET ROWCOUNT and SET IDENTITY_INSERT are skipped by the same test, although SQL
            // Server applies them.
            if (x.GetType().Name.StartsWith("Set")) return; // SET NOCOUNT, ANSI options, isolation level: nothing to do here
            var tr = NewTranslator(b);
            var sql = tr.Statement(x);
            using (var cmd = Command(b, tr, sql))
            {
                if (x is SelectStatement) { Select(b, tr, cmd); return; }
                int n = cmd.ExecuteNonQuery();
                if (x is CreateTableStatement || x is DropTableStatement) { lock (schemas) schemas.Remove(s.Database); return; }
                st.RowCount = n;
                b.Results.Add(new StatementResult { RowCount = n });
            }
        }

        void Select(Batch b, Translator tr, SqliteCommand cmd)
        {
            var rows = new List<object[]>();
            string[] names, decl;
            using (var r = cmd.ExecuteReader())
            {
                names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                decl = Enumerable.Range(0, r.FieldCount).Select(i => { try { return r.GetDataTypeName(i); } catch (Exception) { return null; } }).ToArray();
                while (r.Read()) { var row = new object[r.FieldCount]; r.GetValues(row); rows.Add(row); }
            }
            b.St.RowCount = rows.Count;
            if (tr.SetVars != null)
            {
                if (rows.Count > 0)
                    for (int i = 0; i < tr.SetVars.Count; i++) { var v = Variable(b, tr.SetVars[i]); v.Value = Values.Coerce(v.Type, rows[rows.Count - 1][i]); }
                return;
            }
            var res = new StatementResult { Columns = new List<ResultColumn>(), Rows = rows, RowCount = rows.Count };
            for (int i = 0; i < names.Length; i++)
            {
                var t = (tr.Hints != null && i < tr.Hints.Count ? Values.ClrType(tr.Hints[i]) : null) ?? Values.ClrType(decl[i]) ?? FromValues(rows, i);
                res.Columns.Add(new ResultColumn(names[i], t));
                foreach (var row in rows) row[i] = Values.Cast(row[i], t);
            }
            b.Results.Add(res);
        }

        static Type FromValues(List<object[]> rows, int i)
        {
            Type t = null;
            foreach (var row in rows)
                switch (row[i])
                {
                    case string _: case byte[] _: return typeof(string);
                    case double _: t = typeof(double); break;
                    case long l when t != typeof(double): t = l < int.MinValue || l > int.MaxValue || t == typeof(long) ? typeof(long) : typeof(int); break;
                }
            // A column with no non-null value comes back as string, while SQL Server reports its
            // declared type.
            return t ?? typeof(string);
        }

        Var Variable(Batch b, string name) => b.St.Vars.TryGetValue(Translator.VarName(name), out var v) ? v
            : throw new SqlServerError("Must declare the scalar variable \"@" + name.TrimStart('@') + "\".", 137, 15);

        bool Truth(Batch b, BooleanExpression e)
        {
            var tr = NewTranslator(b);
            using (var cmd = Command(b, tr, "SELECT CASE WHEN " + tr.B(e) + " THEN 1 ELSE 0 END")) return Convert.ToInt64(cmd.ExecuteScalar()) == 1;
        }

        object Eval(Batch b, ScalarExpression e)
        {
            var tr = NewTranslator(b);
            using (var cmd = Command(b, tr, "SELECT " + tr.E(e))) { var v = cmd.ExecuteScalar(); return v is DBNull ? null : v; }
        }

        Translator NewTranslator(Batch b) => new Translator(t => Columns(b.S, t), b.St.Vars, g => Global(b, g));

        SqliteCommand Command(Batch b, Translator tr, string sql)
        {
            var c = Conn(b.S);
            if (tr.Tables.Contains("sysprocesses")) Sysprocesses(c);
            var cmd = c.CreateCommand();
            cmd.CommandText = sql;
            foreach (var v in tr.UsedVars) cmd.Parameters.AddWithValue("@" + v, b.St.Vars[v].Value ?? DBNull.Value);
            return cmd;
        }

        string Global(Batch b, string name)
        {
            switch (name)
            {
                case "@@ERROR": return b.St.Error.ToString();
                case "@@ROWCOUNT": return b.St.RowCount.ToString();
                case "@@TRANCOUNT": return b.St.TranCount.ToString();
                // last_insert_rowid() changes after an insert into any rowid table, with or
                // without an identity column, while SQL Server's @@IDENTITY follows identity
                // columns only.
                case "@@IDENTITY": return "last_insert_rowid()";
                case "@@SPID": return b.S.Spid.ToString();
                case "@@VERSION": return "'Microsoft SQL Server stand-in on SQLite'";
            }
            throw new SqlServerError("Must declare the scalar variable \"" + name + "\".", 137, 15);
        }

        static Var Param(object v)
        {
            switch (v)
            {
                case null: case DBNull _: return new Var("nvarchar(max)", null);
                case DateTime d: return new Var("datetime", Values.Date(d, true));
                case bool x: return new Var("bit", x ? 1L : 0L);
                case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _: return new Var("bigint", Convert.ToInt64(v));
                // decimal parameters become float here and keep only double precision, while SQL
                // Server keeps the decimal type.
                case float _: case double _: case decimal _: return new Var("float", Convert.ToDouble(v));
                case byte[] _: return new Var("varbinary(max)", v);
            }
            return new Var("nvarchar(max)", v.ToString());
        }

        // ---- SQLite files and connections ----
        SqliteConnection Conn(Session s)
        {
            var st = St(s);
            if (st.Conns.TryGetValue(s.Database, out var c)) return c;
            c = OpenFile(IsMaster(s.Database) ? ":memory:" : DbPath(s.Database));
            if (!IsMaster(s.Database)) Exec(c, "PRAGMA journal_mode=WAL");
            return st.Conns[s.Database] = c;
        }

        SqliteConnection OpenFile(string path)
        {
            var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            c.Open();
            Values.Register(c, DbId);
            // A locked SQLite file makes a statement fail after 30 seconds, while SQL Server waits
            // for locks without limit by default.
            Exec(c, "PRAGMA busy_timeout=30000");
            return c;
        }

        static void Exec(SqliteConnection c, string sql)
        {
            using (var cmd = c.CreateCommand()) { cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
        }

        List<Col> Columns(Session s, string table)
        {
            bool cache = !IsMaster(s.Database);
            Dictionary<string, List<Col>> db = null;
            lock (schemas)
            {
                if (cache && !schemas.TryGetValue(s.Database, out db)) schemas[s.Database] = db = new Dictionary<string, List<Col>>(StringComparer.OrdinalIgnoreCase);
                if (cache && db.TryGetValue(table, out var known)) return known;
            }
            var cols = new List<Col>();
            using (var cmd = Conn(s).CreateCommand())
            {
                cmd.CommandText = "PRAGMA table_xinfo(" + Translator.Q(table) + ")";
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        cols.Add(new Col { Name = r.GetString(1), Type = r.GetString(2), Auto = r.GetInt64(6) != 0 || (r.GetInt64(5) > 0 && r.GetString(2) == "INTEGER") });
            }
            if (cols.Count == 0) return null;
            if (cache) lock (schemas) db[table] = cols;
            return cols;
        }

        object DbId(object name)
        {
            var n = name?.ToString().Trim();
            if (n == null || !Exists(n)) return null;
            // Ids of other databases are handed out in the order they are first asked for and live
            // only as long as this engine, unlike SQL Server, which keeps each database's id
            // fixed.
            lock (dbIds) { if (!dbIds.TryGetValue(n, out var id)) dbIds[n] = id = dbIds.Count + 1; return (long)id; }
        }

        // ---- master: sysprocesses, KILL, BACKUP, RESTORE ----
        void Sysprocesses(SqliteConnection c)
        {
            List<Session> all;
            lock (sessions) all = sessions.Values.ToList();
            Exec(c, "DROP TABLE IF EXISTS temp.sysprocesses; CREATE TEMP TABLE sysprocesses (spid smallint, dbid smallint, status nchar(30), loginame nchar(128), program_name nchar(128), cmd nchar(16))");
            // Only spid, dbid, status and loginame are filled, with every session shown as
            // sleeping and logged in as sa; SQL Server fills the real values of these and the
            // other columns.
            foreach (var x in all) Exec(c, "INSERT INTO temp.sysprocesses (spid, dbid, status, loginame) VALUES (" + x.Spid + ", " + (DbId(x.Database) ?? 0L) + ", 'sleeping', 'sa')");
        }

        void Kill(Session s, int spid)
        {
            Session t;
            lock (sessions) sessions.TryGetValue(spid, out t);
            if (t == null) throw new SqlServerError("Process ID " + spid + " is not an active process ID.", 6106, 11);
            if (t == s) throw new SqlServerError("Cannot use KILL to kill your own process.", 6104);
            try { t.Kill?.Invoke(); } catch (Exception) { }
            Close(t);
        }

        string Name(Batch b, IdentifierOrValueExpression x) => x.Identifier?.Value ?? Eval(b, x.ValueExpression)?.ToString().Trim();

        string Device(Batch b, IList<DeviceInfo> devices)
        {
            var d = devices.FirstOrDefault();
            if (d?.PhysicalDevice == null) throw new SqlServerError("Only DISK = 'file' is supported as a backup device.", 40000);
            return Eval(b, d.PhysicalDevice)?.ToString().Trim();
        }

        void Backup(string db, string path)
        {
            if (db == null || IsMaster(db) || !Exists(db)) throw new SqlServerError("Database '" + db + "' does not exist. Make sure that the name is entered correctly.", 911);
            try
            {
                // Without WITH INIT, SQL Server appends a new backup set to an existing file
                // instead of replacing it.
                if (File.Exists(path)) File.Delete(path); // the page offers to overwrite a file of the same name
                // The backup file is a SQLite database copy, not the SQL Server backup format, so
                // only this engine's RESTORE can read it.
                using (var src = OpenFile(DbPath(db))) using (var dst = OpenFile(path)) { src.BackupDatabase(dst); Exec(dst, "PRAGMA journal_mode=DELETE"); }
            }
            catch (Exception e) when (!(e is SqlServerError))
            {
                throw new SqlServerError("Cannot open backup device '" + path + "'. Operating system error: " + e.Message + "\nBACKUP DATABASE is terminating abnormally.", 3201);
            }
        }

        void Restore(Session s, string db, string path)
        {
            if (db == null || IsMaster(db) || !Regex.IsMatch(db, @"^\w+$")) throw new SqlServerError("RESTORE DATABASE of '" + db + "' is not supported.", 3101);
            if (!File.Exists(path))
                throw new SqlServerError("Cannot open backup device '" + path + "'. Operating system error 2(The system cannot find the file specified.).\nRESTORE DATABASE is terminating abnormally.", 3201);
            lock (sessions)
            {
                if (string.Equals(s.Database, db, StringComparison.OrdinalIgnoreCase))
                    throw new SqlServerError("RESTORE cannot process database '" + db + "' because it is in use by this session.\nRESTORE DATABASE is terminating abnormally.", 3102);
                if (sessions.Values.Any(x => x != s && string.Equals(x.Database, db, StringComparison.OrdinalIgnoreCase)))
                    throw new SqlServerError("Exclusive access could not be obtained because the database is in use.\nRESTORE DATABASE is terminating abnormally.", 3101);
                foreach (var st in sessions.Values.Append(s).Select(St))
                    if (st.Conns.TryGetValue(db, out var c)) { c.Dispose(); st.Conns.Remove(db); }
            }
            using (var src = OpenFile(path)) using (var dst = OpenFile(DbPath(db))) { src.BackupDatabase(dst); Exec(dst, "PRAGMA journal_mode=WAL"); }
            lock (schemas) schemas.Remove(db);
        }
    }
}
