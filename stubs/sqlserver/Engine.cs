// Stand-in for SQL Server: the T-SQL engine. Each database is one SQLite file in the data folder.
// SKELETON: passes SQL to SQLite untranslated; the translation from T-SQL is still to be written.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class Engine
    {
        readonly string dataDir, schemaPath;
        int nextSpid = 51;
        readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();

        public Engine(string dataDir, string schemaPath)
        {
            this.dataDir = dataDir; this.schemaPath = schemaPath;
            Directory.CreateDirectory(dataDir);
        }

        /// <summary>Opens a session on a database (created from the schema when it is the program's and missing).</summary>
        public Session Open(string database, Action kill)
        {
            lock (sessions)
            {
                var s = new Session { Spid = nextSpid++, Database = database, Kill = kill };
                sessions[s.Spid] = s;
                return s;
            }
        }

        public void Close(Session s) { lock (sessions) sessions.Remove(s.Spid); }

        /// <summary>The reset that connection pooling asks for: back to the login's state.</summary>
        public void Reset(Session s) { }

        /// <summary>Runs a batch; never throws for a T-SQL error: the last result carries it.</summary>
        public List<StatementResult> Execute(Session s, string sql, IList<SqlParam> parameters)
        {
            var results = new List<StatementResult>();
            try
            {
                using (var c = new SqliteConnection("Data Source=" + Path.Combine(dataDir, s.Database + ".db")))
                {
                    c.Open();
                    var cmd = c.CreateCommand();
                    cmd.CommandText = sql;
                    if (parameters != null) foreach (var p in parameters) cmd.Parameters.AddWithValue(p.Name, p.Value);
                    using (var r = cmd.ExecuteReader())
                    {
                        do
                        {
                            var res = new StatementResult();
                            if (r.FieldCount > 0)
                            {
                                res.Columns = new List<ResultColumn>();
                                res.Rows = new List<object[]>();
                                for (int i = 0; i < r.FieldCount; i++) res.Columns.Add(new ResultColumn(r.GetName(i), typeof(string)));
                                while (r.Read())
                                {
                                    var row = new object[r.FieldCount];
                                    for (int i = 0; i < r.FieldCount; i++) row[i] = r.IsDBNull(i) ? (object)DBNull.Value : Convert.ToString(r.GetValue(i));
                                    res.Rows.Add(row);
                                }
                            }
                            else res.RowCount = r.RecordsAffected;
                            results.Add(res);
                        } while (r.NextResult());
                    }
                }
            }
            catch (Exception e)
            {
                results.Add(new StatementResult { Error = new SqlServerError(e.Message) });
            }
            return results;
        }
    }
}
