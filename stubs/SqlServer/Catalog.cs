// The SQL Server stand-in for this project: the server level. Databases are SQLite files <name>.db in
// the data folder (ITA_SQL_DATA). master.db also keeps the server's own tables: __databases (each
// database's collation), __logins (SQL logins with a password hash, Windows logins) and __users
// (database users, the login each maps to, their roles).
// Logins: SQL authentication is checked at LOGIN7. sa is the built-in administrator: it exists without
// a row and takes any password until sp_password sets one, so scripts and the web application connect
// as sa. Other SQL logins open master and the databases they are users of; no other permission is
// checked. Windows (integrated) logins and script mode are let in as the local administrator.
// Collations: the ones fn_helpcollations lists; _CI_ ones compare text case-insensitively, _CS_ and
// _BIN ones case-sensitively. A database's collation governs its text columns and LIKE.
// sp_helplogins gives no rows for an unknown login (the installer takes that as "not there yet").
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

static class Catalog
{
    public const string Version = "12.0.2000.8", DefaultCollation = "SQL_Latin1_General_CP1_CI_AS";
    static readonly string[] Collations = { DefaultCollation, "SQL_Latin1_General_CP1_CS_AS", "Latin1_General_CI_AS", "Latin1_General_CS_AS", "Latin1_General_BIN" };
    static readonly string[] Roles = { "db_owner", "db_accessadmin", "db_securityadmin", "db_ddladmin", "db_backupoperator", "db_datareader", "db_datawriter", "db_denydatareader", "db_denydatawriter" };
    const StringComparison CI = StringComparison.OrdinalIgnoreCase;

    static bool ValidName(string db) =>
        db.Length > 0 && db.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && db.Trim('.').Length > 0;

    /// <summary>The file of a database (names are case-insensitive), or null if there is none.</summary>
    public static string PathOf(string db)
    {
        if (!ValidName(db)) return null;
        string master = Path.Combine(Program.DataDir, "master.db");
        if (db.Equals("master", CI) && !File.Exists(master)) File.WriteAllBytes(master, Array.Empty<byte>());
        return Directory.EnumerateFiles(Program.DataDir, "*.db")
            .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(db, CI));
    }

    /// <summary>Runs SQL on master's server tables ($0, $1, ... are the arguments) and returns the rows.</summary>
    static List<object[]> Master(string sql, params object[] args)
    {
        using var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = PathOf("master"), Pooling = false }.ToString());
        c.Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = "CREATE TABLE IF NOT EXISTS __databases(name TEXT PRIMARY KEY COLLATE NOCASE, collation TEXT); " +
            "CREATE TABLE IF NOT EXISTS __logins(name TEXT PRIMARY KEY COLLATE NOCASE, password TEXT, windows INTEGER); " +
            "CREATE TABLE IF NOT EXISTS __users(db TEXT COLLATE NOCASE, name TEXT COLLATE NOCASE, login TEXT COLLATE NOCASE, roles TEXT, PRIMARY KEY (db, name)); " + sql;
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("$" + i, args[i] ?? DBNull.Value);
        var rows = new List<object[]>();
        using var r = cmd.ExecuteReader();
        while (r.Read())
        {
            var row = new object[r.FieldCount];
            for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
            rows.Add(row);
        }
        return rows;
    }

    /// <summary>CREATE DATABASE [db] [COLLATE name].</summary>
    public static void Create(string db, string collation = null)
    {
        if (!ValidName(db)) throw new SqlError(102, $"Incorrect database name '{db}'.");
        string coll = collation == null ? DefaultCollation : Collations.FirstOrDefault(c => c.Equals(collation, CI)) ?? throw new SqlError(448, $"Invalid collation '{collation}'.");
        if (PathOf(db) != null) throw new SqlError(1801, $"Database '{db}' already exists. Choose a different database name.");
        File.WriteAllBytes(Path.Combine(Program.DataDir, db + ".db"), Array.Empty<byte>());
        Master("INSERT OR REPLACE INTO __databases(name, collation) VALUES ($0, $1)", db, coll);
    }

    public static void Drop(Session s, string db)
    {
        string path = PathOf(db) ?? throw new SqlError(3701, $"Cannot drop the database '{db}', because it does not exist or you do not have permission.");
        if (db.Equals(s.Db, CI)) throw new SqlError(3702, $"Cannot drop database \"{db}\" because it is currently in use.");
        SqliteConnection.ClearAllPools();
        foreach (var f in new[] { path, path + "-wal", path + "-shm" }) File.Delete(f);
        Master("DELETE FROM __databases WHERE name = $0; DELETE FROM __users WHERE db = $0", db);
    }

    public static void Use(Session s, string db)
    {
        string old = s.Db;
        if (PathOf(db) == null) throw new SqlError(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly.");
        s.Open(db);
        s.Sink.Env(1, s.Db, old);
    }

    /// <summary>A database's collation; null when there is no such database.</summary>
    public static string CollationOf(string db) =>
        PathOf(db) == null ? null : Master("SELECT collation FROM __databases WHERE name = $0", db).FirstOrDefault()?[0] as string ?? DefaultCollation;

    public static bool CaseSensitive(string collation) => collation != null && !collation.Contains("_CI_", CI);

    static string Hash(string password) => Convert.ToHexString(SHA256.HashData(Encoding.Unicode.GetBytes(password ?? "")));

    /// <summary>SQL authentication at LOGIN7.</summary>
    public static bool CheckLogin(string login, string password)
    {
        var row = Master("SELECT password FROM __logins WHERE name = $0 AND windows = 0", login).FirstOrDefault();
        return row != null ? Hash(password) == (string)row[0] : login.Equals("sa", CI);
    }

    /// <summary>Opening a database: a SQL login other than sa opens a database other than master only as
    /// one of its users. Gives the database's collation.</summary>
    public static string Access(string login, string db)
    {
        var row = Master("SELECT (SELECT collation FROM __databases WHERE name = $1), $1 <> 'master' COLLATE NOCASE AND $0 <> 'sa' COLLATE NOCASE AND EXISTS (SELECT 1 FROM __logins " +
                         "WHERE name = $0 AND windows = 0) AND NOT EXISTS (SELECT 1 FROM __users WHERE db = $1 AND login = $0)", login, db)[0];
        if (row[1] is 1L) throw new SqlError(916, $"The server principal \"{login}\" is not able to access the database \"{db}\" under the current security context.", 14);
        return row[0] as string ?? DefaultCollation;
    }

    static bool LoginExists(string login) => login.Equals("sa", CI) || Master("SELECT 1 FROM __logins WHERE name = $0", login).Count > 0;

    /// <summary>The system tables and functions read in FROM (sysobjects of the database in schema,
    /// sysdatabases, fn_helpcollations) as SQLite subqueries; null for other names.</summary>
    public static string SystemTable(string name, string schema)
    {
        static string Values(IEnumerable<string[]> rows) =>
            "(VALUES " + string.Join(", ", rows.Select(r => "(" + string.Join(", ", r.Select(Rewriter.Lit)) + ")")) + ")";
        switch (name.ToLowerInvariant())
        {
            case "sysobjects":
                return "(SELECT name COLLATE NOCASE AS name, rowid AS id, x AS xtype, x AS type FROM (SELECT name, rowid, " +
                       $"CASE type WHEN 'view' THEN 'V' WHEN 'trigger' THEN 'TR' ELSE 'U' END AS x FROM {schema}sqlite_master " +
                       "WHERE type IN ('table', 'view', 'trigger') AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_%' ESCAPE '!'))";
            case "sysdatabases":
                PathOf("master");
                var files = Directory.EnumerateFiles(Program.DataDir, "*.db").OrderBy(f => !f.EndsWith("master.db")).ToList();
                return "(SELECT column1 COLLATE NOCASE AS name, CAST(column2 AS int) AS dbid, column3 AS filename FROM " +
                       Values(files.Select((f, i) => new[] { Path.GetFileNameWithoutExtension(f), (i + 1).ToString(), f })) + ")";
            case "fn_helpcollations":
                return "(SELECT column1 AS name, column2 AS description FROM " + Values(Collations.Select(c => new[] { c,
                    (c.StartsWith("SQL_") ? "SQL " : "") + "Latin1-General, " + (c.EndsWith("_BIN") ? "binary sort" : (CaseSensitive(c) ? "case-sensitive" : "case-insensitive") + ", accent-sensitive") })) + ")";
            default: return null;
        }
    }

    static Col C(string name, K kind, int len = 0) => new(kind, len) { Name = name };

    /// <summary>Stored procedures: xp_msver and the login and user procedures of SQL Server 2000.</summary>
    public static void Procedure(Session s, string name, List<(string name, object value)> args)
    {
        // an argument by its parameter name, else by its position
        string A(int i, string p) => Types.Str(args.FirstOrDefault(a => p.Equals(a.name?.TrimStart('@'), CI)) is { name: not null } x ? x.value
            : i < args.Count && args[i].name == null ? args[i].value : null);
        string login, user = null, db = s.Db;
        switch (name.ToLowerInvariant())
        {
            case "xp_msver":
                var rows = new List<object[]> { new object[] { 1, "ProductName", null, "Microsoft SQL Server" }, new object[] { 2, "ProductVersion", 12 << 16, Version } };
                s.Sink.Result(new[] { C("Index", K.Int4), C("Name", K.NVarChar, 128), C("Internal_Value", K.Int4), C("Character_Value", K.NVarChar, 4000) },
                    rows.Where(r => A(0, "optname") is not { } o || o.Equals((string)r[1], CI)).ToList());
                break;
            case "sp_helplogins":
                var logins = Master("SELECT name FROM __logins").Select(r => (string)r[0]).Prepend("sa").Distinct(StringComparer.OrdinalIgnoreCase)
                    .Where(l => Functions.Like(l, A(0, "LoginNamePattern") ?? "%")).ToList();
                var users = Master("SELECT login, db, name, roles FROM __users").Where(u => logins.Contains((string)u[0], StringComparer.OrdinalIgnoreCase)).ToList();
                s.Sink.Result(new[] { C("LoginName", K.NVarChar, 128), C("DefDBName", K.NVarChar, 128), C("DefLangName", K.NVarChar, 128), C("AUser", K.NVarChar, 5), C("ARemote", K.NVarChar, 7) },
                    logins.Select(l => new object[] { l, "master", "us_english", users.Any(u => l.Equals((string)u[0], CI)) ? "yes" : "no", "no" }).ToList());
                s.Sink.Result(new[] { C("LoginName", K.NVarChar, 128), C("DBName", K.NVarChar, 128), C("UserName", K.NVarChar, 128), C("UserOrAlias", K.NVarChar, 8) },
                    users.SelectMany(u => ((string)u[3]).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(r => new[] { u[0], u[1], r, "MemberOf" })
                        .Prepend(new[] { u[0], u[1], u[2], "User" })).ToList());
                break;
            case "sp_addlogin":
            case "sp_grantlogin":
                login = A(0, "loginame");
                if (LoginExists(login)) throw new SqlError(15025, $"The server principal '{login}' already exists.");
                bool windows = name.Equals("sp_grantlogin", CI);
                Master("INSERT INTO __logins(name, password, windows) VALUES ($0, $1, $2)", login, windows ? null : Hash(A(1, "passwd")), windows ? 1 : 0);
                break;
            case "sp_password":
                login = A(2, "loginame") ?? s.Login;
                var old = Master("SELECT password FROM __logins WHERE name = $0 AND windows = 0", login).FirstOrDefault();
                if (old == null && !login.Equals("sa", CI)) throw new SqlError(15007, $"'{login}' is not a valid login or you do not have permission.");
                if (old != null && A(0, "old") is { } o2 && Hash(o2) != (string)old[0]) throw new SqlError(15211, "Old (current) password incorrect for user. The password was not changed.");
                Master("INSERT OR REPLACE INTO __logins(name, password, windows) VALUES ($0, $1, 0)", login, Hash(A(1, "new")));
                break;
            case "sp_grantdbaccess":
                login = A(0, "loginame");
                user = A(1, "name_in_db") ?? login;
                if (!LoginExists(login)) throw new SqlError(15007, $"'{login}' is not a valid login or you do not have permission.");
                if (Master("SELECT 1 FROM __users WHERE db = $0 AND (name = $1 OR login = $2)", db, user, login).Count > 0)
                    throw new SqlError(15023, $"User, group, or role '{user}' already exists in the current database.");
                Master("INSERT INTO __users(db, name, login, roles) VALUES ($0, $1, $2, '')", db, user, login);
                break;
            case "sp_revokedbaccess":
                user = A(0, "name_in_db");
                if (Master("DELETE FROM __users WHERE db = $0 AND name = $1 RETURNING name", db, user).Count == 0)
                    throw new SqlError(15008, $"User '{user}' does not exist in the current database.");
                break;
            case "sp_addrolemember":
            case "sp_droprolemember":
                string role = Roles.FirstOrDefault(r => r.Equals(A(0, "rolename"), CI)) ?? throw new SqlError(15014, $"The role '{A(0, "rolename")}' does not exist in the current database.");
                user = A(1, "membername");
                var member = Master("SELECT roles FROM __users WHERE db = $0 AND name = $1", db, user).FirstOrDefault()
                    ?? throw new SqlError(15410, $"User or role '{user}' does not exist in this database.");
                var set = ((string)member[0]).Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
                if (name.Equals("sp_addrolemember", CI)) set.Add(role);
                else if (!set.Remove(role)) throw new SqlError(15151, $"Cannot drop the principal '{user}' from the role '{role}', because it is not a member.");
                Master("UPDATE __users SET roles = $2 WHERE db = $0 AND name = $1", db, user, string.Join(" ", set.Distinct()));
                break;
            default:
                throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
        }
    }
}
