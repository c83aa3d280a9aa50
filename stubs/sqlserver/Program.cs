// Stand-in for SQL Server: entry point. Reads the settings, starts the Engine and accepts TDS
// connections on 127.0.0.1, one thread per connection (see TdsConnection.cs).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        // Settings (environment variables):
        //   HEALTH_SQL_PORT      port on 127.0.0.1                  (default 14330)
        //   HEALTH_SQL_DATA      folder of the SQLite databases      (default <repo>/data)
        //   HEALTH_SQL_SCHEMA    schema script of the program's db   (default <repo>/src/db/health.sql)
        //   HEALTH_SQL_USER      login name                          (default sa)
        //   HEALTH_SQL_PASSWORD  login password                      (default health)
        // <repo> is found by walking up from the built program (AppContext.BaseDirectory, e.g.
        // stubs/sqlserver/bin/Debug/net10.0) to the first folder holding stubs/sqlserver; when there is
        // none (program copied elsewhere) it is the current directory.
        static void Main()
        {
            string root = Directory.GetCurrentDirectory();
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "stubs", "sqlserver"))) { root = d.FullName; break; }

            int port = int.Parse(Env("HEALTH_SQL_PORT", "14330"));
            var engine = new Engine(Env("HEALTH_SQL_DATA", Path.Combine(root, "data")),
                                    Env("HEALTH_SQL_SCHEMA", Path.Combine(root, "src", "db", "health.sql")));
            string user = Env("HEALTH_SQL_USER", "sa"), password = Env("HEALTH_SQL_PASSWORD", "health");

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            while (true)
            {
                var socket = listener.AcceptSocket();
                socket.NoDelay = true;
                new Thread(new TdsConnection(socket, engine, user, password).Run) { IsBackground = true }.Start();
            }
        }

        static string Env(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }
    }
}
