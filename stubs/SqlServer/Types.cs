// The SQL Server stand-in for this project: SQL Server column types and value conversions
// between SQLite values (long, double, string, byte[], null) and the .NET values of the TDS side.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

/// <summary>
/// Turns T-SQL type names into a Col of one of eleven kinds (FromDecl), or guesses and widens a
/// kind from the SQLite values of a result column (Infer, Fit), then converts values between that
/// kind's .NET form and SQLite storage; ToSqlite chains FromDecl, ToNet and a conversion back, and
/// a value that will not convert raises SqlError 245.
/// </summary>
enum K { Int1, Int2, Int4, Int8, Bit, Float, DateTime, Decimal, Guid, NVarChar, VarBinary }

/// <summary>A result column: Len is chars (nvarchar) or bytes (varbinary), -1 for MAX.</summary>
sealed class Col
{
    public string Name = "";
    public K Kind;
    public int Len;
    public byte Scale;
    public Col(K kind, int len = 0, byte scale = 0) { Kind = kind; Len = len; Scale = scale; }
}

/// <summary>An error the client sees as SqlException.</summary>
sealed class SqlError : Exception
{
    public int Number, Line = 1;
    public byte Class;
    public SqlError(int number, string message, byte cls = 16) : base(message) { Number = number; Class = cls; }
}

static class Types
{
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly Regex DeclRx = new(@"^\s*([a-z_][a-z_0-9 ]*?)\s*(?:\(\s*(-?\d+|max)\s*(?:,\s*(\d+)\s*)?\))?\s*$", RegexOptions.IgnoreCase);
    static readonly Regex IsoDate = new(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d(\.\d{1,7})?$");
    static readonly string[] DateFormats = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss.FFF", "yyyy-MM-dd HH:mm" };

    /// <summary>The column type of a T-SQL type name such as "nvarchar(256)" or "decimal(5,2)"; null when unknown.</summary>
    public static Col FromDecl(string decl)
    {
        if (decl == null) return null;
        var m = DeclRx.Match(decl);
        if (!m.Success) return null;
        string n = m.Groups[1].Value.ToLowerInvariant();
        int? p = !m.Groups[2].Success ? null : m.Groups[2].Value.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(m.Groups[2].Value, Inv);
        byte s = m.Groups[3].Success ? (byte)Math.Min(38, int.Parse(m.Groups[3].Value, Inv)) : (byte)0;
        switch (n)
        {
            case "tinyint": return new Col(K.Int1);
            case "smallint": return new Col(K.Int2);
            case "int": case "integer": return new Col(K.Int4);
            case "bigint": return new Col(K.Int8);
            case "bit": return new Col(K.Bit);
            // Here real becomes the same double-valued kind as float, while SQL Server's real is
            // single precision and SqlClient returns it as a Single; double, clob and blob are
            // accepted here, where SQL Server rejects them as type names.
            case "float": case "real": case "double": case "double precision": return new Col(K.Float);
            // date, datetime2 and datetimeoffset all fall into the one DateTime kind, whereas SQL
            // Server keeps them apart and datetimeoffset reaches clients as DateTimeOffset with
            // its offset.
            case "datetime": case "smalldatetime": case "datetime2": case "date": case "datetimeoffset": return new Col(K.DateTime);
            case "decimal": case "numeric": case "dec": return new Col(K.Decimal, 0, s);
            case "money": case "smallmoney": return new Col(K.Decimal, 0, 4);
            case "uniqueidentifier": return new Col(K.Guid);
            case "nvarchar": case "varchar": case "nchar": case "char": case "character": case "national character varying":
                return new Col(K.NVarChar, p is null or < 1 or > 4000 ? -1 : p.Value);
            case "sysname": return new Col(K.NVarChar, 128);
            // time becomes nvarchar(16) here; SQL Server has a time type that SqlClient reads as
            // TimeSpan.
            case "time": return new Col(K.NVarChar, 16);
            case "ntext": case "text": case "xml": case "clob": return new Col(K.NVarChar, -1);
            case "varbinary": case "binary": case "timestamp": case "rowversion":
                return new Col(K.VarBinary, p is null or < 1 or > 8000 ? -1 : p.Value);
            case "image": case "blob": return new Col(K.VarBinary, -1);
            default: return null;
        }
    }

    /// <summary>The type of an expression column, taken from its values.</summary>
    public static Col Infer(List<object[]> rows, int i)
    {
        bool any = false, allLong = true, allNum = true, allDate = true, big = false, blob = false;
        foreach (var r in rows)
        {
            switch (r[i])
            {
                case null: continue;
                case long l: big |= l is > int.MaxValue or < int.MinValue; allDate = false; break;
                case double: allLong = allDate = false; break;
                case string s: allLong = allNum = false; allDate &= IsoDate.IsMatch(s); break;
                default: blob = true; allLong = allNum = allDate = false; break;
            }
            any = true;
        }
        if (!any) return new Col(K.Int4);
        if (blob) return new Col(K.VarBinary, -1);
        if (allLong) return new Col(big ? K.Int8 : K.Int4);
        if (allNum) return new Col(K.Float);
        return allDate ? new Col(K.DateTime) : new Col(K.NVarChar, 4000);
    }

    /// <summary>Widens a column so that every value fits (int to bigint, n to MAX).</summary>
    public static void Fit(Col c, List<object[]> rows, int i)
    {
        foreach (var r in rows)
        {
            var v = r[i];
            if (v == null) continue;
            if (c.Kind == K.Int4 && v is long l && l is > int.MaxValue or < int.MinValue) c.Kind = K.Int8;
            else if (c.Kind == K.NVarChar && c.Len > 0 && (v is string s ? s.Length : 24) > c.Len) c.Len = -1;
            else if (c.Kind == K.VarBinary && c.Len > 0 && (v is byte[] b ? b.Length : 8000) > c.Len) c.Len = -1;
        }
    }

    /// <summary>A SQLite value as the .NET value that the column's TDS type carries.</summary>
    public static object ToNet(Col c, object v)
    {
        if (v == null) return null;
        try
        {
            switch (c.Kind)
            {
                case K.Int1: return checked((byte)ToLong(v));
                case K.Int2: return checked((short)ToLong(v));
                case K.Int4: return checked((int)ToLong(v));
                case K.Int8: return ToLong(v);
                case K.Bit: return ToBool(v);
                case K.Float: return ToDouble(v);
                case K.DateTime: return ToDate(v);
                case K.Decimal: return Math.Round(ToDecimal(v), Math.Min((int)c.Scale, 28));
                case K.Guid: return v is byte[] g && g.Length == 16 ? new Guid(g) : Guid.Parse(Str(v));
                case K.NVarChar: return Str(v);
                default: return v as byte[] ?? Encoding.Unicode.GetBytes(Str(v));
            }
        }
        catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException)
        {
            throw new SqlError(245, $"Conversion failed when converting the value '{Str(v)}' to data type {c.Kind.ToString().ToLowerInvariant()}.");
        }
    }

    /// <summary>A value converted to a T-SQL type, kept as a SQLite value (for variables, CAST and CONVERT).</summary>
    public static object ToSqlite(string type, object v)
    {
        var c = FromDecl(type);
        if (c == null || v == null) return v;
        var n = ToNet(c, v);
        switch (n)
        {
            case bool b: return b ? 1L : 0L;
            case byte or short or int: return Convert.ToInt64(n);
            case DateTime d: return d.ToString(DateFormat, Inv);
            case decimal m: return m == Math.Truncate(m) && Math.Abs(m) < long.MaxValue ? (object)(long)m : (double)m;
            case Guid g: return g.ToString().ToUpperInvariant();
            case string s: return c.Len > 0 && s.Length > c.Len ? s.Substring(0, c.Len) : s;
            default: return n;
        }
    }

    /// <summary>A .NET value (from an RPC parameter) as a SQLite value.</summary>
    public static object FromNet(object v) => v switch
    {
        bool b => b ? 1L : 0L,
        byte or short or int => Convert.ToInt64(v),
        float f => (double)f,
        DateTime d => d.ToString(DateFormat, Inv),
        decimal m => m == Math.Truncate(m) && Math.Abs(m) < long.MaxValue ? (object)(long)m : (double)m,
        Guid g => g.ToString().ToUpperInvariant(),
        _ => v
    };

    public static string Str(object v) => v switch
    {
        null => null,
        string s => s,
        double d => d.ToString("R", Inv),
        byte[] b => Encoding.Unicode.GetString(b),
        IFormattable f => f.ToString(null, Inv),
        _ => v.ToString()
    };

    public static long ToLong(object v) => v switch
    {
        long l => l,
        double d => checked((long)Math.Truncate(d)),
        string s => long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out var l) ? l : (long)Math.Truncate(decimal.Parse(s, NumberStyles.Float, Inv)),
        _ => Convert.ToInt64(v, Inv)
    };

    public static double ToDouble(object v) => v is string s ? double.Parse(s, NumberStyles.Float, Inv) : Convert.ToDouble(v, Inv);

    public static decimal ToDecimal(object v) => v switch
    {
        string s => decimal.Parse(s, NumberStyles.Float, Inv),
        double d => (decimal)d,
        _ => Convert.ToDecimal(v, Inv)
    };

    public static bool ToBool(object v) => v is string s && bool.TryParse(s.Trim(), out var b) ? b : ToDouble(v) != 0;

    public static DateTime ToDate(object v)
    {
        if (v is string s) return TryDate(s, out var d) ? d : throw new FormatException();
        return new DateTime(1900, 1, 1).AddDays(ToDouble(v));
    }

    /// <summary>Reads the stored ISO form and also the culture forms that DateTime.ToString() writes.</summary>
    public static bool TryDate(object v, out DateTime d)
    {
        d = default;
        if (v is not string s) return v is long or double && (d = ToDate(v)) != default;
        return DateTime.TryParseExact(s.Trim(), DateFormats, Inv, DateTimeStyles.AllowWhiteSpaces, out d)
            || DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out d)
            || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out d);
    }
}
