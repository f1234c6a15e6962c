// Stands in for Microsoft SQL Server for the galnorel tests and runs.
// This file: the server loop. Listens for TDS 7.4 on 127.0.0.1:<port> and keeps each catalog
// (database) as one SQLite file <data>/<catalog>.db, created on first login.
//   SqlServer [--port 1433] [--data ./var/db] [--log]
// --log (or SQLSERVER_STANDIN_LOG=1) writes every batch, its SQLite translation and errors to stderr.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        int port = 1433;
        string data = Path.Combine("var", "db");
        Engine.Log = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_LOG") == "1";
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--port" when i + 1 < args.Length && int.TryParse(args[i + 1], out port): i++; break;
                case "--data" when i + 1 < args.Length: data = args[++i]; break;
                case "--log": Engine.Log = true; break;
                default:
                    Console.Error.WriteLine("usage: SqlServer [--port 1433] [--data DIR] [--log]");
                    return 2;
            }
        }
        data = Path.GetFullPath(data);
        Directory.CreateDirectory(data);
        var listener = new TcpListener(IPAddress.Loopback, port);
        try { listener.Start(); }
        catch (SocketException ex)
        {
            Console.Error.WriteLine($"SQL Server stand-in: cannot listen on 127.0.0.1:{port}: {ex.Message}");
            return 1;
        }
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, catalogs in {data}");
        int spid = 50;
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            int id = Interlocked.Increment(ref spid) % 30000 + 51;
            new Thread(() => new TdsSession(client, data, id).Run()) { IsBackground = true, Name = "tds-" + id }.Start();
        }
    }
}
