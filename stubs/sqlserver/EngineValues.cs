// Part of the stand-in for SQL Server: values converted the way SQL Server converts them, the
// collation and functions that the translated SQL calls in SQLite, and SQLite's errors told as
// SQL Server's. Dates are stored as text 'yyyy-MM-dd HH:mm:ss.fff', so they sort and compare.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Values
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture, Zh = new CultureInfo("zh-CN");
        static readonly string[] formats = { "yyyy-M-d", "yyyy-M-d H:m", "yyyy-M-d H:m:s", "yyyy-M-d H:m:s.FFFFFFF", "yyyy/M/d", "yyyy/M/d H:m",
            "yyyy/M/d H:m:s", "yyyy/M/d H:m:s.FFFFFFF", "yyyy.M.d", "yyyyMMdd", "yyyyMMdd H:m:s", "yyyy-M-dTH:m:s", "yyyy-M-dTH:m:s.FFFFFFF" };

        static bool IsNull(object v) => v == null || v is DBNull;

        /// <summary>A value as stored date text (null for NULL); text that is no date is an error when strict, else null.</summary>
        public static string Date(object v, bool strict)
        {
            if (IsNull(v)) return null;
            DateTime d;
            if (v is DateTime t) d = t;
            else if (v is long || v is double) d = new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v));
            else
            {
                var s = v.ToString().Trim();
                if (s == "") return "1900-01-01 00:00:00.000";
                if (!DateTime.TryParseExact(s, formats, Inv, DateTimeStyles.AllowWhiteSpaces, out d) && !DateTime.TryParse(s, Inv, DateTimeStyles.None, out d)
                    && !DateTime.TryParse(s, Zh, DateTimeStyles.None, out d))
                    return strict ? throw new SqlServerError("Conversion failed when converting date and/or time from character string.", 241) : null;
            }
            return d.ToString(DateFormat, Inv);
        }

        public static object Int(object v)
        {
            if (IsNull(v)) return null;
            if (v is long) return v;
            if (v is double d) return (long)Math.Truncate(d);
            var s = v.ToString().Trim();
            if (s == "") return 0L;
            if (long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out var n)) return n;
            throw new SqlServerError("Conversion failed when converting the varchar value '" + v + "' to data type int.", 245);
        }

        public static object Float(object v)
        {
            if (IsNull(v)) return null;
            if (v is long || v is double) return Convert.ToDouble(v);
            var s = v.ToString().Trim();
            if (s == "") return 0.0;
            if (double.TryParse(s, NumberStyles.Float, Inv, out var d)) return d;
            throw new SqlServerError("Error converting data type varchar to float.", 8114);
        }

        public static long IsNumeric(object v) => IsNull(v) ? 0 : v is string s ? (double.TryParse(s.Trim(), NumberStyles.Any, Inv, out _) ? 1 : 0) : 1;

        /// <summary>CONVERT(varchar, date, style) for the styles in common use.</summary>
        public static string DateText(object v, object style)
        {
            var s = Date(v, true);
            if (s == null) return null;
            var d = DateTime.ParseExact(s, DateFormat, Inv);
            switch (Convert.ToInt32(style ?? 0L))
            {
                case 120: case 20: return d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
                case 121: case 21: return s;
                case 126: return d.ToString("yyyy-MM-ddTHH:mm:ss.fff", Inv);
                case 23: return d.ToString("yyyy-MM-dd", Inv);
                case 111: return d.ToString("yyyy/MM/dd", Inv);
                case 112: return d.ToString("yyyyMMdd", Inv);
                case 102: return d.ToString("yyyy.MM.dd", Inv);
                case 108: return d.ToString("HH:mm:ss", Inv);
                // Any style not listed here, such as 101 or 103, gets the style-0 form 'mon dd
                // yyyy h:mmAM' in this stub. SQL Server gives other forms for those styles, for
                // example mm/dd/yyyy for 101.
                default: return d.ToString("MMM", Inv) + " " + d.Day.ToString().PadLeft(2) + " " + d.ToString("yyyy h:mmtt", Inv);
            }
        }

        /// <summary>A value as a variable or column of the given T-SQL type holds it in SQLite.</summary>
        public static object Coerce(string type, object v)
        {
            if (IsNull(v)) return null;
            var t = type.ToLowerInvariant();
            switch (Translator.Kind(t))
            {
                case 'D': return Date(v, true);
                case 'N': return t == "bit" ? ((long)Int(v) != 0 ? 1L : 0L) : t.Contains("int") ? Int(v) : Float(v);
                case 'S':
                    var s = v is double d ? d.ToString(Inv) : v is DateTime dt ? dt.ToString(DateFormat, Inv) : v.ToString();
                    var m = Regex.Match(t, @"\((\d+)\)");
                    int n = m.Success ? int.Parse(m.Groups[1].Value) : t.Contains("(max)") ? int.MaxValue : 1;
                    // Text longer than the declared length is cut without any error here. SQL
                    // Server with ANSI_WARNINGS on fails an insert into such a column with error
                    // 8152.
                    return s.Length > n ? s.Substring(0, n) : s;
            }
            return v;
        }

        /// <summary>The CLR type of a result column of the given declared type; null when the type says nothing.</summary>
        public static Type ClrType(string type)
        {
            if (type == null) return null;
            var t = type.ToLowerInvariant();
            if (t == "blob" || t == "") return null;
            if (t.Contains("char") || t.Contains("text") || t == "sysname") return typeof(string);
            if (t.StartsWith("bigint")) return typeof(long);
            if (t.Contains("int")) return typeof(int);
            if (t == "bit") return typeof(bool);
            if (t.StartsWith("float") || t == "real" || t.StartsWith("double")) return typeof(double);
            if (t.StartsWith("decimal") || t.StartsWith("numeric") || t.Contains("money")) return typeof(decimal);
            if (t.Contains("date") || t.Contains("time")) return typeof(DateTime);
            return null;
        }

        /// <summary>A value read from SQLite as a value of the result column's type.</summary>
        public static object Cast(object v, Type t)
        {
            if (IsNull(v)) return DBNull.Value;
            try
            {
                if (t == typeof(string)) return v is double d ? d.ToString(Inv) : v is byte[] bytes ? BitConverter.ToString(bytes) : v.ToString();
                if (t == typeof(DateTime))
                    return DateTime.TryParseExact(v.ToString(), DateFormat, Inv, DateTimeStyles.None, out var dt) ? dt
                        : Date(v, false) is string s ? DateTime.ParseExact(s, DateFormat, Inv) : (object)DBNull.Value;
                if (t == typeof(bool)) return Convert.ToInt64(Float(v)) != 0;
                if ((t == typeof(int) || t == typeof(long)) && v is string) v = Float(v);
                return Convert.ChangeType(v, t, Inv);
            }
            catch (Exception) { return DBNull.Value; }
        }

        /// <summary>The collation and functions that translated statements use.</summary>
        public static void Register(SqliteConnection c, Func<object, object> dbId)
        {
            // Ordinal ignore-case comparison orders text by code point. SQL Server's
            // Chinese_PRC_CI_AS is accent-sensitive and orders Chinese text by pinyin, so sort
            // order can differ from the real server.
            c.CreateCollation("TSQL", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase));
            c.CreateFunction("tsql_dt", (object x) => Run(() => Date(x, true)), true);
            c.CreateFunction("tsql_int", (object x) => Run(() => Int(x)), true);
            c.CreateFunction("tsql_float", (object x) => Run(() => Float(x)), true);
            c.CreateFunction("tsql_dtstr", (object x, object style) => Run(() => DateText(x, style)), true);
            c.CreateFunction("tsql_isnumeric", (object x) => IsNumeric(x), true);
            c.CreateFunction("tsql_db_id", (object x) => dbId(x));
            c.CreateFunction("tsql_now", () => DateTime.Now.ToString(DateFormat, Inv));
        }

        // SQLite passes on only the message of an exception thrown in a function: the number travels in it.
        static object Run(Func<object> f)
        {
            try { return f(); }
            catch (SqlServerError e) { throw new Exception("#" + e.Number + "#" + e.Message); }
        }

        /// <summary>Any exception of a statement as the SQL Server error a client would see.</summary>
        public static SqlServerError Error(Exception e)
        {
            if (e is SqlServerError se) return se;
            if (!(e is SqliteException)) return new SqlServerError(e.Message);
            var m = Regex.Match(e.Message, @"^SQLite Error \d+: '(.*)'\.?$", RegexOptions.Singleline);
            var msg = m.Success ? m.Groups[1].Value : e.Message;
            Match x;
            if ((x = Regex.Match(msg, @"#(\d+)#(.*)", RegexOptions.Singleline)).Success) return new SqlServerError(x.Groups[2].Value, int.Parse(x.Groups[1].Value));
            if ((x = Regex.Match(msg, @"no such table: (?:\w+\.)?(.+)")).Success) return new SqlServerError("Invalid object name '" + x.Groups[1].Value + "'.", 208);
            if ((x = Regex.Match(msg, @"no such column: (?:.*\.)?(.+)")).Success) return new SqlServerError("Invalid column name '" + x.Groups[1].Value + "'.", 207);
            if ((x = Regex.Match(msg, @"has no column named (.+)")).Success) return new SqlServerError("Invalid column name '" + x.Groups[1].Value + "'.", 207);
            if (msg.Contains("values were supplied")) return new SqlServerError("Column name or number of supplied values does not match table definition.", 213);
            if ((x = Regex.Match(msg, @"ambiguous column name: (?:.*\.)?(.+)")).Success) return new SqlServerError("Ambiguous column name '" + x.Groups[1].Value + "'.", 209);
            if ((x = Regex.Match(msg, @"no such function: (.+)")).Success) return new SqlServerError("'" + x.Groups[1].Value + "' is not a recognized built-in function name.", 195, 15);
            // A primary-key clash also comes out here as a UNIQUE KEY violation, named from the
            // table and column. SQL Server reports PRIMARY KEY for a key and uses the actual
            // constraint name.
            if ((x = Regex.Match(msg, @"UNIQUE constraint failed: (\w+)\.(\w+)")).Success)
                return new SqlServerError("Violation of UNIQUE KEY constraint 'UQ_" + x.Groups[1].Value + "_" + x.Groups[2].Value + "'. Cannot insert duplicate key in object 'dbo." + x.Groups[1].Value + "'.", 2627, 14);
            if ((x = Regex.Match(msg, @"NOT NULL constraint failed: (\w+)\.(\w+)")).Success)
                return new SqlServerError("Cannot insert the value NULL into column '" + x.Groups[2].Value + "', table '" + x.Groups[1].Value + "'; column does not allow nulls.", 515);
            if (msg.Contains("locked") || msg.Contains("busy")) return new SqlServerError("Lock request time out period exceeded.", 1222);
            if (msg.Contains("syntax error")) return new SqlServerError("Incorrect syntax: " + msg, 102, 15);
            return new SqlServerError(msg);
        }
    }
}
