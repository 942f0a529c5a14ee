// The SQL Server stand-in for this project: databases, one SQLite file <name>.db each in the data
// folder (ITA_SQL_DATA), and the server-level statements.
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

static class Catalog
{
    static bool ValidName(string db) =>
        db.Length > 0 && db.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && db.Trim('.').Length > 0;

    /// <summary>The file of a database (names are case-insensitive), or null if there is none.</summary>
    public static string PathOf(string db)
    {
        if (!ValidName(db)) return null;
        string master = Path.Combine(Program.DataDir, "master.db");
        if (db.Equals("master", StringComparison.OrdinalIgnoreCase) && !File.Exists(master)) File.WriteAllBytes(master, Array.Empty<byte>());
        return Directory.EnumerateFiles(Program.DataDir, "*.db")
            .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(db, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>CREATE DATABASE; a COLLATE clause is accepted, text stays case-insensitive.</summary>
    public static void Create(string db)
    {
        if (!ValidName(db)) throw new SqlError(102, $"Incorrect database name '{db}'.");
        if (PathOf(db) != null) throw new SqlError(1801, $"Database '{db}' already exists. Choose a different database name.");
        File.WriteAllBytes(Path.Combine(Program.DataDir, db + ".db"), Array.Empty<byte>());
    }

    public static void Drop(Session s, string db)
    {
        string path = PathOf(db) ?? throw new SqlError(3701, $"Cannot drop the database '{db}', because it does not exist or you do not have permission.");
        if (db.Equals(s.Db, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3702, $"Cannot drop database \"{db}\" because it is currently in use.");
        SqliteConnection.ClearAllPools();
        foreach (var f in new[] { path, path + "-wal", path + "-shm" }) File.Delete(f);
    }

    public static void Use(Session s, string db)
    {
        string old = s.Db;
        if (PathOf(db) == null) throw new SqlError(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly.");
        s.Open(db);
        s.Sink.Env(1, s.Db, old);
    }

    /// <summary>Stored procedures. The installer's server-level requests (xp_msver, the login procedures,
    /// and with them sysdatabases, fn_helpcollations) belong here; they are not served yet.</summary>
    public static void Procedure(Session s, string name, List<(string name, object value)> args) =>
        throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
}
