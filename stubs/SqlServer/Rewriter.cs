// The SQL Server stand-in for this project: rewrites T-SQL, parsed by ScriptDom, into SQLite SQL.
// Each token keeps its text plus what is put before and after it; the visitor marks the changes
// (outer nodes are visited first, so their wrappers enclose those of inner nodes), and Emit
// writes any range of tokens back out.
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

sealed class Rewriter : TSqlFragmentVisitor
{
    readonly IList<TSqlParserToken> toks;
    readonly string[] text, pre, post;
    readonly Session ses;

    public Rewriter(IList<TSqlParserToken> tokens, Session session)
    {
        toks = tokens;
        ses = session;
        text = new string[tokens.Count];
        pre = new string[tokens.Count];
        post = new string[tokens.Count];
        for (int i = 0; i < tokens.Count; i++) { pre[i] = post[i] = ""; text[i] = Token(tokens[i]); }
    }

    static string Token(TSqlParserToken t)
    {
        string s = t.Text;
        switch (t.TokenType)
        {
            case TSqlTokenType.SingleLineComment: case TSqlTokenType.MultilineComment: return " ";
            case TSqlTokenType.EndOfFile: return "";
            case TSqlTokenType.UnicodeStringLiteral: return s.Substring(1);
            case TSqlTokenType.QuotedIdentifier: return s[0] == '[' ? Q(s[1..^1].Replace("]]", "]")) : s;
            case TSqlTokenType.Identifier: return s[0] == '#' ? Q(s) : s;
            case TSqlTokenType.Variable:
                // @@ERROR always reads 0 in this stub, while SQL Server gives the error number of
                // the last statement. @@ROWCOUNT maps to SQLite's changes(), which counts only
                // rows changed by INSERT, UPDATE or DELETE, so after a SELECT it does not give the
                // rows returned as SQL Server does.
                return s.ToUpperInvariant() switch
                {
                    "@@IDENTITY" => "last_insert_rowid()",
                    "@@ROWCOUNT" => "changes()",
                    "@@TRANCOUNT" => "tsql_trancount()",
                    "@@SPID" => "tsql_spid()",
                    "@@VERSION" => "tsql_version()",
                    "@@ERROR" => "0",
                    _ => s
                };
            default: return s;
        }
    }

    public static string Q(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";
    public static string Lit(string s) => "'" + s.Replace("'", "''") + "'";
    public static string Name(SchemaObjectName n) => Q(n.BaseIdentifier.Value);
    static string Last(ColumnReferenceExpression c) => c.MultiPartIdentifier.Identifiers[^1].Value;

    public string Emit(int a, int b)
    {
        var sb = new StringBuilder();
        for (int i = a; i <= b; i++) sb.Append(pre[i]).Append(text[i]).Append(post[i]);
        return sb.ToString();
    }

    public string Emit(TSqlFragment f) => f == null ? "" : Emit(f.FirstTokenIndex, f.LastTokenIndex);

    /// <summary>The statement without its closing semicolon, so that clauses can follow it.</summary>
    public string EmitBody(TSqlFragment f)
    {
        int e = f.LastTokenIndex;
        while (e > f.FirstTokenIndex && toks[e].TokenType is TSqlTokenType.Semicolon or TSqlTokenType.WhiteSpace
               or TSqlTokenType.SingleLineComment or TSqlTokenType.MultilineComment) e--;
        return Emit(f.FirstTokenIndex, e);
    }

    public void Blank(int a, int b) { for (int i = a; i <= b; i++) text[i] = ""; }

    void Wrap(TSqlFragment f, string open, string close)
    {
        pre[f.FirstTokenIndex] += open;
        post[f.LastTokenIndex] = close + post[f.LastTokenIndex];
    }

    int Find(int a, int b, string word)
    {
        for (int i = a; i <= b; i++) if (toks[i].Text.Equals(word, StringComparison.OrdinalIgnoreCase)) return i;
        return -1;
    }

    /// <summary>The T-SQL type name as declared, e.g. "nvarchar(256)"; MAX becomes a large length SQLite accepts.</summary>
    public static string TypeName(DataTypeReference dt)
    {
        if (dt == null) return null;
        string n = dt.Name.BaseIdentifier.Value.ToLowerInvariant();
        if (n == "integer") n = "int"; // INTEGER is kept for identity keys
        if (dt is ParameterizedDataTypeReference p && p.Parameters.Count > 0)
            n += "(" + string.Join(",", p.Parameters.Select(x => x is MaxLiteral ? "2147483647" : x.Value)) + ")";
        return n;
    }

    static bool IsText(string type) =>
        type.Contains("char") || type.Contains("text") || type is "sysname" or "xml" or "uniqueidentifier";

    static bool IsNumber(ScalarExpression e) => e switch
    {
        IntegerLiteral or NumericLiteral or RealLiteral or MoneyLiteral => true,
        UnaryExpression u => IsNumber(u.Expression),
        ParenthesisExpression p => IsNumber(p.Expression),
        _ => false
    };

    static ScalarExpression Unparen(ScalarExpression e) { while (e is ParenthesisExpression p) e = p.Expression; return e; }

    // ---- expression-level rewrites -------------------------------------------------------------

    public override void Visit(QuerySpecification q)
    {
        if (q.TopRowFilter is not { } top) return;
        string n = Emit(top.Expression);
        Blank(top.FirstTokenIndex, top.LastTokenIndex);
        // TOP ... PERCENT is blanked with no LIMIT, so every row comes back, whereas SQL Server
        // returns that share of the rows. WITH TIES is not looked at either, so tied rows beyond n
        // are cut off.
        if (!top.Percent) post[q.LastTokenIndex] = " LIMIT " + n + post[q.LastTokenIndex];
    }

    public override void Visit(LikePredicate p)
    {
        Wrap(p, p.NotDefined ? "NOT tsql_like(" : "tsql_like(", ")");
        for (int i = p.FirstExpression.LastTokenIndex + 1; i < p.SecondExpression.FirstTokenIndex; i++)
            if (toks[i].TokenType == TSqlTokenType.Not) text[i] = "";
            else if (toks[i].TokenType == TSqlTokenType.Like) text[i] = ",";
        if (p.EscapeExpression != null) text[Find(p.SecondExpression.LastTokenIndex + 1, p.EscapeExpression.FirstTokenIndex, "ESCAPE")] = ",";
    }

    // ScriptDom leaves the EXISTS keyword outside the predicate's tokens; move it in
    public override void Visit(ExistsPredicate e)
    {
        int i = e.FirstTokenIndex - 1;
        while (i >= 0 && toks[i].TokenType is TSqlTokenType.WhiteSpace or TSqlTokenType.SingleLineComment or TSqlTokenType.MultilineComment) i--;
        if (i < 0 || toks[i].TokenType != TSqlTokenType.Exists) return;
        text[i] = "";
        pre[e.FirstTokenIndex] += "EXISTS ";
    }

    // '+' is numeric or string concatenation depending on the operand types, decided at run time
    public override void Visit(BinaryExpression b)
    {
        if (b.BinaryExpressionType != BinaryExpressionType.Add || IsNumber(b.FirstExpression) || IsNumber(b.SecondExpression)) return;
        Wrap(b, "tsql_add(", ")");
        for (int i = b.FirstExpression.LastTokenIndex + 1; i < b.SecondExpression.FirstTokenIndex; i++)
            if (toks[i].TokenType == TSqlTokenType.Plus) text[i] = ",";
    }

    public override void Visit(FunctionCall f)
    {
        int t = f.FunctionName.FirstTokenIndex;
        switch (f.FunctionName.Value.ToLowerInvariant())
        {
            case "isnull": text[t] = "ifnull"; break;
            case "scope_identity": text[t] = "last_insert_rowid"; break;
            case "count_big": text[t] = "count"; break;
            case "datediff": case "dateadd": case "datepart": case "datename":
                if (f.Parameters.Count > 0)
                {
                    var p0 = f.Parameters[0];
                    string unit = toks[p0.FirstTokenIndex].Text;
                    Blank(p0.FirstTokenIndex, p0.LastTokenIndex);
                    text[p0.FirstTokenIndex] = Lit(unit);
                }
                break;
            // OBJECT_ID here yields 1 when a table, view, index or trigger of that name exists,
            // and null otherwise, rather than the object's id number as in SQL Server. Its
            // object-type argument is blanked, so an object of any kind matches.
            case "object_id":
                text[t] = "(SELECT 1 FROM (SELECT name FROM sqlite_master UNION ALL SELECT name FROM sqlite_temp_master) WHERE name = tsql_objname";
                post[f.LastTokenIndex] = ")" + post[f.LastTokenIndex];
                if (f.Parameters.Count > 1) Blank(f.Parameters[0].LastTokenIndex + 1, f.Parameters[^1].LastTokenIndex);
                break;
        }
    }

    public override void Visit(LeftFunctionCall f) => text[f.FirstTokenIndex] = "tsql_left";
    public override void Visit(RightFunctionCall f) => text[f.FirstTokenIndex] = "tsql_right";

    public override void Visit(CastCall c)
    {
        text[c.FirstTokenIndex] = "tsql_cast";
        text[Find(c.Parameter.LastTokenIndex + 1, c.DataType.FirstTokenIndex, "AS")] = ",";
        Literal(c.DataType);
    }

    public override void Visit(ConvertCall c)
    {
        text[c.FirstTokenIndex] = "tsql_convert";
        Literal(c.DataType);
    }

    void Literal(DataTypeReference dt)
    {
        string n = TypeName(dt);
        Blank(dt.FirstTokenIndex, dt.LastTokenIndex);
        text[dt.FirstTokenIndex] = Lit(n);
    }

    // [db].dbo.Table and dbo.Table become Table; db.dbo.Table.Column becomes Table.Column
    public override void Visit(SchemaObjectName n)
    {
        // The schema part is dropped, so dbo.T and another schema's T are one table here, while
        // SQL Server keeps them apart.
        if (n.BaseIdentifier != null && n.BaseIdentifier.FirstTokenIndex > n.FirstTokenIndex)
            Blank(n.FirstTokenIndex, n.BaseIdentifier.FirstTokenIndex - 1);
    }

    public override void Visit(ColumnReferenceExpression c)
    {
        var ids = c.MultiPartIdentifier?.Identifiers;
        if (ids is { Count: > 2 }) Blank(ids[0].FirstTokenIndex, ids[^2].FirstTokenIndex - 1);
    }

    // a table of another database is read from it attached; system tables become subqueries
    public override void Visit(NamedTableReference t)
    {
        var n = t.SchemaObject;
        int b = n.BaseIdentifier.FirstTokenIndex;
        string schema = n.DatabaseIdentifier == null ? "" : ses.Attach(n.DatabaseIdentifier.Value);
        if (Catalog.SystemTable(n.BaseIdentifier.Value, schema) is { } sys)
            text[b] = sys + (t.Alias == null ? " AS " + Q(n.BaseIdentifier.Value) : "");
        else text[b] = schema + text[b];
        Hints(t);
    }

    public override void Visit(BuiltInFunctionTableReference f)
    {
        Blank(f.FirstTokenIndex, f.Alias == null ? f.LastTokenIndex : f.Alias.FirstTokenIndex - 1);
        text[f.FirstTokenIndex] = (Catalog.SystemTable(f.Name.Value, "") ?? throw new SqlError(208, $"Invalid object name '{f.Name.Value}'."))
                                  + (f.Alias == null ? " AS " + Q(f.Name.Value) : " ");
    }

    // table hints: WITH (NOLOCK) and the like
    void Hints(NamedTableReference t)
    {
        // Table hints are removed and have no effect here; in SQL Server, NOLOCK for example reads
        // uncommitted rows.
        if (t.TableHints.Count == 0) return;
        int a = t.TableHints[0].FirstTokenIndex, b = t.TableHints[^1].LastTokenIndex;
        while (a > t.FirstTokenIndex && toks[a - 1].TokenType is TSqlTokenType.LeftParenthesis or TSqlTokenType.With or TSqlTokenType.WhiteSpace) a--;
        while (b < t.LastTokenIndex && toks[b + 1].TokenType is TSqlTokenType.RightParenthesis or TSqlTokenType.WhiteSpace) b++;
        Blank(a, b);
    }

    public override void Visit(InsertSpecification s)
    {
        if (s.Target != null && Find(s.FirstTokenIndex, s.Target.FirstTokenIndex, "INTO") < 0) text[s.FirstTokenIndex] += " INTO";
    }

    public override void Visit(DeleteSpecification s)
    {
        if (s.Target != null && Find(s.FirstTokenIndex, s.Target.FirstTokenIndex, "FROM") < 0) text[s.FirstTokenIndex] += " FROM";
    }

    // ---- result typing hints ---------------------------------------------------------------

    /// <summary>For the select list of a top-level SELECT: the type an expression has in SQL Server and
    /// whether the column is nameless. Stops at a '*', whose width is not known here.</summary>
    public (string type, bool noName)[] Hints(SelectStatement s, Session ses)
    {
        var qe = s.QueryExpression;
        while (qe is BinaryQueryExpression or QueryParenthesisExpression)
            qe = qe is BinaryQueryExpression b ? b.FirstQueryExpression : ((QueryParenthesisExpression)qe).QueryExpression;
        if (qe is not QuerySpecification q) return null;
        var list = new List<(string, bool)>();
        foreach (var e in q.SelectElements)
        {
            if (e is not SelectScalarExpression x) break;
            var ex = Unparen(x.Expression);
            list.Add((Hint(ex, ses, q), x.ColumnName == null && ex is not ColumnReferenceExpression));
        }
        return list.ToArray();
    }

    string Hint(ScalarExpression e, Session ses, QuerySpecification q) => e switch
    {
        // MIN, MAX and SUM keep the type of the column they aggregate
        FunctionCall { Parameters.Count: 1 } f when q.FromClause != null && Unparen(f.Parameters[0]) is ColumnReferenceExpression c
            && f.FunctionName.Value.ToLowerInvariant() is "min" or "max" or "sum" && ses.DeclOf(Emit(c), Emit(q.FromClause)) is { } t
            => f.FunctionName.Value.Equals("sum", StringComparison.OrdinalIgnoreCase) && t is "tinyint" or "smallint" or "bit" ? "int" : t,
        CastCall c => TypeName(c.DataType),
        ConvertCall c => TypeName(c.DataType),
        VariableReference v => ses.Vars.TryGetValue(v.Name, out var x) ? x.Type : null,
        GlobalVariableExpression g when g.Name.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase) => "numeric(38,0)",
        FunctionCall f => f.FunctionName.Value.ToLowerInvariant() switch
        {
            "getdate" or "getutcdate" or "sysdatetime" or "dateadd" => "datetime",
            "newid" => "uniqueidentifier",
            "scope_identity" => "numeric(38,0)",
            "count" or "datediff" or "datepart" or "year" or "month" or "day" or "len" or "charindex" => "int",
            "count_big" => "bigint",
            _ => null
        },
        _ => null
    };

    // ---- DDL -----------------------------------------------------------------------------------

    string ColumnDef(ColumnDefinition cd, bool key)
    {
        var sb = new StringBuilder(Q(cd.ColumnIdentifier.Value));
        if (cd.ComputedColumnExpression != null) return sb.Append(" AS (").Append(Emit(cd.ComputedColumnExpression)).Append(')').ToString();
        string type = TypeName(cd.DataType);
        if (key) sb.Append(" INTEGER PRIMARY KEY AUTOINCREMENT");
        else sb.Append(' ').Append(type).Append(IsText(type) ? " COLLATE NOCASE" : "");
        foreach (var k in cd.Constraints)
            switch (k)
            {
                case NullableConstraintDefinition n when !n.Nullable: sb.Append(" NOT NULL"); break;
                case UniqueConstraintDefinition u when !key: sb.Append(u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE"); break;
                case CheckConstraintDefinition c: sb.Append(" CHECK (").Append(Emit(c.CheckCondition)).Append(')'); break;
            }
        if (cd.DefaultConstraint != null) sb.Append(" DEFAULT (").Append(Emit(cd.DefaultConstraint.Expression)).Append(')');
        return sb.ToString();
    }

    /// <summary>CREATE TABLE for SQLite. An IDENTITY key becomes INTEGER PRIMARY KEY AUTOINCREMENT; its
    /// declared type and seed are handed back so that the session can keep them.</summary>
    public string CreateTable(CreateTableStatement c, out string identType, out long seed)
    {
        string name = c.SchemaObjectName.BaseIdentifier.Value;
        var def = c.Definition;
        static bool IsPk(ConstraintDefinition k) => k is UniqueConstraintDefinition { IsPrimaryKey: true };
        var pk = def.TableConstraints.FirstOrDefault(IsPk) as UniqueConstraintDefinition;
        var parts = new List<string>();
        identType = null;
        seed = 1;
        foreach (var cd in def.ColumnDefinitions)
        {
            // An IDENTITY column gets automatic values only when it is the single-column primary
            // key, or when no other column is the key, in which case it is made the key. An
            // IDENTITY column beside some other key gets none here, whereas SQL Server numbers it
            // anyway.
            bool key = identType == null && cd.IdentityOptions != null && (pk == null
                ? !def.ColumnDefinitions.Any(o => o != cd && o.Constraints.Any(IsPk))
                : pk.Columns.Count == 1 && Last(pk.Columns[0].Column).Equals(cd.ColumnIdentifier.Value, StringComparison.OrdinalIgnoreCase));
            parts.Add(ColumnDef(cd, key));
            if (!key) continue;
            identType = TypeName(cd.DataType);
            // Only the seed is kept; the IDENTITY increment is ignored, so values step by one,
            // unlike SQL Server.
            if (cd.IdentityOptions.IdentitySeed is { } s) seed = long.Parse(Emit(s).Trim(' ', '(', ')'));
        }
        // Foreign keys, both here and inline in ColumnDef, are not written, so references are not
        // enforced as they are in SQL Server.
        foreach (var k in def.TableConstraints)
            switch (k)
            {
                case UniqueConstraintDefinition u when !(u.IsPrimaryKey && identType != null):
                    parts.Add((u.IsPrimaryKey ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", u.Columns.Select(x => Q(Last(x.Column)))) + ")");
                    break;
                case CheckConstraintDefinition ch: parts.Add("CHECK (" + Emit(ch.CheckCondition) + ")"); break;
            }
        return $"CREATE {(name.StartsWith('#') ? "TEMP " : "")}TABLE {Q(name)} ({string.Join(", ", parts)})";
    }

    /// <summary>CREATE VIEW / ALTER VIEW: the body loses its outer parentheses; ALTER drops and recreates.</summary>
    public string View(ViewStatementBody v, bool alter)
    {
        string name = Name(v.SchemaObjectName);
        QueryExpression qe = v.SelectStatement.QueryExpression;
        string body;
        if (qe is QueryParenthesisExpression)
        {
            while (qe is QueryParenthesisExpression p) qe = p.QueryExpression;
            body = Emit(qe);
        }
        else body = EmitBody(v.SelectStatement);
        string cols = v.Columns.Count > 0 ? "(" + string.Join(", ", v.Columns.Select(c => Q(c.Value))) + ")" : "";
        return (alter ? $"DROP VIEW IF EXISTS {name}; " : "") + $"CREATE VIEW {name}{cols} AS {body}";
    }

    /// <summary>ALTER TABLE ADD: one ADD COLUMN per column; added constraints are not kept.</summary>
    public string AddColumns(AlterTableAddTableElementStatement a) =>
        string.Join("; ", a.Definition.ColumnDefinitions.Select(cd => $"ALTER TABLE {Name(a.SchemaObjectName)} ADD COLUMN {ColumnDef(cd, false)}"));

    /// <summary>
    /// Dropped constraints and other elements that are not columns are skipped without error, while
    /// SQL Server removes them.
    /// </summary>
    public string DropColumns(AlterTableDropTableElementStatement a) =>
        string.Join("; ", a.AlterTableDropTableElements.Where(e => e.TableElementType == TableElementType.Column)
            .Select(e => $"ALTER TABLE {Name(a.SchemaObjectName)} DROP COLUMN {Q(e.Name.Value)}"));

    // index names are per table in SQL Server and per database in SQLite
    public string CreateIndex(CreateIndexStatement c) =>
        $"CREATE {(c.Unique ? "UNIQUE " : "")}INDEX {Q(c.OnName.BaseIdentifier.Value + "_" + c.Name.Value)} ON {Name(c.OnName)} (" +
        string.Join(", ", c.Columns.Select(x => Q(Last(x.Column)) + (x.SortOrder == SortOrder.Descending ? " DESC" : ""))) + ")";

    public string DropIndex(DropIndexStatement d) =>
        string.Join("; ", d.DropIndexClauses.Select(c => c switch
        {
            DropIndexClause x => $"DROP INDEX IF EXISTS {Q(x.Object.BaseIdentifier.Value + "_" + x.Index.Value)}",
            BackwardsCompatibleDropIndexClause x => $"DROP INDEX IF EXISTS {Q(x.Index.BaseIdentifier.Value + "_" + x.Index.ChildIdentifier.Value)}",
            _ => ""
        }));
}
