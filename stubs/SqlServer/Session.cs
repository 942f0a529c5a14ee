// The SQL Server stand-in for this project: one client session. It keeps one SQLite connection
// (so #temp tables live as SQLite TEMP tables for the whole session), runs T-SQL batches statement
// by statement, and types the results after the columns' declared T-SQL types.
// Transactions come near SQL Server's READ COMMITTED: the databases are in WAL mode, so a reader never
// waits for a writer and sees the last commit; a transaction takes SQLite's write lock only at its first
// write (BEGIN IMMEDIATE then), so that until then it holds nothing. A write waits for another
// connection's commit at most BusyTimeout, shorter than the client's command timeout, and then fails.
// A session's transaction ends with it (client disconnect, pooled reset, USE).
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using SQLitePCL;

namespace SqlServerStandIn;

/// <summary>Where a session's output goes: the TDS connection, or the console in script mode.</summary>
interface ISink
{
    void Result(Col[] cols, List<object[]> rows);
    void Done(long count);
    /// <summary>ENVCHANGE; values are strings (B_VARCHAR) or byte arrays (B_VARBYTE).</summary>
    void Env(byte type, object newValue, object oldValue);
}

sealed class Var
{
    public string Type;
    public object Value;
    public Var(string type, object value) { Type = type; Value = value; }
}

/// <summary>What one SQLite statement gave back.</summary>
sealed class Rs
{
    public string[] Names, Decl, Table;
    public List<object[]> Rows = new();
    public long Changes;
}

sealed class Session : IDisposable
{
    static int lastSpid = 50;
    public readonly int Spid = Interlocked.Increment(ref lastSpid);
    public readonly string Login, LoginDb;
    public readonly ISink Sink;
    public SqliteConnection Conn;
    public string Db;
    public int TranCount;
    /// <summary>
    /// SQL Server by default waits for a lock without limit; here a blocked write fails after this
    /// many milliseconds with error 1222.
    /// </summary>
    const int BusyTimeout = 5000;
    bool written; // the open transaction has written, so SQLite holds the write lock for it
    public bool NoCount, CaseSensitive;
    public Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, string> identity = new(StringComparer.OrdinalIgnoreCase);
    readonly HashSet<string> attached = new(StringComparer.OrdinalIgnoreCase);
    ulong tranId;
    Rewriter rw;

    sealed class Return : Exception { }
    sealed class Loop : Exception { public bool Break; }

    public Session(string login, string db, ISink sink)
    {
        Login = login;
        Sink = sink;
        Open(db);
        LoginDb = Db;
    }

    public void Open(string db)
    {
        string path = Catalog.PathOf(db) ?? throw new SqlError(4060, $"Cannot open database \"{db}\" requested by the login. The login failed.", 11);
        CaseSensitive = Catalog.CaseSensitive(Catalog.Access(Login, db));
        Conn?.Dispose();
        identity.Clear();
        attached.Clear();
        TranCount = 0;
        written = false;
        Conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        Conn.Open();
        Functions.Register(this);
        Db = Path.GetFileNameWithoutExtension(path);
        Run($"PRAGMA busy_timeout={BusyTimeout}; PRAGMA journal_mode=WAL; PRAGMA synchronous=NORMAL; " +
            "CREATE TABLE IF NOT EXISTS __identity(tbl TEXT PRIMARY KEY COLLATE NOCASE, type TEXT)");
    }

    /// <summary>The schema prefix for a table of another database, which is attached under its name.</summary>
    public string Attach(string db)
    {
        if (db.Equals(Db, StringComparison.OrdinalIgnoreCase)) return "";
        if (!attached.Contains(db))
        {
            string path = Catalog.PathOf(db) ?? throw new SqlError(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly.");
            Catalog.Access(Login, db);
            Run($"ATTACH DATABASE @path AS {Rewriter.Q(db)}", new Dictionary<string, Var> { ["@path"] = new("nvarchar", path) });
            attached.Add(db);
        }
        return Rewriter.Q(db) + ".";
    }

    /// <summary>sp_reset_connection: a pooled connection starts again clean, in its login database.</summary>
    public void Reset() { Open(LoginDb); NoCount = false; }

    public void Dispose() => Conn?.Dispose();

    byte[] Descriptor => BitConverter.GetBytes(tranId);

    public void Begin()
    {
        if (TranCount++ > 0) return;
        tranId++;
        Sink.Env(8, Descriptor, Array.Empty<byte>());
    }

    public void Commit()
    {
        if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--TranCount > 0) return;
        End("COMMIT");
        Sink.Env(9, Array.Empty<byte>(), Descriptor);
    }

    public void Rollback()
    {
        if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        TranCount = 0;
        End("ROLLBACK");
        Sink.Env(10, Array.Empty<byte>(), Descriptor);
    }

    void End(string sql)
    {
        if (raw.sqlite3_get_autocommit(Conn.Handle) == 0) Run(sql);
        written = false;
    }

    /// <summary>SQLite ends a transaction by itself on some errors; the client is told so.</summary>
    public void CheckTran()
    {
        if (TranCount == 0 || !written || raw.sqlite3_get_autocommit(Conn.Handle) == 0) return;
        TranCount = 0;
        written = false;
        Sink.Env(10, Array.Empty<byte>(), Descriptor);
    }

    // ---- batches ------------------------------------------------------------------------------------

    /// <summary>Runs a T-SQL batch; prms are the parameters of sp_executesql.</summary>
    public void ExecuteBatch(string sql, Dictionary<string, Var> prms)
    {
        var (oldVars, oldRw) = (Vars, rw);
        Vars = prms ?? new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
        try
        {
            var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(sql), out var errors);
            if (errors.Count > 0) throw new SqlError(102, errors[0].Message) { Line = errors[0].Line };
            rw = new Rewriter(script.ScriptTokenStream, this);
            script.Accept(rw);
            // The first error stops the whole batch, whereas in SQL Server many errors end only
            // the failing statement and the batch goes on.
            foreach (var b in script.Batches)
                foreach (var st in b.Statements) Exec(st);
        }
        catch (Return) { }
        finally
        {
            (Vars, rw) = (oldVars, oldRw);
            CheckTran();
        }
    }

    void Exec(TSqlStatement st)
    {
        switch (st)
        {
            case IfStatement i:
                if (Bool(i.Predicate)) Exec(i.ThenStatement);
                else if (i.ElseStatement != null) Exec(i.ElseStatement);
                break;
            case WhileStatement w:
                while (Bool(w.Predicate))
                {
                    try { Exec(w.Statement); }
                    catch (Loop l) { if (l.Break) break; }
                }
                break;
            case BreakStatement: throw new Loop { Break = true };
            case ContinueStatement: throw new Loop();
            case ReturnStatement: throw new Return();
            case BeginEndBlockStatement b:
                foreach (var s in b.StatementList.Statements) Exec(s);
                break;
            case DeclareVariableStatement d:
                foreach (var e in d.Declarations)
                {
                    string t = Rewriter.TypeName(e.DataType);
                    Vars[e.VariableName.Value] = new Var(t, e.Value == null ? null : Types.ToSqlite(t, Scalar(e.Value)));
                }
                break;
            case SetVariableStatement sv: Assign(sv.Variable.Name, Scalar(sv.Expression)); break;
            case PredicateSetStatement p when p.Options.HasFlag(SetOptions.NoCount): NoCount = p.IsOn; break;
            // These are accepted and do nothing here. PRINT sends no message, SET ROWCOUNT limits
            // no rows, SET TRANSACTION ISOLATION LEVEL changes nothing, and SAVE TRANSACTION sets
            // no savepoint; SQL Server acts on each of them.
            case SetOnOffStatement or SetCommandStatement or SetTransactionIsolationLevelStatement or SetRowCountStatement
                or SetTextSizeStatement or PrintStatement or SaveTransactionStatement:
                break;
            case BeginTransactionStatement: Begin(); break;
            case CommitTransactionStatement: Commit(); break;
            // ROLLBACK undoes the whole transaction even when it names a savepoint, unlike SQL
            // Server, which then undoes only the work after the savepoint and keeps the
            // transaction open.
            case RollbackTransactionStatement: Rollback(); break;
            case RaiseErrorStatement r:
                // A severity of 10 or less is dropped silently, while SQL Server sends it as an
                // informational message. Otherwise the first argument is sent as text, without
                // substituting the RAISERROR arguments, and always as error 50000.
                if (Types.ToLong(Scalar(r.SecondParameter)) > 10) throw new SqlError(50000, Types.Str(Scalar(r.FirstParameter)));
                break;
            case ThrowStatement t:
                // THROW with no arguments, which in SQL Server rethrows the caught error, here
                // raises error 50000 with an empty message.
                throw new SqlError(t.ErrorNumber == null ? 50000 : (int)Types.ToLong(Scalar(t.ErrorNumber)), t.Message == null ? "" : Types.Str(Scalar(t.Message)));
            case UseStatement u: Catalog.Use(this, u.DatabaseName.Value); break;
            case CreateDatabaseStatement c: Catalog.Create(c.DatabaseName.Value, c.Collation?.Value); break;
            case DropDatabaseStatement dd:
                foreach (var n in dd.Databases) Catalog.Drop(this, n.Value);
                break;
            case ExecuteStatement ex: Execute(ex.ExecuteSpecification); break;
            case CreateTableStatement ct: CreateTable(ct); break;
            case CreateViewStatement or AlterViewStatement: Run(rw.View((ViewStatementBody)st, st is AlterViewStatement)); break;
            case AlterTableAddTableElementStatement a: Run(rw.AddColumns(a)); break;
            case AlterTableDropTableElementStatement a: Run(rw.DropColumns(a)); break;
            case CreateIndexStatement ci: Run(rw.CreateIndex(ci)); break;
            case DropIndexStatement di: Run(rw.DropIndex(di)); break;
            // Unlike SQL Server's TRUNCATE TABLE, this DELETE leaves the IDENTITY counter in
            // sqlite_sequence as it was, so numbering does not restart at the seed.
            case TruncateTableStatement tt: Run("DELETE FROM " + Rewriter.Name(tt.TableName)); break;
            case SelectStatement s: Select(s); break;
            case UpdateStatement u when u.UpdateSpecification.SetClauses.Any(c => c is AssignmentSetClause { Variable: not null }):
                UpdateWithVariables(u);
                break;
            case InsertStatement or UpdateStatement or DeleteStatement:
                long n2 = Run(rw.Emit(st)).Sum(r => r.Changes);
                if (!NoCount) Sink.Done(n2);
                break;
            default: Run(rw.Emit(st)); break;
        }
    }

    void Select(SelectStatement s)
    {
        if (s.QueryExpression is QuerySpecification q && q.SelectElements.Any(e => e is SelectSetVariable))
        {
            // SELECT @a = expr, ... : the last row's values go to the variables
            var sets = q.SelectElements.Cast<SelectSetVariable>().ToList();
            foreach (var e in sets) rw.Blank(e.FirstTokenIndex, e.Expression.FirstTokenIndex - 1);
            var r = Query(rw.Emit(s));
            if (r.Rows.Count > 0)
                for (int i = 0; i < sets.Count; i++) Assign(sets[i].Variable.Name, r.Rows[^1][i]);
            return;
        }
        if (s.Into != null)
        {
            // SELECT ... INTO t FROM ... becomes CREATE TABLE t AS SELECT ...
            int into = s.Into.FirstTokenIndex - 1;
            while (!rw.Emit(into, into).Trim().Equals("INTO", StringComparison.OrdinalIgnoreCase)) into--;
            rw.Blank(into, s.Into.LastTokenIndex);
            string name = s.Into.BaseIdentifier.Value;
            Run($"CREATE {(name.StartsWith('#') ? "TEMP " : "")}TABLE {Rewriter.Q(name)} AS {rw.EmitBody(s)}");
            if (!NoCount) Sink.Done((long)Query($"SELECT count(*) FROM {Rewriter.Q(name)}").Rows[0][0]);
            return;
        }
        Send(Query(rw.Emit(s)), rw.Hints(s, this));
    }

    /// <summary>UPDATE t SET @v = col = expr ...: the update returns the new value, which goes to the variable.</summary>
    void UpdateWithVariables(UpdateStatement u)
    {
        var sets = new List<(string var, string col)>();
        foreach (var c in u.UpdateSpecification.SetClauses.OfType<AssignmentSetClause>().Where(c => c.Variable != null))
        {
            if (c.Column == null) throw new SqlError(50000, "SET @variable = expression in UPDATE is not supported by the SQL Server stand-in; use SET @variable = column = expression.");
            rw.Blank(c.FirstTokenIndex, c.Column.FirstTokenIndex - 1);
            sets.Add((c.Variable.Name, rw.Emit(c.Column)));
        }
        var r = Query(rw.EmitBody(u) + " RETURNING " + string.Join(", ", sets.Select(x => x.col)));
        if (r.Rows.Count > 0)
            for (int i = 0; i < sets.Count; i++) Assign(sets[i].var, r.Rows[^1][i]);
        if (!NoCount) Sink.Done(r.Rows.Count);
    }

    void CreateTable(CreateTableStatement ct)
    {
        Run(rw.CreateTable(ct, out string identType, out long seed));
        if (identType == null) return;
        string name = ct.SchemaObjectName.BaseIdentifier.Value;
        identity[name] = identType;
        var p = new Dictionary<string, Var> { ["@t"] = new("sysname", name), ["@y"] = new("sysname", identType), ["@s"] = new("bigint", seed - 1) };
        string schema = name.StartsWith('#') ? "temp." : "";
        if (!name.StartsWith('#')) Run("INSERT OR REPLACE INTO __identity(tbl, type) VALUES (@t, @y)", p);
        if (seed != 1) Run($"INSERT INTO {schema}sqlite_sequence(name, seq) VALUES (@t, @s)", p);
    }

    void Execute(ExecuteSpecification spec)
    {
        switch (spec.ExecutableEntity)
        {
            case ExecutableProcedureReference p:
                string name = p.ProcedureReference?.ProcedureReference?.Name?.BaseIdentifier?.Value
                              ?? throw new SqlError(50000, "EXEC of a procedure variable is not supported by the SQL Server stand-in.");
                var args = p.Parameters.Select(a => (name: a.Variable?.Name, value: a.ParameterValue is IdentifierLiteral il ? il.Value : Scalar(a.ParameterValue))).ToList();
                if (!name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    Catalog.Procedure(this, name, args);
                    break;
                }
                // sp_executesql N'sql', N'@a int, @b nvarchar(10)', @a = 1, @b = N'x'
                var types = args.Count > 1 ? Regex.Matches(Types.Str(args[1].value) ?? "", @"(@\w+)\s+([a-z]+(?:\s*\([^)]*\))?)", RegexOptions.IgnoreCase) : null;
                var prms = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
                for (int i = 2; i < args.Count; i++)
                {
                    string n = args[i].name ?? types?[i - 2].Groups[1].Value;
                    string t = types?.FirstOrDefault(m => m.Groups[1].Value.Equals(n, StringComparison.OrdinalIgnoreCase))?.Groups[2].Value;
                    prms[n] = new Var(t, Types.ToSqlite(t, args[i].value));
                }
                // Values that the batch gives to OUTPUT parameters are not copied back to the
                // caller's variables, as SQL Server would do, because prms is discarded when the
                // batch ends.
                ExecuteBatch(Types.Str(args[0].value), prms);
                break;
            case ExecutableStringList l:
                ExecuteBatch(string.Concat(l.Strings.Select(x => Types.Str(Scalar(x)))), null);
                break;
        }
    }

    bool Bool(BooleanExpression p) => Query($"SELECT CASE WHEN {rw.Emit(p)} THEN 1 ELSE 0 END").Rows[0][0] is 1L;

    object Scalar(ScalarExpression e) => Query("SELECT " + rw.Emit(e)).Rows[0][0];

    void Assign(string name, object value)
    {
        if (!Vars.TryGetValue(name, out var v)) throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");
        v.Value = Types.ToSqlite(v.Type, value);
    }

    // ---- results ------------------------------------------------------------------------------------

    void Send(Rs r, (string type, bool noName)[] hints)
    {
        var cols = new Col[r.Names.Length];
        for (int i = 0; i < cols.Length; i++)
        {
            string decl = r.Decl[i];
            if (decl != null && decl.Equals("INTEGER", StringComparison.OrdinalIgnoreCase)) decl = IdentityType(r.Table[i]);
            var hint = hints != null && i < hints.Length ? hints[i] : default;
            var c = Types.FromDecl(decl) ?? Types.FromDecl(hint.type) ?? Types.Infer(r.Rows, i);
            Types.Fit(c, r.Rows, i);
            c.Name = hint.noName && r.Table[i] == null ? "" : r.Names[i];
            cols[i] = c;
        }
        foreach (var row in r.Rows)
            for (int i = 0; i < cols.Length; i++) row[i] = Types.ToNet(cols[i], row[i]);
        Sink.Result(cols, r.Rows);
    }

    /// <summary>The declared type of a table's IDENTITY key, which SQLite must hold as INTEGER.</summary>
    string IdentityType(string table)
    {
        if (table == null) return null;
        if (identity.TryGetValue(table, out var t)) return t;
        var p = new Dictionary<string, Var> { ["@t"] = new("sysname", table) };
        var rows = Query("SELECT type FROM __identity WHERE tbl = @t", p).Rows;
        return identity[table] = rows.Count > 0 ? rows[0][0] as string : null;
    }

    /// <summary>The declared type of a column expression in a FROM clause, found by preparing (not running) a query.</summary>
    public string DeclOf(string column, string from)
    {
        if (raw.sqlite3_prepare_v2(Conn.Handle, $"SELECT {column} {from}", out sqlite3_stmt st, out _) != raw.SQLITE_OK || st.IsInvalid) return null;
        using (st)
        {
            string decl = raw.sqlite3_column_decltype(st, 0).utf8_to_string();
            return decl != null && decl.Equals("INTEGER", StringComparison.OrdinalIgnoreCase) ? IdentityType(raw.sqlite3_column_table_name(st, 0).utf8_to_string()) : decl;
        }
    }

    // ---- SQLite -------------------------------------------------------------------------------------

    Rs Query(string sql, Dictionary<string, Var> bind = null) => Run(sql, bind)[^1];

    /// <summary>Runs SQLite statements; variables (and parameters) are bound by name.</summary>
    public List<Rs> Run(string sql, Dictionary<string, Var> bind = null)
    {
        bind ??= Vars;
        var list = new List<Rs>();
        var db = Conn.Handle;
        string rest = sql;
        while (!string.IsNullOrWhiteSpace(rest))
        {
            if (raw.sqlite3_prepare_v2(db, rest, out sqlite3_stmt st, out string tail) != raw.SQLITE_OK) throw Fail();
            rest = tail;
            if (st == null || st.IsInvalid) continue;
            using (st)
            {
                for (int i = 1, n = raw.sqlite3_bind_parameter_count(st); i <= n; i++)
                {
                    string name = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string();
                    if (name == null || !bind.TryGetValue(name, out var v)) throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");
                    _ = v.Value switch
                    {
                        null => raw.sqlite3_bind_null(st, i),
                        long l => raw.sqlite3_bind_int64(st, i, l),
                        double d => raw.sqlite3_bind_double(st, i, d),
                        byte[] b => raw.sqlite3_bind_blob(st, i, b),
                        var o => raw.sqlite3_bind_text(st, i, Types.Str(o))
                    };
                }
                int cols = raw.sqlite3_column_count(st);
                var rs = new Rs { Names = new string[cols], Decl = new string[cols], Table = new string[cols] };
                for (int i = 0; i < cols; i++)
                {
                    rs.Names[i] = raw.sqlite3_column_name(st, i).utf8_to_string();
                    rs.Decl[i] = raw.sqlite3_column_decltype(st, i).utf8_to_string();
                    rs.Table[i] = raw.sqlite3_column_table_name(st, i).utf8_to_string();
                }
                if (TranCount > 0 && !written && raw.sqlite3_stmt_readonly(st) == 0)
                {
                    if (raw.sqlite3_exec(db, "BEGIN IMMEDIATE") != raw.SQLITE_OK) throw Fail();
                    written = true;
                }
                long before = raw.sqlite3_total_changes(db);
                int rc;
                while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW)
                {
                    var row = new object[cols];
                    for (int i = 0; i < cols; i++)
                        row[i] = raw.sqlite3_column_type(st, i) switch
                        {
                            raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i),
                            raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
                            raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(),
                            raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(),
                            _ => null
                        };
                    rs.Rows.Add(row);
                }
                if (rc != raw.SQLITE_DONE) throw Fail();
                rs.Changes = raw.sqlite3_total_changes(db) - before;
                list.Add(rs);
            }
        }
        if (list.Count == 0) list.Add(new Rs { Names = Array.Empty<string>(), Decl = Array.Empty<string>(), Table = Array.Empty<string>() });
        return list;
    }

    /// <summary>SQLite's error, in SQL Server's words where the client may look at them.</summary>
    SqlError Fail()
    {
        string m = raw.sqlite3_errmsg(Conn.Handle).utf8_to_string();
        Match x;
        if ((x = Regex.Match(m, @"^no such table: (?:\w+\.)?(.+)$")).Success) return new SqlError(208, $"Invalid object name '{x.Groups[1].Value}'.");
        if ((x = Regex.Match(m, @"^no such column: (.+)$")).Success) return new SqlError(207, $"Invalid column name '{x.Groups[1].Value}'.");
        if ((x = Regex.Match(m, @"^(?:table|view) ""?(.+?)""? already exists")).Success) return new SqlError(2714, $"There is already an object named '{x.Groups[1].Value}' in the database.");
        if (m.StartsWith("database is locked")) return new SqlError(1222, "Lock request time out period exceeded (the database is locked by another connection's transaction).");
        if (m.StartsWith("UNIQUE constraint failed")) return new SqlError(2627, $"Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key ({m}).");
        if ((x = Regex.Match(m, @"^NOT NULL constraint failed: (.+)$")).Success) return new SqlError(515, $"Cannot insert the value NULL into column '{x.Groups[1].Value}'; column does not allow nulls.");
        return new SqlError(50000, m);
    }
}
