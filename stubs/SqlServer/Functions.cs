// The SQL Server stand-in for this project: T-SQL built-in functions that SQLite lacks, registered
// on each session's SQLite connection (dates are kept as ISO text, see Types.DateFormat).
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

static class Functions
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly ConcurrentDictionary<string, Regex> Patterns = new();

    static object N(object v) => v is DBNull ? null : v;

    public static void Register(Session s)
    {
        var c = s.Conn;
        // the database's collation (see Catalog), given to text columns as NOCASE: case-insensitive
        // beyond ASCII unless the collation is case-sensitive; trailing spaces ignored
        var cmp = s.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        c.CreateCollation("NOCASE", (x, y) => string.Compare(x.TrimEnd(' '), y.TrimEnd(' '), cmp));
        c.CreateFunction("getdate", () => DateTime.Now.ToString(Types.DateFormat, Inv));
        c.CreateFunction("sysdatetime", () => DateTime.Now.ToString(Types.DateFormat, Inv));
        c.CreateFunction("getutcdate", () => DateTime.UtcNow.ToString(Types.DateFormat, Inv));
        c.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
        c.CreateFunction("tsql_add", (object a, object b) => Add(N(a), N(b)));
        c.CreateFunction<object>("tsql_like", (object[] a) => Like(a, s.CaseSensitive));
        c.CreateFunction("datediff", (object u, object a, object b) => DateDiff(Unit(u), N(a), N(b)));
        c.CreateFunction("dateadd", (object u, object n, object d) => DateAdd(Unit(u), N(n), N(d)));
        c.CreateFunction("datepart", (object u, object d) => DatePart(Unit(u), N(d)));
        c.CreateFunction("year", (object d) => DatePart("yy", N(d)));
        c.CreateFunction("month", (object d) => DatePart("mm", N(d)));
        c.CreateFunction("day", (object d) => DatePart("dd", N(d)));
        c.CreateFunction("len", (object a) => N(a) is { } v ? (object)Types.Str(v).TrimEnd(' ').Length : null);
        // Any value that is neither text nor binary gives 8 in this stub, whereas SQL Server's
        // DATALENGTH gives the storage size of the value's type, such as 4 for an int.
        c.CreateFunction("datalength", (object a) => N(a) switch { null => null, byte[] b => b.Length, string t => t.Length * 2, _ => (object)8 });
        c.CreateFunction<object>("charindex", (object[] a) => CharIndex(a));
        c.CreateFunction("tsql_left", (object a, object n) => N(a) is { } v && N(n) is { } k ? Types.Str(v)[..(int)Math.Clamp(Types.ToLong(k), 0, Types.Str(v).Length)] : null);
        c.CreateFunction("tsql_right", (object a, object n) => N(a) is { } v && N(n) is { } k ? Types.Str(v)[^(int)Math.Clamp(Types.ToLong(k), 0, Types.Str(v).Length)..] : null);
        c.CreateFunction("replicate", (object a, object n) => N(a) is { } v && N(n) is { } k ? string.Concat(Enumerable.Repeat(Types.Str(v), (int)Math.Max(0, Types.ToLong(k)))) : null);
        c.CreateFunction("space", (object n) => N(n) is { } k ? new string(' ', (int)Math.Max(0, Types.ToLong(k))) : null);
        c.CreateFunction("ceiling", (object a) => N(a) is { } v ? (object)Math.Ceiling(Types.ToDouble(v)) : null);
        c.CreateFunction("floor", (object a) => N(a) is { } v ? (object)Math.Floor(Types.ToDouble(v)) : null);
        c.CreateFunction("tsql_cast", (object v, object t) => Types.ToSqlite((string)t, N(v)));
        c.CreateFunction<object>("tsql_convert", (object[] a) => Convert((string)a[0], N(a[1]), a.Length > 2 ? N(a[2]) : null));
        c.CreateFunction("tsql_objname", (object n) => N(n) is string t ? t.Split('.')[^1].Trim().Trim('[', ']', '"') : null);
        c.CreateFunction("tsql_trancount", () => s.TranCount);
        c.CreateFunction("tsql_spid", () => s.Spid);
        c.CreateFunction("tsql_version", () => "Microsoft SQL Server 12.0.2000 (SQL Server stand-in on SQLite)");
        c.CreateFunction("db_name", () => s.Db);
        c.CreateFunction("suser_sname", () => s.Login);
        // Always "dbo" here, whereas SQL Server's USER_NAME() gives the current user's name in the
        // database, which is not dbo for a login mapped to another user.
        c.CreateFunction("user_name", () => "dbo");
        // Only the Collation property is answered and every other property gives null here,
        // whereas SQL Server's DATABASEPROPERTYEX also answers properties such as Status and
        // Recovery.
        c.CreateFunction("databasepropertyex", (object db, object p) => "collation".Equals(Types.Str(N(p)), StringComparison.OrdinalIgnoreCase) && N(db) is { } d ? Catalog.CollationOf(Types.Str(d)) : null);
    }

    static object Add(object a, object b)
    {
        if (a == null || b == null) return null;
        if (a is string x && b is string y) return x + y;
        if (a is byte[] p && b is byte[] q) return p.Concat(q).ToArray();
        a = Num(a);
        b = Num(b);
        return a is long l && b is long m ? (object)(l + m) : Types.ToDouble(a) + Types.ToDouble(b);
    }

    // a string met in arithmetic converts to a number, as SQL Server converts it to the other operand's type
    static object Num(object v)
    {
        if (v is not string s) return v;
        s = s.Trim();
        if (s.Length == 0) return 0L;
        if (long.TryParse(s, NumberStyles.Integer, Inv, out var l)) return l;
        if (double.TryParse(s, NumberStyles.Float, Inv, out var d)) return d;
        throw new SqlError(245, $"Conversion failed when converting the nvarchar value '{s}' to data type int.");
    }

    public static bool Like(string v, string p) => Like(new object[] { v, p }, false) is 1L;

    /// <summary>LIKE with SQL Server's patterns: % _ [abc] [a-z] [^a] and an optional escape character.</summary>
    static object Like(object[] a, bool caseSensitive)
    {
        object v = N(a[0]), p = N(a[1]);
        string esc = a.Length > 2 ? Types.Str(N(a[2])) : null;
        if (v == null || p == null) return null;
        var rx = Patterns.GetOrAdd(Types.Str(p) + "\0" + esc + "\0" + caseSensitive, _ => Pattern(Types.Str(p), esc, caseSensitive));
        return rx.IsMatch(Types.Str(v)) ? 1L : 0L;
    }

    static Regex Pattern(string p, string esc, bool caseSensitive)
    {
        var sb = new StringBuilder("^");
        for (int i = 0; i < p.Length; i++)
        {
            char ch = p[i];
            if (!string.IsNullOrEmpty(esc) && ch == esc[0] && i + 1 < p.Length) sb.Append(Regex.Escape(p[++i].ToString()));
            else if (ch == '%') sb.Append(".*");
            else if (ch == '_') sb.Append('.');
            else if (ch == '[' && p.IndexOf(']', Math.Min(p.Length, i + 2)) is var j && j > 0)
            {
                string cls = p.Substring(i + 1, j - i - 1);
                i = j;
                sb.Append('[');
                if (cls.StartsWith('^')) { sb.Append('^'); cls = cls[1..]; }
                for (int k = 0; k < cls.Length; k++)
                    sb.Append(cls[k] == '-' && k > 0 && k < cls.Length - 1 ? "-" : "\\[]^-".Contains(cls[k]) ? "\\" + cls[k] : cls[k].ToString());
                sb.Append(']');
            }
            else sb.Append(Regex.Escape(ch.ToString()));
        }
        return new Regex(sb.Append('$').ToString(), (caseSensitive ? 0 : RegexOptions.IgnoreCase) | RegexOptions.CultureInvariant | RegexOptions.Singleline);
    }

    static object CharIndex(object[] a)
    {
        if (N(a[0]) is not { } f || N(a[1]) is not { } s) return null;
        int start = a.Length > 2 && N(a[2]) is { } st ? (int)Math.Max(1, Types.ToLong(st)) : 1;
        string hay = Types.Str(s);
        // The search is always case-insensitive in this stub, even when the database's collation
        // is case-sensitive, whereas SQL Server's CHARINDEX follows the collation.
        return start > hay.Length ? 0 : hay.IndexOf(Types.Str(f), start - 1, StringComparison.OrdinalIgnoreCase) + 1;
    }

    static object Convert(string type, object v, object style)
    {
        var c = Types.FromDecl(type);
        if (c is { Kind: K.NVarChar } && style != null && v is string s && Types.TryDate(s, out var d))
        {
            // Styles not listed here, such as 100, fall back to the default date format in this
            // stub, whereas SQL Server formats each style its own way and rejects a style number
            // it does not know.
            string f = Types.ToLong(style) switch
            {
                1 => "MM/dd/yy", 101 => "MM/dd/yyyy", 3 => "dd/MM/yy", 103 => "dd/MM/yyyy", 104 => "dd.MM.yyyy", 105 => "dd-MM-yyyy",
                111 => "yyyy/MM/dd", 112 => "yyyyMMdd", 8 or 108 => "HH:mm:ss", 20 or 120 => "yyyy-MM-dd HH:mm:ss", 23 => "yyyy-MM-dd",
                126 or 127 => "yyyy-MM-dd'T'HH:mm:ss.fff", _ => Types.DateFormat
            };
            v = d.ToString(f, Inv);
        }
        return Types.ToSqlite(type, v);
    }

    static string Unit(object u) => Types.Str(N(u))?.ToLowerInvariant() switch
    {
        "year" or "yyyy" or "yy" => "yy",
        "quarter" or "qq" or "q" => "qq",
        "month" or "mm" or "m" => "mm",
        "dayofyear" or "dy" or "y" => "dy",
        "day" or "dd" or "d" => "dd",
        "week" or "wk" or "ww" => "wk",
        "weekday" or "dw" or "w" => "dw",
        "hour" or "hh" => "hh",
        "minute" or "mi" or "n" => "mi",
        "second" or "ss" or "s" => "ss",
        "millisecond" or "ms" => "ms",
        var x => throw new SqlError(155, $"'{x}' is not a recognized datepart option.")
    };

    static readonly long[] TickUnits = { TimeSpan.TicksPerHour, TimeSpan.TicksPerMinute, TimeSpan.TicksPerSecond, TimeSpan.TicksPerMillisecond };

    // counts the unit boundaries crossed between a and b, as SQL Server does
    static object DateDiff(string u, object a, object b)
    {
        if (!Types.TryDate(a, out var x) || !Types.TryDate(b, out var y)) return null;
        return u switch
        {
            "yy" => y.Year - x.Year,
            "qq" => (y.Year * 4 + (y.Month - 1) / 3) - (x.Year * 4 + (x.Month - 1) / 3),
            "mm" => (y.Year * 12 + y.Month) - (x.Year * 12 + x.Month),
            "dd" or "dy" or "dw" => (y.Date - x.Date).Days,
            "wk" => (y.Date.AddDays(-(int)y.DayOfWeek) - x.Date.AddDays(-(int)x.DayOfWeek)).Days / 7,
            _ => (object)(y.Ticks / TickUnits[Array.IndexOf(new[] { "hh", "mi", "ss", "ms" }, u)] - x.Ticks / TickUnits[Array.IndexOf(new[] { "hh", "mi", "ss", "ms" }, u)])
        };
    }

    static object DateAdd(string u, object n, object d)
    {
        if (n == null || !Types.TryDate(d, out var x)) return null;
        double k = Types.ToDouble(n);
        int i = (int)k;
        var r = u switch
        {
            "yy" => x.AddYears(i), "qq" => x.AddMonths(3 * i), "mm" => x.AddMonths(i), "wk" => x.AddDays(7 * i),
            "hh" => x.AddHours(i), "mi" => x.AddMinutes(i), "ss" => x.AddSeconds(i), "ms" => x.AddMilliseconds(i),
            _ => x.AddDays(i)
        };
        return r.ToString(Types.DateFormat, Inv);
    }

    static object DatePart(string u, object d)
    {
        if (!Types.TryDate(d, out var x)) return null;
        return u switch
        {
            "yy" => x.Year, "qq" => (x.Month - 1) / 3 + 1, "mm" => x.Month, "dy" => x.DayOfYear, "dd" => x.Day,
            "wk" => (x.DayOfYear + (int)new DateTime(x.Year, 1, 1).DayOfWeek - 1) / 7 + 1, "dw" => (int)x.DayOfWeek + 1,
            "hh" => x.Hour, "mi" => x.Minute, "ss" => x.Second, _ => x.Millisecond
        };
    }
}
