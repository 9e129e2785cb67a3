// Stand-in for SQL Server, used for running and testing this project here, where no SQL Server can be had.
// "serve" runs a small TDS server on 127.0.0.1 that keeps each database in a SQLite file;
// "exec" is a tiny sqlcmd-like client that runs a script's GO-separated batches through System.Data.SqlClient.
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Dispatches on the first argument: serve accepts connections forever, each on its own
    /// background thread, while exec sends the non-blank batches in order over one connection with
    /// a fixed sa login, stops at the first SqlException and returns 1, or else 0; wrong arguments
    /// give 2.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "serve")
                return Serve(int.Parse(args[1]), args[2]);
            if (args.Length == 4 && args[0] == "exec")
                return Exec(int.Parse(args[1]), args[2], args[3]);
            Console.Error.WriteLine("usage: SqlServerStandIn.exe serve PORT DATAFOLDER");
            Console.Error.WriteLine("       SqlServerStandIn.exe exec PORT DATABASE SCRIPT.sql");
            return 2;
        }

        static int Serve(int port, string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", databases in " + Path.GetFullPath(dataFolder));
            while (true)
            {
                var session = new TdsSession(listener.AcceptTcpClient(), dataFolder);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        static int Exec(int port, string database, string scriptPath)
        {
            string connectionString = "Data Source=127.0.0.1," + port + ";Initial Catalog=" + database
                + ";User ID=sa;Password=x;Pooling=false";
            string script = File.ReadAllText(scriptPath);
            string[] batches = Regex.Split(script, @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    foreach (string batch in batches)
                    {
                        if (batch.Trim().Length == 0)
                            continue;
                        using (var command = new SqlCommand(batch, connection))
                            command.ExecuteNonQuery();
                    }
                }
                return 0;
            }
            catch (SqlException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
