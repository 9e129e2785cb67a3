// Stand-in for SQL Server, used for running and testing this project here, where no SQL Server can be had.
// Turns a T-SQL batch into SQLite statements: only what SQLite lacks is rewritten, the rest is passed on unchanged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    static class TSql
    {
        // One pass over the batch; string literals and comments are matched as a whole, so nothing inside them is rewritten.
        static readonly Regex Token = new Regex(
            @"(?<comment>--[^\n]*|/\*.*?\*/)" +
            @"|(?:\bN)?'(?<text>(?:[^']|'')*)'" +
            @"|(?<semicolon>;)" +
            @"|(?<identity>\b(?:big)?int\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s*PRIMARY\s+KEY\b)" +
            @"|\bCONVERT\s*\(\s*n?varchar\s*(?:\(\s*\d+\s*\))?\s*,(?<convert103>[^,()']+),\s*103\s*\)" +
            @"|(?<machine>\bSERVERPROPERTY\s*\(\s*'MACHINENAME'\s*\))" +
            @"|(?<now>\bGETDATE\s*\(\s*\))",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        static readonly Regex DateText = new Regex(
            @"^(\d{4})[-/](\d{1,2})[-/](\d{1,2})(?:[ T](\d{1,2}):(\d{2})(?::(\d{2})(?:\.\d*)?)?)?$");

        // The batch's statements (split on ';'), translated for SQLite.
        public static List<string> Translate(string batch)
        {
            var statements = new List<string>();
            var current = new StringBuilder();
            int last = 0;
            foreach (Match m in Token.Matches(batch))
            {
                current.Append(batch, last, m.Index - last);
                last = m.Index + m.Length;
                if (m.Groups["semicolon"].Success)
                {
                    statements.Add(current.ToString());
                    current.Clear();
                }
                else
                    current.Append(Rewrite(m));
            }
            current.Append(batch, last, batch.Length - last);
            statements.Add(current.ToString());
            return statements.FindAll(s => s.Trim().Length > 0);
        }

        static string Rewrite(Match m)
        {
            if (m.Groups["comment"].Success)
                return " ";
            if (m.Groups["text"].Success)
                return Quote(NormalizeDate(m.Groups["text"].Value.Replace("''", "'")));
            if (m.Groups["identity"].Success)
                return "INTEGER PRIMARY KEY AUTOINCREMENT";
            if (m.Groups["convert103"].Success)
                return "strftime('%d/%m/%Y', " + m.Groups["convert103"].Value + ")";
            if (m.Groups["machine"].Success)
                return Quote(Environment.MachineName);
            return "datetime('now', 'localtime')"; // GETDATE()
        }

        static string Quote(string text)
        {
            return "'" + text.Replace("'", "''") + "'";
        }

        // A date written yyyy/MM/dd or yyyy-MM-dd, with or without a time, becomes 'yyyy-MM-dd HH:mm:ss',
        // the form dates are stored in, so that SQLite's text comparison orders them correctly.
        public static string NormalizeDate(string text)
        {
            Match m = DateText.Match(text);
            if (!m.Success)
                return text;
            var parts = new int[6];
            for (int i = 0; i < 6; i++)
                parts[i] = m.Groups[i + 1].Success ? int.Parse(m.Groups[i + 1].Value) : 0;
            return string.Format(CultureInfo.InvariantCulture, "{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}",
                parts[0], parts[1], parts[2], parts[3], parts[4], parts[5]);
        }

        public static string FormatDate(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
