// Stand-in for the ERP's SQL Server: turns the T-SQL that the plug-in and the NetOpenX50 stand-in
// send into SQLite SQL (TOP, dbo., NETSIS..KUR, ISNULL, CONVERT, GETDATE, WITH (NOLOCK), ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ErpDatabase
{
    static class SqlRewriter
    {
        const char Open = '\u0001', Close = '\u0002';

        /// <summary>Splits a batch into statements (at ';' outside strings and parentheses) and
        /// rewrites each. Parameter names are spelled as the client sent them.</summary>
        public static List<string> Rewrite(string sql, ICollection<string> parameterNames = null)
        {
            var literals = new List<string>();
            string masked = Mask(sql, literals);
            var result = new List<string>();
            foreach (var part in Split(masked))
            {
                var s = RewriteOne(part, parameterNames);
                if (s.Trim().Length > 0) result.Add(Unmask(s, literals));
            }
            return result;
        }

        /// <summary>Replaces '...' literals by placeholders so that the rewrites don't touch them.</summary>
        static string Mask(string sql, List<string> literals)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    sb.Append('\n');
                    continue;
                }
                if (c != '\'') { sb.Append(c); continue; }
                int j = i + 1;
                var lit = new StringBuilder("'");
                while (j < sql.Length)
                {
                    if (sql[j] == '\'' && j + 1 < sql.Length && sql[j + 1] == '\'') { lit.Append("''"); j += 2; continue; }
                    if (sql[j] == '\'') break;
                    lit.Append(sql[j++]);
                }
                lit.Append('\'');
                sb.Append(Open).Append(literals.Count).Append(Close);
                literals.Add(lit.ToString());
                i = j;
            }
            return sb.ToString();
        }

        static string Unmask(string s, List<string> literals) =>
            Regex.Replace(s, Open + "(\\d+)" + Close, m => literals[int.Parse(m.Groups[1].Value)]);

        static IEnumerable<string> Split(string s)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                else if (s[i] == ';' && depth == 0) { yield return s.Substring(start, i - start); start = i + 1; }
            }
            yield return s.Substring(start);
        }

        static readonly (Regex re, string to)[] Simple =
        {
            (new Regex(@"\bWITH\s*\(\s*NOLOCK\s*\)", RegexOptions.IgnoreCase), ""),
            (new Regex(@"\b\w+\.\.(?=\w)"), ""),                                  // NETSIS..KUR -> KUR
            (new Regex(@"\bdbo\.", RegexOptions.IgnoreCase), ""),
            (new Regex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase), "IFNULL("),
            (new Regex(@"\bGETDATE\s*\(\s*\)", RegexOptions.IgnoreCase), "datetime('now','localtime')"),
            (new Regex(@"\bCONVERT\s*\(\s*(\w+)\s*,", RegexOptions.IgnoreCase), "CONVERT('$1',"),
        };

        static readonly Regex Top = new Regex(@"\bSELECT\s+TOP\s+(\d+)", RegexOptions.IgnoreCase);

        static string RewriteOne(string s, ICollection<string> parameterNames)
        {
            foreach (var (re, to) in Simple) s = re.Replace(s, to);
            // SELECT TOP n ... -> SELECT ... LIMIT n at the end of that SELECT (its parenthesis or the statement)
            Match m;
            while ((m = Top.Match(s)).Success)
            {
                int depth = 0, end = s.Length;
                for (int i = m.Index + m.Length; i < s.Length; i++)
                {
                    if (s[i] == '(') depth++;
                    else if (s[i] == ')') { if (depth == 0) { end = i; break; } depth--; }
                }
                s = s.Substring(0, end) + " LIMIT " + m.Groups[1].Value + " " + s.Substring(end);
                s = s.Substring(0, m.Index) + "SELECT " + s.Substring(m.Index + m.Length);
            }
            if (parameterNames != null && parameterNames.Count > 0)
                s = Regex.Replace(s, @"@\w+", p =>
                {
                    foreach (var n in parameterNames)
                        if (string.Equals(n, p.Value, StringComparison.OrdinalIgnoreCase)) return n;
                    return p.Value;
                });
            return s;
        }

        // ---- functions registered on each SQLite connection ----

        /// <summary>Dates are stored as 'yyyy-MM-dd HH:mm:ss' text so comparisons and ORDER BY work.</summary>
        public static string FormatDate(DateTime d) =>
            d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        static readonly string[] IsoFormats = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF" };
        static readonly string[] DayFirstFormats = { "d/M/yyyy", "d/M/yyyy H:m:s", "d.M.yyyy", "d.M.yyyy H:m:s" };

        public static bool TryParseDate(string text, int style, out DateTime d)
        {
            text = text.Trim();
            if (style == 103)
                return DateTime.TryParseExact(text, DayFirstFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
            return DateTime.TryParseExact(text, IsoFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
        }

        /// <summary>CONVERT(type, value[, style]) after the rewrite turned the type into a string.</summary>
        public static object Convert(string type, object value, long style)
        {
            if (value == null || value is DBNull) return null;
            type = type.ToLowerInvariant();
            string text = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            switch (type)
            {
                case "date": case "datetime":
                    if (!TryParseDate(text, (int)style, out var d))
                        throw new InvalidOperationException("Conversion failed when converting date and/or time from character string.");
                    return FormatDate(type == "date" ? d.Date : d);
                default:
                    return text;
            }
        }

        public static long IsNumeric(object value)
        {
            if (value == null || value is DBNull) return 0;
            if (value is long || value is double) return 1;
            var s = System.Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            return s.Length > 0 && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? 1 : 0;
        }
    }
}
