// Stand-in for Microsoft SQL Server: turns the program's T-SQL into PostgreSQL (the rewrites of
// shared/notes/sql-surface.md §4 and §7) and builds FOR XML AUTO, ELEMENTS results.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    enum K { Word, QId, Str, Num, Param, Op }

    record Tok(K K, string T)
    {
        public bool Is(string w) => (K == K.Word || K == K.Op) && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
    }

    static class TSql
    {
        public static List<Tok> Lex(string s)
        {
            var r = new List<Tok>();
            for (int i = 0; i < s.Length;)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && At(s, i + 1) == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
                if (c == '/' && At(s, i + 1) == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; continue; }
                int st = i;
                if ((c == 'N' || c == 'n') && At(s, i + 1) == '\'') { i++; c = '\''; st = i; }
                if (c == '\'' || c == '"' || c == '[')
                {
                    char end = c == '[' ? ']' : c; var b = new StringBuilder(); i++;
                    while (i < s.Length)
                    {
                        if (s[i] == end) { if (At(s, i + 1) == end) { b.Append(end); i += 2; continue; } i++; break; }
                        b.Append(s[i++]);
                    }
                    r.Add(new Tok(c == '\'' ? K.Str : K.QId, b.ToString()));
                }
                else if (char.IsDigit(c) || c == '.' && char.IsDigit(At(s, i + 1)))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    r.Add(new Tok(K.Num, s[st..i]));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
                {
                    i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '@' || s[i] == '$')) i++;
                    r.Add(new Tok(c == '@' ? K.Param : K.Word, s[st..i]));
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                    if (two is "<=" or ">=" or "<>" or "!=" or "::" or "||") { r.Add(new Tok(K.Op, two)); i += 2; }
                    else { r.Add(new Tok(K.Op, c.ToString())); i++; }
                }
            }
            return r;
        }

        static char At(string s, int i) => i < s.Length ? s[i] : '\0';

        /// <summary>Splits a batch into statements on top-level semicolons.</summary>
        public static List<List<Tok>> Split(List<Tok> t)
        {
            var r = new List<List<Tok>>(); var cur = new List<Tok>(); int depth = 0;
            foreach (Tok x in t)
            {
                if (x.Is("(")) depth++; else if (x.Is(")")) depth--;
                if (x.Is(";") && depth == 0) { if (cur.Count > 0) r.Add(cur); cur = new List<Tok>(); }
                else cur.Add(x);
            }
            if (cur.Count > 0) r.Add(cur);
            return r;
        }

        public static string Literal(object v) => v == null || v is DBNull ? "NULL" : v switch
        {
            byte[] b => "'\\x" + Convert.ToHexString(b) + "'",
            DateTime d => "'" + d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'",
            _ => "'" + TdsOut.Text(v).Replace("\0", "").Replace("'", "''") + "'"
        };

        /// <summary>PostgreSQL folds only ASCII A-Z.</summary>
        public static string Fold(string s) => new string(s.Select(c => c >= 'A' && c <= 'Z' ? (char)(c + 32) : c).ToArray());

        /// <summary>Statement tokens with the parameters put in as untyped literals.</summary>
        public static List<Tok> Inline(List<Tok> t, IDictionary<string, object> pars)
        {
            var r = new List<Tok>();
            foreach (Tok x in t)
            {
                if (x.K == K.Param && pars != null && pars.TryGetValue(x.T.ToLowerInvariant(), out object v))
                    r.Add(v == null || v is DBNull ? new Tok(K.Word, "NULL") : v is string || v is DateTime ? new Tok(K.Str, TdsOut.Text(v))
                        : new Tok(K.Num, Literal(v)));
                else if (x.K == K.Param && (x.T.Equals("@@identity", StringComparison.OrdinalIgnoreCase)))
                    r.AddRange(Lex("lastval()"));
                else r.Add(x);
            }
            return r;
        }

        static int Close(List<Tok> t, int open)
        {
            for (int d = 0, i = open; i < t.Count; i++)
            {
                if (t[i].Is("(")) d++;
                else if (t[i].Is(")") && --d == 0) return i;
            }
            return t.Count - 1;
        }

        static int OpenOf(List<Tok> t, int close)
        {
            for (int d = 0, i = close; i >= 0; i--)
            {
                if (t[i].Is(")")) d++;
                else if (t[i].Is("(") && --d == 0) return i;
            }
            return 0;
        }

        static List<List<Tok>> Args(List<Tok> t, int open, int close)
        {
            var r = new List<List<Tok>> { new List<Tok>() };
            for (int i = open + 1, d = 0; i < close; i++)
            {
                if (t[i].Is("(")) d++; else if (t[i].Is(")")) d--;
                if (t[i].Is(",") && d == 0) r.Add(new List<Tok>()); else r[^1].Add(t[i]);
            }
            return r;
        }

        static string PgType(List<Tok> t)
        {
            string n = t.Count > 0 ? t[0].T.ToLowerInvariant() : "";
            string size = t.Count > 1 ? Join(t.Skip(1).ToList()).Replace("max", "") : "";
            if (size.Replace(" ", "") == "()") size = "";
            return n switch
            {
                "datetime" or "smalldatetime" or "datetime2" => "timestamp",
                "money" or "smallmoney" => "numeric(19,4)",
                "nvarchar" or "varchar" or "nchar" or "char" => size == "" ? "text" : "varchar" + size,
                "ntext" or "text" or "sysname" => "text",
                "tinyint" => "smallint",
                "bit" => "boolean",
                "float" => "float8",
                "uniqueidentifier" => "uuid",
                "image" or "varbinary" or "binary" => "bytea",
                _ => Join(t)
            };
        }

        static bool IsText(List<Tok> type) => type.Count > 0 && type[0].T.ToLowerInvariant() is "nvarchar" or "varchar" or "nchar" or "char";

        /// <summary>Rewrites one statement (parameters already inlined) into PostgreSQL.</summary>
        public static string Rewrite(List<Tok> src, Func<string, string> column)
        {
            var t = Funcs(src);
            var o = new List<Tok>();
            string top = null; int topDepth = -1; var depthStack = new Stack<string>();
            bool inSet = false; int depth = 0;
            for (int i = 0; i < t.Count; i++)
            {
                Tok x = t[i];
                if (x.Is("dbo") && i + 2 < t.Count && t[i + 1].Is(".")) { i++; continue; }
                if (x.Is("(")) { depth++; depthStack.Push(top); top = null; }
                if (x.Is(")"))
                {
                    if (top != null) o.AddRange(Lex(" LIMIT " + top));
                    top = depthStack.Count > 0 ? depthStack.Pop() : null; depth--;
                }
                if (x.Is("top") && i + 1 < t.Count)
                {
                    int j = i + 1;
                    if (t[j].Is("(")) { top = Join(t.GetRange(j + 1, Close(t, j) - j - 1)); i = Close(t, j); }
                    else { top = t[j].T; i = j; }
                    continue;
                }
                if (x.Is("set") && depth == 0) inSet = true;
                if (x.Is("where") || x.Is("from")) inSet = false;
                if (x.K == K.QId || x.K == K.Word && column(x.T) != null)
                {
                    string name = column(x.T) ?? Fold(x.T);
                    o.Add(new Tok(K.QId, name)); continue;
                }
                if (x.K == K.Str && o.Count > 0 && o[^1].Is("as")) { o.Add(new Tok(K.QId, x.T)); continue; }
                if (x.Is("+") && (o.Count > 0 && o[^1].K == K.Str || i + 1 < t.Count && t[i + 1].K == K.Str)) { o.Add(new Tok(K.Op, "||")); continue; }
                if (x.Is("like"))
                {
                    bool not = o.Count > 0 && o[^1].Is("not");
                    if (not) o.RemoveAt(o.Count - 1);
                    CastLeft(o, "::text");
                    o.Add(new Tok(K.Word, not ? "NOT ILIKE" : "ILIKE"));
                    for (int j = i + 1; j < t.Count && t[j].K == K.Str; j += 2)
                    {
                        t[j] = new Tok(K.Str, LikePattern(t[j].T));
                        if (j + 1 >= t.Count || !t[j + 1].Is("+") && !t[j + 1].Is("||")) break;
                    }
                    continue;
                }
                // case-insensitive like the server's collation, but a date is compared as the column's own type
                if ((x.Is("=") || x.Is("<>") || x.Is("!=")) && !inSet && i + 1 < t.Count && t[i + 1].K == K.Str
                    && !Regex.IsMatch(t[i + 1].T, @"^\d{4}-\d\d-\d\d( |$)")
                    && (i + 2 >= t.Count || !(t[i + 2].Is("+") || t[i + 2].Is("||") || t[i + 2].Is("::"))) && o.Count > 0 && o[^1].K != K.Str)
                {
                    int s = CastLeft(o, "");
                    if (s >= 0)
                    {
                        o.Insert(s, new Tok(K.Word, "lower")); o.Insert(s + 1, new Tok(K.Op, "("));
                        o.AddRange(Lex("::text)"));
                        o.Add(x); o.AddRange(Lex("lower(")); o.Add(t[i + 1]); o.Add(new Tok(K.Op, ")"));
                        i++; continue;
                    }
                }
                o.Add(x);
            }
            if (top != null) o.AddRange(Lex(" LIMIT " + top));
            return Join(o);
        }

        /// <summary>
        /// Only the bracket escapes [%], [_] and [[] are turned into ILIKE form. Any other bracket
        /// expression stays literal in this stub, such as a range [a-c] or a negated set [^a]. SQL
        /// Server's LIKE treats such an expression as a character class.
        /// </summary>
        static string LikePattern(string p) =>
            p.Replace("\\", "\\\\").Replace("[%]", "\\%").Replace("[_]", "\\_").Replace("[[]", "[");

        /// <summary>Finds the operand ending o (name, qualified name or call) and appends cast; returns its start or -1.</summary>
        static int CastLeft(List<Tok> o, string cast)
        {
            int s = o.Count - 1;
            if (s < 0) return -1;
            if (o[s].Is(")")) { s = OpenOf(o, s); if (s > 0 && o[s - 1].K == K.Word && !IsKeyword(o[s - 1].T)) s--; }
            else if (o[s].K == K.Word || o[s].K == K.QId) { while (s >= 2 && o[s - 1].Is(".")) s -= 2; }
            else return -1;
            if (o[s].K == K.Word && IsKeyword(o[s].T)) return -1;
            if (cast != "") o.AddRange(Lex(cast));
            return s;
        }

        static bool IsKeyword(string w) => w.ToLowerInvariant() is "and" or "or" or "not" or "where" or "on" or "when" or "then" or "else" or "case" or "select" or "null" or "end" or "in" or "exists" or "like" or "is";

        /// <summary>Function-call rewrites, applied inside out.</summary>
        static List<Tok> Funcs(List<Tok> t)
        {
            var o = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                Tok x = t[i];
                bool call = x.K == K.Word && i + 1 < t.Count && t[i + 1].Is("(");
                if (!call) { o.Add(x); continue; }
                int c = Close(t, i + 1);
                var a = Args(t, i + 1, c).Select(Funcs).ToList();
                string f = x.T.ToLowerInvariant();
                string A(int n) => Join(a[n]);
                // CHARINDEX keeps only its first two arguments here, so the optional third start
                // position that SQL Server honours is dropped. When CONVERT targets a character
                // type, its style number goes to pg_temp.conv. That helper knows a handful of date
                // styles and gives its default form for any other. SQL Server instead applies the
                // requested style; style 101, for example, gives mm/dd/yyyy.
                string rep = f switch
                {
                    "convert" when a.Count >= 2 && IsText(a[0]) => Cut(a[0], "pg_temp.conv(" + A(1) + "," + (a.Count > 2 ? A(2) : "0") + ")"),
                    "convert" when a.Count >= 2 => "cast(" + A(1) + " as " + PgType(a[0]) + ")",
                    "cast" when a[0].Count > 2 => CastRep(a[0]),
                    "str" => "lpad(cast(round(cast(" + A(0) + " as numeric)," + (a.Count > 2 ? A(2) : "0") + ") as text)," + (a.Count > 1 ? A(1) : "10") + ")",
                    "count" => "cast(count(" + string.Join(",", a.Select(Join)) + ") as int)",
                    "getdate" => "localtimestamp",
                    "isnull" => "coalesce(" + A(0) + "," + A(1) + ")",
                    "len" => "length(rtrim(" + A(0) + "))",
                    "charindex" => "strpos(" + A(1) + "," + A(0) + ")",
                    "scope_identity" => "lastval()",
                    "year" or "month" or "day" => "cast(extract(" + f + " from " + A(0) + ") as int)",
                    _ => null
                };
                if (rep == null) { o.Add(x); o.Add(t[i + 1]); for (int n = 0; n < a.Count; n++) { if (n > 0) o.Add(new Tok(K.Op, ",")); o.AddRange(a[n]); } o.Add(t[c]); }
                else o.AddRange(Lex(rep));
                i = c;
            }
            return o;
        }

        static string CastRep(List<Tok> a)
        {
            int k = a.FindLastIndex(z => z.Is("as"));
            var expr = Join(a.GetRange(0, k)); var type = a.GetRange(k + 1, a.Count - k - 1);
            return IsText(type) ? Cut(type, "pg_temp.conv(" + expr + ",0)") : "cast(" + expr + " as " + PgType(type) + ")";
        }

        /// <summary>varchar(n): the first n characters.</summary>
        static string Cut(List<Tok> type, string e) => type.Count > 3 && type[2].K == K.Num ? "left(" + e + "," + type[2].T + ")" : e;

        public static string Join(List<Tok> t)
        {
            var b = new StringBuilder();
            for (int i = 0; i < t.Count; i++)
            {
                Tok x = t[i];
                if (i > 0 && !x.Is(".") && !x.Is("::") && !t[i - 1].Is(".") && !t[i - 1].Is("::") && !(x.Is("(") && t[i - 1].K == K.Word)) b.Append(' ');
                b.Append(x.K switch
                {
                    K.Str => "'" + x.T.Replace("'", "''") + "'",
                    K.QId => "\"" + x.T.Replace("\"", "\"\"") + "\"",
                    _ => x.T
                });
            }
            return b.ToString();
        }

        /// <summary>Helpers the rewrites call, created in each session's temporary schema.</summary>
        public const string Helpers = @"
create function pg_temp.conv(x timestamp, s int) returns text language sql immutable as $$
 select to_char(x, case s when 102 then 'YYYY.MM.DD' when 112 then 'YYYYMMDD' when 120 then 'YYYY-MM-DD HH24:MI:SS'
  when 121 then 'YYYY-MM-DD HH24:MI:SS.MS' when 105 then 'DD-MM-YYYY' when 104 then 'DD.MM.YYYY' when 103 then 'DD/MM/YYYY'
  when 108 then 'HH24:MI:SS' when 23 then 'YYYY-MM-DD' else 'Mon DD YYYY HH12:MIAM' end) $$;
create function pg_temp.conv(x text, s int) returns text language sql immutable as $$ select x $$;
create function pg_temp.conv(x numeric, s int) returns text language sql immutable as $$
 select case when scale(x) = 4 then round(x, 2)::text else x::text end $$;
create function pg_temp.conv(x boolean, s int) returns text language sql immutable as $$ select case when x then '1' else '0' end $$;";

        // ---- FOR XML AUTO, ELEMENTS ----

        /// <summary>Removes a trailing FOR XML AUTO[, ELEMENTS]; returns whether it was there.</summary>
        public static bool StripForXml(List<Tok> t)
        {
            // Only FOR XML AUTO is recognised here. FOR XML RAW, PATH or EXPLICIT is left in the
            // statement, while SQL Server accepts those modes as well.
            for (int i = 0; i + 2 < t.Count; i++)
                if (t[i].Is("for") && t[i + 1].Is("xml") && t[i + 2].Is("auto")) { t.RemoveRange(i, t.Count - i); return true; }
            return false;
        }

        /// <summary>For each select-list item: the element it belongs to (null: the current one) and its name as written.</summary>
        public static List<(string table, string name)> SelectList(List<Tok> t, out List<string> tables)
        {
            int i = t.FindIndex(x => x.Is("select")) + 1;
            if (t[i].Is("distinct")) i++;
            if (t[i].Is("top")) i += t[i + 1].Is("(") ? Close(t, i + 1) - i + 1 : 2;
            int from = i; for (int d = 0; from < t.Count; from++) { if (t[from].Is("(")) d++; else if (t[from].Is(")")) d--; else if (d == 0 && t[from].Is("from")) break; }
            var alias = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            tables = new List<string>();
            for (int j = from + 1; j < t.Count && !(t[j].Is("where") || t[j].Is("order") || t[j].Is("group")); j++)
            {
                bool start = j == from + 1 || t[j - 1].Is("join") || t[j - 1].Is(",");
                if (!start || t[j].K != K.Word && t[j].K != K.QId) continue;
                if (t[j].Is("dbo") && j + 2 < t.Count && t[j + 1].Is(".")) j += 2;
                string tab = t[j].T, al = tab; int k = j + 1;
                if (k < t.Count && t[k].Is("as")) k++;
                if (k < t.Count && (t[k].K == K.QId || t[k].K == K.Word && !IsClause(t[k].T))) al = t[k].T;
                alias[al] = al; alias[tab] = al; tables.Add(al);
            }
            var items = new List<(string, string)>();
            var args = Args(t, i - 1, from);
            foreach (var a in args)
            {
                string name = a[^1].T, table = null;
                bool alias1 = a.Count >= 2 && (a[^1].K == K.Word && !a[^1].Is("end") || a[^1].K == K.QId || a[^1].K == K.Str)
                    && !a[^2].Is(".") && !(a[^2].K == K.Op && !a[^2].Is(")"));
                if (!alias1 && a.Count >= 2 && !a[^2].Is(".")) name = "";
                if (a.Count == 3 && a[1].Is(".") && alias.TryGetValue(a[0].T, out string al)) table = al;
                else if (a.Count == 1 && tables.Count == 1) table = tables[0];
                items.Add((table, name));
            }
            return items;
        }

        static bool IsClause(string w) => w.ToLowerInvariant() is "on" or "left" or "right" or "inner" or "outer" or "full" or "cross" or "join" or "where" or "order" or "group" or "for" or "having" or "union";

        static string XmlName(string n)
        {
            var b = new StringBuilder();
            for (int i = 0; i < n.Length; i++)
            {
                char c = n[i];
                bool ok = char.IsLetter(c) || c == '_' || i > 0 && (char.IsDigit(c) || c == '-' || c == '.');
                b.Append(ok ? c.ToString() : "_x" + ((int)c).ToString("X4") + "_");
            }
            return b.ToString();
        }

        static string XmlValue(object v) => System.Security.SecurityElement.Escape(v switch
        {
            DateTime d => d.ToString("yyyy-MM-ddTHH:mm:ss" + (d.Millisecond > 0 ? ".fff" : ""), CultureInfo.InvariantCulture),
            _ => TdsOut.Text(v)
        });

        /// <summary>Builds the AUTO-mode, ELEMENTS XML of the rows: nested by table in order of first appearance.</summary>
        public static string AutoXml(List<(string table, string name)> items, List<object[]> rows, List<string> tables)
        {
            var level = new List<string>(); var colLevel = new int[items.Count];
            for (int c = 0; c < items.Count; c++)
            {
                string tab = items[c].table;
                if (tab == null) { if (level.Count == 0) level.Add(tables.Count > 0 ? tables[0] : "row"); colLevel[c] = level.Count - 1; continue; }
                if (!level.Contains(tab)) level.Add(tab);
                colLevel[c] = level.IndexOf(tab);
            }
            var b = new StringBuilder(); object[] prev = null; int open = 0;
            foreach (object[] r in rows)
            {
                int same = 0;
                if (prev != null)
                    while (same < open && Enumerable.Range(0, items.Count).Where(c => colLevel[c] == same).All(c => Equals(r[c], prev[c]))) same++;
                for (int l = open - 1; l >= same; l--) b.Append("</" + XmlName(level[l]) + ">");
                open = same;
                for (int l = same; l < level.Count; l++)
                {
                    var cols = Enumerable.Range(0, items.Count).Where(c => colLevel[c] == l).ToList();
                    if (l > 0 && cols.All(c => r[c] is DBNull)) break;
                    b.Append("<" + XmlName(level[l]) + ">");
                    foreach (int c in cols)
                        if (!(r[c] is DBNull)) b.Append("<" + XmlName(items[c].name) + ">" + XmlValue(r[c]) + "</" + XmlName(items[c].name) + ">");
                    open = l + 1;
                }
                prev = r;
            }
            for (int l = open - 1; l >= 0; l--) b.Append("</" + XmlName(level[l]) + ">");
            return b.ToString();
        }
    }
}
