// The SQL Server stand-in for this project: a TDS server on 127.0.0.1 that keeps its databases in
// SQLite, and a script mode like "sqlcmd -i".
//   dotnet run --project stubs/SqlServer                                   serve (ITA_SQL_PORT, default 14330)
//   dotnet run --project stubs/SqlServer -- script <db> <file.sql> [--create]
// Data folder: ITA_SQL_DATA, default .run/sqldata under the current directory.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

static class Program
{
    public static readonly string DataDir = Path.GetFullPath(
        Environment.GetEnvironmentVariable("ITA_SQL_DATA") is { Length: > 0 } d ? d : Path.Combine(".run", "sqldata"));

    static int Main(string[] args)
    {
        Directory.CreateDirectory(DataDir);
        if (args.Length > 0 && args[0] == "script") return Script(args);
        int port = int.TryParse(Environment.GetEnvironmentVariable("ITA_SQL_PORT"), out var p) ? p : 14330;
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, data in {DataDir}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            new Thread(() => new TdsConnection(client).Run()) { IsBackground = true }.Start();
        }
    }

    /// <summary>Runs a .sql file against a database, batch by batch (split at GO lines).</summary>
    static int Script(string[] a)
    {
        if (a.Length < 3)
        {
            Console.Error.WriteLine("usage: script <database> <file.sql> [--create]");
            return 2;
        }
        try
        {
            if (a.Skip(3).Contains("--create") && Catalog.PathOf(a[1]) == null) Catalog.Create(a[1]);
            using var s = new Session(Environment.UserName, a[1], new PrintSink());
            var batches = Regex.Split(File.ReadAllText(a[2]), @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            for (int i = 0; i < batches.Length; i++)
            {
                try { s.ExecuteBatch(batches[i], null); }
                catch (SqlError e)
                {
                    Console.Error.WriteLine($"Batch {i + 1}: Msg {e.Number}, Level {e.Class}, Line {e.Line}: {e.Message}");
                    return 1;
                }
            }
            return 0;
        }
        catch (SqlError e)
        {
            Console.Error.WriteLine($"Msg {e.Number}, Level {e.Class}: {e.Message}");
            return 1;
        }
    }

    sealed class PrintSink : ISink
    {
        public void Result(Col[] cols, List<object[]> rows)
        {
            Console.WriteLine(string.Join("\t", cols.Select(c => c.Name)));
            foreach (var r in rows) Console.WriteLine(string.Join("\t", r.Select(v => v == null ? "NULL" : v is byte[] b ? "0x" + Convert.ToHexString(b) : Types.Str(v))));
            Done(rows.Count);
        }

        public void Done(long count) => Console.WriteLine($"({count} rows affected)");
        public void Env(byte type, object newValue, object oldValue) { }
    }
}
