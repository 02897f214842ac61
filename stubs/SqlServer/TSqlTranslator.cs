// SQL Server stand-in: translates the T-SQL that the site uses into SQLite's dialect. Only what the
// project's SQL needs: N'' literals, top n / top (expr) in any select (sub-queries and UNION arms included),
// newid(), getdate(), datediff(day, a, b), the dbo. prefix, SCOPE_IDENTITY(), and in the schema
// script int IDENTITY(1,1) PRIMARY KEY columns and datetime columns.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class TSqlTranslator
    {
        private const RegexOptions I = RegexOptions.IgnoreCase;

        public static string Translate(string sql)
        {
            // String literals (N'..' as '..') are set aside so that nothing inside them is translated.
            List<string> literals = new List<string>();
            string code = Regex.Replace(sql, @"(?:\bN)?('(?:[^']|'')*')", m =>
            {
                literals.Add(m.Groups[1].Value);
                return "\u0001" + (literals.Count - 1) + "\u0002";
            });
            code = Regex.Replace(code, @"\[?\bdbo\]?\.", "", I);
            code = Regex.Replace(code, @"\bnewid\s*\(\s*\)", "random()", I);
            code = Regex.Replace(code, @"\bgetdate\s*\(\s*\)", "datetime('now','localtime')", I);
            code = Regex.Replace(code, @"\bSCOPE_IDENTITY\s*\(\s*\)", m => "(select seq from identity_seq where name = '"
                + Regex.Match(code.Substring(0, m.Index), @"\binsert\s+into\s+\[?(\w+)", I | RegexOptions.RightToLeft).Groups[1].Value + "')", I);
            code = DateDiff(code);
            code = Top(code);
            return Regex.Replace(code, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>
        /// Turns a CREATE TABLE script for SQL Server into one for SQLite: an IDENTITY primary key
        /// becomes "int PRIMARY KEY" (so it reads back as Int32) numbered by a trigger from the
        /// table's row in identity_seq, so that no number is given twice, and datetime columns hold text.
        /// </summary>
        public static string TranslateSchema(string script)
        {
            StringBuilder result = new StringBuilder("CREATE TABLE identity_seq (name nvarchar(128) PRIMARY KEY, seq int NOT NULL);\n");
            foreach (string part in script.Split(';'))
            {
                string statement = Translate(Regex.Replace(part, @"\bdatetime\b", "nvarchar(50)", I));
                if (statement.Trim().Length == 0)
                {
                    continue;
                }
                Match identity = Regex.Match(statement, @"(\w+)\s+int\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)(\s+NOT\s+NULL)?\s+PRIMARY\s+KEY", I);
                if (identity.Success)
                {
                    string table = Regex.Match(statement, @"CREATE\s+TABLE\s+\[?(\w+)", I).Groups[1].Value;
                    string column = identity.Groups[1].Value;
                    string name = " WHERE name = '" + table + "'";
                    statement = statement.Replace(identity.Value, column + " int PRIMARY KEY")
                        + ";\nINSERT INTO identity_seq VALUES ('" + table + "', 0)"
                        + ";\nCREATE TRIGGER " + table + "_identity AFTER INSERT ON " + table + " WHEN new." + column
                        + " IS NULL BEGIN UPDATE identity_seq SET seq = seq + 1" + name + "; UPDATE " + table + " SET " + column
                        + " = (SELECT seq FROM identity_seq" + name + ") WHERE rowid = new.rowid; END";
                }
                result.Append(statement).Append(";\n");
            }
            return result.ToString();
        }

        private static string DateDiff(string code)
        {
            Regex datediff = new Regex(@"\bdatediff\s*\(\s*day\s*,", I);
            Match m;
            while ((m = datediff.Match(code)).Success)
            {
                int start = m.Index + m.Length;
                int comma = Scan(code, start, i => code[i] == ',');
                int close = Scan(code, comma + 1, i => false);
                string from = code.Substring(start, comma - start);
                string to = code.Substring(comma + 1, close - comma - 1);
                code = code.Substring(0, m.Index) + "CAST(julianday(date(" + to + ")) - julianday(date(" + from + ")) AS INTEGER)" + code.Substring(close + 1);
            }
            return code;
        }

        /// <summary>
        /// "select [distinct] top n ..." becomes "select [distinct] ... limit n", the limit put at the
        /// end of that select; a UNION arm is wrapped as "select * from (... limit n)". The last
        /// one is done first, so inner selects are done before the ones around them.
        /// </summary>
        private static string Top(string code)
        {
            Regex top = new Regex(@"\bselect\s+(distinct\s+)?top\s*", I);
            while (true)
            {
                MatchCollection matches = top.Matches(code);
                if (matches.Count == 0)
                {
                    return code;
                }
                Match m = matches[matches.Count - 1];
                int pos = m.Index + m.Length;
                string count;
                if (pos < code.Length && code[pos] == '(')
                {
                    int close = Scan(code, pos + 1, i => false);
                    count = code.Substring(pos, close - pos + 1);
                    pos = close + 1;
                }
                else
                {
                    count = Regex.Match(code.Substring(pos), @"^\d+").Value;
                    pos += count.Length;
                }
                int end = Scan(code, pos, i => code[i] == ';' || Regex.IsMatch(code.Substring(i), @"^union\b", I) && !char.IsLetterOrDigit(code[i - 1]));
                string select = "select " + m.Groups[1].Value + code.Substring(pos, end - pos).TrimEnd() + " limit " + count;
                if (Regex.IsMatch(code.Substring(0, m.Index), @"\bunion(\s+all)?\s*$", I) || Regex.IsMatch(code.Substring(end), @"^\s*union\b", I))
                {
                    select = "select * from (" + select + ")";
                }
                code = code.Substring(0, m.Index) + select + " " + code.Substring(end);
            }
        }

        /// <summary>
        /// From pos, finds the ")" that closes the current bracket, or the first place at this
        /// depth where stop is true.
        /// </summary>
        private static int Scan(string code, int pos, Func<int, bool> stop)
        {
            int depth = 0;
            for (int i = pos; i < code.Length; i++)
            {
                if (code[i] == '(')
                {
                    depth++;
                }
                else if (code[i] == ')')
                {
                    if (depth == 0)
                    {
                        return i;
                    }
                    depth--;
                }
                else if (depth == 0 && stop(i))
                {
                    return i;
                }
            }
            return code.Length;
        }
    }
}
