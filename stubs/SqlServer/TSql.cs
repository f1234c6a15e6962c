// Stands in for Microsoft SQL Server for the galnorel tests and runs.
// This file: the T-SQL side. A tokenizer, a statement splitter that knows where T-SQL statements
// start (they may follow each other with no separator), and the rewrites that turn one T-SQL
// statement into SQLite SQL with SQL Server's meaning (names, functions, TOP, '+', dates, ...).
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

enum TK { Word, QIdent, Str, Num, Var, Op, Raw }

sealed class Tok
{
    public readonly TK K;
    public readonly string V;
    public Tok(TK k, string v) { K = k; V = v; }
    public bool Is(string w) => K == TK.Word && string.Equals(V, w, StringComparison.OrdinalIgnoreCase);
    public bool IsOp(string o) => K == TK.Op && V == o;
    public bool IsName => (K == TK.Word && !TSql.Keywords.Contains(V)) || K == TK.QIdent;
    public string Upper => V.ToUpperInvariant();
    public string Sql => K switch
    {
        TK.QIdent => "\"" + V.Replace("\"", "\"\"") + "\"",
        TK.Str => "'" + V.Replace("'", "''") + "'",
        TK.Var => V.ToLowerInvariant(),
        TK.Word => V.All(ch => ch < 128 && (char.IsLetterOrDigit(ch) || ch == '_')) ? V : TSql.Quote(V),
        _ => V
    };
    public override string ToString() => Sql;
    public static Tok W(string v) => new(TK.Word, v);
    public static Tok O(string v) => new(TK.Op, v);
    public static Tok S(string v) => new(TK.Str, v);
    public static Tok Q(string v) => new(TK.QIdent, v);
    public static Tok R(string v) => new(TK.Raw, v);
}

abstract class Stmt { }
sealed class SimpleStmt : Stmt { public List<Tok> T; }
sealed class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then, Else; }
sealed class BlockStmt : Stmt { public List<Stmt> Body = new(); }

/// <summary>What the engine needs to know about the catalog while translating.</summary>
interface ISchema
{
    string Catalog { get; }
    TableInfo Table(string schema, string name);
    string Attach(string catalog);   // schema name to use for another catalog, null for the current one
    int TranCount { get; }
    int Spid { get; }
}

sealed class TableInfo
{
    public string Schema, Name;
    public List<ColInfo> Cols = new();
    public ColInfo Col(string n) => Cols.FirstOrDefault(c => string.Equals(c.Name, n, StringComparison.OrdinalIgnoreCase));
    public ColInfo Identity => Cols.FirstOrDefault(c => c.IsIdentity);
}

sealed class ColInfo { public string Name, Type, Default; public bool NotNull, IsIdentity; }

/// <summary>A table named in a statement, with the alias it goes by.</summary>
sealed record TableRef(string Alias, TableInfo Table);

/// <summary>What a SELECT's list says about its columns: a type for computed ones, which have no name.</summary>
sealed class SelectInfo { public List<string> Hints = new(); public List<bool> Unnamed = new(); }

static class TSql
{
    public static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
    {
        "ADD","ALL","ALTER","AND","ANY","AS","ASC","BEGIN","BETWEEN","BY","CASE","CHECK","COLLATE","COLUMN","COMMIT",
        "CONSTRAINT","CREATE","CROSS","DECLARE","DEFAULT","DELETE","DESC","DISTINCT","DROP","ELSE","END","ESCAPE",
        "EXCEPT","EXEC","EXECUTE","EXISTS","FOREIGN","FROM","FULL","GROUP","HAVING","IF","IN","INNER","INSERT",
        "INTERSECT","INTO","IS","JOIN","KEY","LEFT","LIKE","LIMIT","NOT","NULL","OFFSET","ON","OR","ORDER","OUTER",
        "PRIMARY","PRINT","REFERENCES","RETURN","RIGHT","ROLLBACK","SELECT","SET","TABLE","THEN","TOP","TRUNCATE",
        "UNION","UNIQUE","UPDATE","USE","VALUES","WHEN","WHERE","WHILE","WITH","APPLY","OVER"
    };

    static readonly HashSet<string> StartWords = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT","INSERT","UPDATE","DELETE","CREATE","ALTER","DROP","IF","TRUNCATE","SET","DECLARE","EXEC","EXECUTE",
        "BEGIN","PRINT","WHILE","USE","RETURN","COMMIT","ROLLBACK","SAVE","GRANT","MERGE"
    };

    // ---------------------------------------------------------------- tokenizer
    public static List<Tok> Tokenize(string s)
    {
        var r = new List<Tok>();
        int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*')
            {
                int depth = 0;
                do
                {
                    if (i + 1 < n && s[i] == '/' && s[i + 1] == '*') { depth++; i += 2; }
                    else if (i + 1 < n && s[i] == '*' && s[i + 1] == '/') { depth--; i += 2; }
                    else i++;
                } while (i < n && depth > 0);
                continue;
            }
            if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
            if (c == '\'' || c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : c;
                var sb = new StringBuilder();
                i++;
                while (i < n)
                {
                    if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                r.Add(new Tok(c == '\'' ? TK.Str : TK.QIdent, sb.ToString()));
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                int st = i;
                if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
                    string hex = s.Substring(st + 2, i - st - 2);
                    r.Add(Tok.R("X'" + (hex.Length % 2 == 1 ? "0" : "") + hex + "'"));
                    continue;
                }
                while (i < n && char.IsDigit(s[i])) i++;
                if (i < n && s[i] == '.') { i++; while (i < n && char.IsDigit(s[i])) i++; }
                if (i + 1 < n && (s[i] == 'e' || s[i] == 'E') && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '+' || s[i + 1] == '-') && i + 2 < n && char.IsDigit(s[i + 2]))))
                { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                r.Add(new Tok(TK.Num, s.Substring(st, i - st)));
            }
            else if (c == '@')
            {
                int st = i++;
                if (i < n && s[i] == '@') i++;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@')) i++;
                r.Add(new Tok(TK.Var, s.Substring(st, i - st)));
            }
            else if (char.IsLetter(c) || c == '_' || c == '#')
            {
                int st = i++;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@')) i++;
                r.Add(new Tok(TK.Word, s.Substring(st, i - st)));
            }
            else
            {
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "+=" or "-=" or "*=" or "/=" or "%=" or "||")
                { r.Add(Tok.O(two)); i += 2; }
                else { r.Add(Tok.O(c.ToString())); i++; }
            }
        }
        return r;
    }

    public static string Render(IEnumerable<Tok> t)
    {
        var sb = new StringBuilder();
        Tok prev = null;
        foreach (var k in t)
        {
            bool glue = prev != null && (prev.IsOp(".") || k.IsOp(".") || (k.IsOp("(") && prev.K == TK.Word) || k.IsOp(",") || k.IsOp(")") || prev.IsOp("("));
            if (prev != null && !glue) sb.Append(' ');
            sb.Append(k.Sql);
            prev = k;
        }
        return sb.ToString();
    }

    // ---------------------------------------------------------------- splitter
    public static List<Stmt> Split(List<Tok> t)
    {
        var list = new List<Stmt>();
        int i = 0;
        while (i < t.Count)
        {
            int before = i;
            var s = ParseStmt(t, ref i);
            if (s != null) list.Add(s);
            if (i == before) i++;  // a stray END or ELSE: skip it
        }
        return list;
    }

    static Stmt ParseStmt(List<Tok> t, ref int i)
    {
        while (i < t.Count && t[i].IsOp(";")) i++;
        if (i >= t.Count) return null;
        var first = t[i];
        if (first.Is("END") || first.Is("ELSE")) return null;
        if (first.Is("IF"))
        {
            int s = ++i, depth = 0;
            while (i < t.Count)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")")) depth--;
                else if (depth == 0 && i > s && t[i].K == TK.Word && StartWords.Contains(t[i].V)) break;
                i++;
            }
            var st = new IfStmt { Cond = t.GetRange(s, i - s) };
            st.Then = ParseStmt(t, ref i);
            int j = i;
            while (j < t.Count && t[j].IsOp(";")) j++;
            if (j < t.Count && t[j].Is("ELSE")) { i = j + 1; st.Else = ParseStmt(t, ref i); }
            return st;
        }
        if (first.Is("BEGIN") && !(i + 1 < t.Count && (t[i + 1].Is("TRAN") || t[i + 1].Is("TRANSACTION") || t[i + 1].Is("DISTRIBUTED"))))
        {
            i++;
            var b = new BlockStmt();
            while (i < t.Count)
            {
                while (i < t.Count && t[i].IsOp(";")) i++;
                if (i >= t.Count) break;
                if (t[i].Is("END")) { i++; break; }
                int before = i;
                var s = ParseStmt(t, ref i);
                if (s != null) b.Body.Add(s);
                if (i == before) i++;
            }
            return b;
        }
        int start = i++, d = 0, caseDepth = 0;
        while (i < t.Count)
        {
            var k = t[i];
            if (k.IsOp("(")) d++;
            else if (k.IsOp(")")) d--;
            else if (d == 0 && k.IsOp(";")) break;
            else if (d == 0 && k.K == TK.Word)
            {
                if (k.Is("CASE")) caseDepth++;
                else if (k.Is("END")) { if (caseDepth > 0) caseDepth--; else break; }
                else if (caseDepth == 0 && k.Is("ELSE")) break;
                else if (caseDepth == 0 && StartWords.Contains(k.V) && !Continues(t, start, i)) break;
            }
            i++;
        }
        return new SimpleStmt { T = t.GetRange(start, i - start) };
    }

    static bool SeenAtTop(List<Tok> t, int from, int to, params string[] words)
    {
        int d = 0;
        for (int i = from; i < to; i++)
        {
            if (t[i].IsOp("(")) d++;
            else if (t[i].IsOp(")")) d--;
            else if (d == 0 && t[i].K == TK.Word && words.Any(w => t[i].Is(w))) return true;
        }
        return false;
    }

    /// <summary>Does the start word at <paramref name="i"/> continue the statement begun at <paramref name="start"/>?</summary>
    static bool Continues(List<Tok> t, int start, int i)
    {
        var f = t[start];
        var prev = t[i - 1];
        var k = t[i];
        if (k.Is("SELECT"))
            return prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT")
                || (f.Is("INSERT") && !SeenAtTop(t, start + 1, i, "VALUES", "SELECT", "EXEC", "EXECUTE"))
                || (f.Is("WITH") && !SeenAtTop(t, start + 1, i, "SELECT", "INSERT", "UPDATE", "DELETE"))
                || (f.Is("CREATE") && prev.Is("AS"));
        if (k.Is("INSERT") || k.Is("UPDATE") || k.Is("DELETE"))
            return f.Is("WITH") && !SeenAtTop(t, start + 1, i, "SELECT", "INSERT", "UPDATE", "DELETE");
        if (k.Is("SET"))
            return f.Is("UPDATE") && !SeenAtTop(t, start + 1, i, "SET");
        if (k.Is("ALTER") || k.Is("DROP"))
            return f.Is("ALTER") && start + 1 < t.Count && t[start + 1].Is("TABLE") && AfterName(t, start + 2) == i;
        if (k.Is("IF"))
            return prev.Is("TABLE") || prev.Is("VIEW") || prev.Is("INDEX") || prev.Is("PROCEDURE");
        if (k.Is("EXEC") || k.Is("EXECUTE"))
            return f.Is("INSERT") && !SeenAtTop(t, start + 1, i, "VALUES", "SELECT");
        return false;
    }

    /// <summary>Index just after a (possibly dotted) name starting at <paramref name="i"/>.</summary>
    public static int AfterName(List<Tok> t, int i)
    {
        if (i < t.Count && (t[i].K == TK.Word || t[i].K == TK.QIdent)) i++;
        while (i < t.Count && t[i].IsOp("."))
        {
            i++;
            if (i < t.Count && (t[i].K == TK.Word || t[i].K == TK.QIdent)) i++;
        }
        return i;
    }

    public static int Match(List<Tok> t, int open)
    {
        int d = 0;
        for (int i = open; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) d++;
            else if (t[i].IsOp(")") && --d == 0) return i;
        }
        return t.Count - 1;
    }

    /// <summary>Indices of the top-level (depth 0) tokens that satisfy <paramref name="p"/>.</summary>
    public static int FindTop(List<Tok> t, int from, Func<Tok, bool> p, int to = -1)
    {
        if (to < 0) to = t.Count;
        int d = 0;
        for (int i = from; i < to; i++)
        {
            if (t[i].IsOp("(")) d++;
            else if (t[i].IsOp(")")) d--;
            else if (d == 0 && p(t[i])) return i;
        }
        return -1;
    }

    public static List<List<Tok>> SplitTop(List<Tok> t, string sep = ",")
    {
        var r = new List<List<Tok>>();
        var cur = new List<Tok>();
        int d = 0;
        foreach (var k in t)
        {
            if (k.IsOp("(")) d++;
            else if (k.IsOp(")")) d--;
            if (d == 0 && k.IsOp(sep)) { r.Add(cur); cur = new List<Tok>(); continue; }
            cur.Add(k);
        }
        if (cur.Count > 0 || r.Count > 0) r.Add(cur);
        return r;
    }

    public static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    public static string Lit(string s) => "'" + s.Replace("'", "''") + "'";
}

/// <summary>Rewrites T-SQL statements (as tokens) into SQLite SQL for one session's catalog.</summary>
sealed class Translator
{
    readonly ISchema db;
    public Translator(ISchema db) { this.db = db; }

    static readonly Dictionary<string, string> Views = new(StringComparer.OrdinalIgnoreCase)
    {
        ["INFORMATION_SCHEMA.TABLES"] = "tsql_is_tables",
        ["INFORMATION_SCHEMA.COLUMNS"] = "tsql_is_columns",
        ["sys.objects"] = "tsql_sys_objects",
    };

    // ---------------------------------------------------------------- names
    /// <summary>dbo. goes away, catalog..table attaches the other catalog, INFORMATION_SCHEMA/sys views map to ours.</summary>
    public List<Tok> Names(List<Tok> t)
    {
        var r = new List<Tok>();
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (!((k.K == TK.Word || k.K == TK.QIdent) && i + 1 < t.Count && t[i + 1].IsOp(".")) || (i > 0 && t[i - 1].IsOp(".")))
            { r.Add(k); continue; }
            var parts = new List<Tok> { k };
            int j = i + 1;
            while (j < t.Count && t[j].IsOp("."))
            {
                j++;
                if (j < t.Count && (t[j].K == TK.Word || t[j].K == TK.QIdent || t[j].IsOp("*"))) { parts.Add(t[j]); j++; }
                else parts.Add(null);
            }
            i = j - 1;
            r.AddRange(ResolveName(parts));
        }
        return r;
    }

    List<Tok> ResolveName(List<Tok> parts)
    {
        static bool IsDbo(Tok p) => p == null || (p.K is TK.Word or TK.QIdent && string.Equals(p.V, "dbo", StringComparison.OrdinalIgnoreCase));
        if (parts.Count >= 2 && parts[^1] != null && parts[^2] != null && Views.TryGetValue(parts[^2].V + "." + parts[^1].V, out var view))
            return new List<Tok> { Tok.W(view) };
        var p = new List<Tok>(parts);
        if (p.Count >= 2 && IsDbo(p[0]) && p[0] != null) p.RemoveAt(0);
        else if (p.Count >= 3 && IsDbo(p[1]) && p[0] != null)
        {
            string schema = db.Attach(p[0].V);
            p.RemoveAt(1);
            if (schema == null) p.RemoveAt(0); else p[0] = Tok.Q(schema);
        }
        var r = new List<Tok>();
        foreach (var x in p)
        {
            if (r.Count > 0) r.Add(Tok.O("."));
            if (x != null) r.Add(x);
        }
        return r;
    }

    // ---------------------------------------------------------------- tables named in a statement
    public List<TableRef> Refs(List<Tok> t)
    {
        var refs = new List<TableRef>();
        for (int i = 0; i < t.Count; i++)
        {
            if (!(t[i].Is("FROM") || t[i].Is("JOIN") || t[i].Is("UPDATE") || t[i].Is("INTO") || t[i].Is("TABLE"))) continue;
            int j = i + 1;
            while (true)
            {
                if (j >= t.Count || !t[j].IsName) break;
                string schema = null, name = t[j].V;
                int e = j + 1;
                if (e + 1 < t.Count && t[e].IsOp(".") && t[e + 1].IsName) { schema = name; name = t[e + 1].V; e += 2; }
                string alias = null;
                if (e < t.Count && t[e].Is("AS")) e++;
                if (e < t.Count && t[e].IsName && !(e + 1 < t.Count && t[e + 1].IsOp("("))) { alias = t[e].V; e++; }
                var ti = db.Table(schema, name);
                if (ti != null) refs.Add(new TableRef(alias ?? ti.Name, ti));
                if (t[i].Is("FROM") && e < t.Count && t[e].IsOp(",")) { j = e + 1; continue; }
                break;
            }
        }
        return refs;
    }

    static ColInfo Lookup(List<TableRef> refs, string qual, string col)
    {
        foreach (var r in refs)
        {
            if (qual != null && !string.Equals(r.Alias, qual, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(r.Table.Name, qual, StringComparison.OrdinalIgnoreCase)) continue;
            var c = r.Table.Col(col);
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>The declared type of an expression that is a plain column reference, else null.</summary>
    static string ColType(List<Tok> e, List<TableRef> refs)
    {
        if (e.Count == 1 && e[0].IsName) return Lookup(refs, null, e[0].V)?.Type;
        if (e.Count == 3 && e[0].IsName && e[1].IsOp(".") && e[2].IsName) return Lookup(refs, e[0].V, e[2].V)?.Type;
        // a sum or difference of money or decimal columns keeps their type (IepsTotal+IvaTotal)
        int op = e.FindIndex(k => k.IsOp("+") || k.IsOp("-"));
        if (op <= 0 || op == e.Count - 1) return null;
        string l = ColType(e.GetRange(0, op), refs), r = ColType(e.GetRange(op + 1, e.Count - op - 1), refs);
        return l != null && r != null && Types.Of(l).Kind is SqlKind.Money or SqlKind.Decimal && Types.Of(l).Kind == Types.Of(r).Kind ? l : null;
    }

    // ---------------------------------------------------------------- SELECT list
    /// <summary>Reads the select list (types of computed columns, unnamed columns) and mends an
    /// ORDER BY on a bare name that SQL Server binds to a select-list column.</summary>
    public SelectInfo AnalyzeSelect(List<Tok> t, List<TableRef> refs)
    {
        var info = new SelectInfo();
        if (t.Count == 0 || !t[0].Is("SELECT")) return info;
        int i = 1;
        if (i < t.Count && (t[i].Is("DISTINCT") || t[i].Is("ALL"))) i++;
        if (i < t.Count && t[i].Is("TOP"))
        {
            i++;
            i = i < t.Count && t[i].IsOp("(") ? TSql.Match(t, i) + 1 : i + 1;
        }
        int end = TSql.FindTop(t, i, k => k.Is("FROM") || k.Is("INTO") || k.Is("WHERE") || k.Is("GROUP") || k.Is("ORDER") || k.Is("UNION") || k.Is("EXCEPT") || k.Is("INTERSECT") || k.Is("HAVING") || k.Is("LIMIT"));
        if (end < 0) end = t.Count;
        var items = TSql.SplitTop(t.GetRange(i, end - i));
        bool star = false;
        var aliases = new List<(string alias, List<Tok> expr)>();
        foreach (var it in items)
        {
            if (it.Count == 0) continue;
            string alias = null;
            var e = it;
            if (it.Count >= 3 && it[^2].Is("AS") && (it[^1].IsName || it[^1].K == TK.Str)) { alias = it[^1].V; e = it.GetRange(0, it.Count - 2); }
            else if (it.Count >= 2 && (it[^1].IsName) && !it[^2].IsOp(".") && EndsOperand(it[^2])) { alias = it[^1].V; e = it.GetRange(0, it.Count - 1); }
            bool isStar = e.Count > 0 && e[^1].IsOp("*") && (e.Count == 1 || e[^2].IsOp("."));
            bool simple = (e.Count == 1 && e[0].IsName) || (e.Count == 3 && e[0].IsName && e[1].IsOp(".") && e[2].IsName);
            aliases.Add((alias, e));
            if (isStar) star = true;
            if (star) continue;
            info.Unnamed.Add(alias == null && !simple);
            info.Hints.Add(simple ? null : Hint(e, refs));
        }
        if (refs.Count > 1) FixOrderBy(t, aliases, refs);
        return info;
    }

    static bool EndsOperand(Tok k) => k.IsName || k.K is TK.Str or TK.Num or TK.Var or TK.Raw || k.IsOp(")") || k.Is("END") || k.Is("NULL");

    static string Hint(List<Tok> e, List<TableRef> refs)
    {
        if (e.Count < 3 || e[0].K != TK.Word || !e[1].IsOp("(") || TSql.Match(e, 1) != e.Count - 1) return null;
        var inner = e.GetRange(2, e.Count - 3);
        switch (e[0].Upper)
        {
            case "CAST":
                int asAt = -1, d = 0;
                for (int i = 0; i < inner.Count; i++)
                {
                    if (inner[i].IsOp("(")) d++; else if (inner[i].IsOp(")")) d--;
                    else if (d == 0 && inner[i].Is("AS")) asAt = i;
                }
                return asAt < 0 ? null : TypeText(inner.GetRange(asAt + 1, inner.Count - asAt - 1));
            case "CONVERT":
                var args = TSql.SplitTop(inner);
                return args.Count > 0 ? TypeText(args[0]) : null;
            case "SUM": case "MIN": case "MAX": case "AVG":
                var ct = ColType(inner, refs) ?? Hint(inner, refs);
                if (ct != null && e[0].Is("SUM") && Types.Of(ct).Kind == SqlKind.Decimal) { var ty = Types.Of(ct); return $"decimal(38,{ty.Scale})"; }
                return ct;
            case "COUNT": return "int";
            case "ISNULL": case "COALESCE":
                var a = TSql.SplitTop(inner);
                return a.Count > 0 ? (ColType(a[0], refs) ?? Hint(a[0], refs)) : null;
            case "IDENT_CURRENT": return "numeric(38,0)";
            case "GETDATE": return "datetime";
            case "ROUND": case "ABS":
                var r = TSql.SplitTop(inner);
                return r.Count > 0 ? (ColType(r[0], refs) ?? Hint(r[0], refs)) : null;
        }
        return null;
    }

    static string TypeText(List<Tok> t)
    {
        if (t.Count == 0) return null;
        var sb = new StringBuilder(t[0].V);
        if (t.Count > 1 && t[1].IsOp("("))
            sb.Append('(').Append(string.Join(",", t.Skip(2).Take(t.Count - 3).Where(k => !k.IsOp(",")).Select(k => k.V))).Append(')');
        return sb.ToString();
    }

    void FixOrderBy(List<Tok> t, List<(string alias, List<Tok> expr)> items, List<TableRef> refs)
    {
        int ob = -1, d = 0;
        for (int i = 0; i + 1 < t.Count; i++)
        {
            if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
            else if (d == 0 && t[i].Is("ORDER") && t[i + 1].Is("BY")) ob = i + 2;
        }
        if (ob < 0) return;
        int stop = TSql.FindTop(t, ob, k => k.Is("LIMIT") || k.Is("OFFSET") || k.Is("FOR"));
        if (stop < 0) stop = t.Count;
        int termStart = ob;
        for (int i = ob; i <= stop; i++)
        {
            if (i < stop && !t[i].IsOp(",")) continue;
            int len = i - termStart;
            if ((len == 1 || (len == 2 && (t[termStart + 1].Is("ASC") || t[termStart + 1].Is("DESC")))) && t[termStart].IsName)
            {
                string name = t[termStart].V;
                var repl = QualifyOrderName(name, items, refs);
                if (repl != null) { t.RemoveAt(termStart); t.InsertRange(termStart, repl); i += repl.Count - 1; stop += repl.Count - 1; }
            }
            termStart = i + 1;
        }
    }

    static List<Tok> QualifyOrderName(string name, List<(string alias, List<Tok> expr)> items, List<TableRef> refs)
    {
        bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        if (items.Any(x => Eq(x.alias, name))) return null;
        foreach (var (alias, e) in items)
        {
            if (alias != null) continue;
            if (e.Count == 1 && e[0].IsName && Eq(e[0].V, name)) return null;
            if (e.Count == 3 && e[1].IsOp(".") && e[2].IsName && Eq(e[2].V, name)) return new List<Tok>(e);
        }
        foreach (var (_, e) in items)
        {
            if (e.Count == 3 && e[1].IsOp(".") && e[2].IsOp("*"))
            {
                var r = refs.FirstOrDefault(x => Eq(x.Alias, e[0].V) || Eq(x.Table.Name, e[0].V));
                if (r?.Table.Col(name) != null) return new List<Tok> { e[0], Tok.O("."), Tok.Q(r.Table.Col(name).Name) };
            }
        }
        return null;
    }

    // ---------------------------------------------------------------- expressions
    /// <summary>The rewrites every statement's expressions go through.</summary>
    public List<Tok> Rewrite(List<Tok> t, List<TableRef> refs)
    {
        t = Vars(t);
        t = Functions(t, refs);
        t = DateLiterals(t);
        t = Top(t);
        t = Plus(t);
        return t;
    }

    List<Tok> Vars(List<Tok> t)
    {
        var r = new List<Tok>(t.Count);
        foreach (var k in t)
        {
            if (k.K == TK.Var && k.V.StartsWith("@@"))
            {
                // @@ERROR is always 0 here, where SQL Server gives the error number of the
                // statement just before. @@IDENTITY reads SQLite's last_insert_rowid(), which is 0
                // rather than NULL before any insert. @@ROWCOUNT reads changes(), which counts
                // only rows changed by the last INSERT, UPDATE or DELETE, not the rows a SELECT
                // returned as SQL Server counts them. @@VERSION, @@SERVERNAME, @@LANGUAGE and
                // @@DATEFIRST are fixed and unaffected by SET LANGUAGE or SET DATEFIRST. Any other
                // @@ name becomes NULL, where SQL Server returns a value, as for @@NESTLEVEL, or
                // raises an error.
                r.Add(k.V.ToUpperInvariant() switch
                {
                    "@@TRANCOUNT" => new Tok(TK.Num, db.TranCount.ToString(CultureInfo.InvariantCulture)),
                    "@@IDENTITY" => Tok.R("last_insert_rowid()"),
                    "@@ROWCOUNT" => Tok.R("changes()"),
                    "@@SPID" => new Tok(TK.Num, db.Spid.ToString(CultureInfo.InvariantCulture)),
                    "@@ERROR" => new Tok(TK.Num, "0"),
                    "@@VERSION" => Tok.S("Microsoft SQL Server 2019 (stand-in over SQLite)"),
                    "@@SERVERNAME" => Tok.S("localhost"),
                    "@@LANGUAGE" => Tok.S("us_english"),
                    "@@DATEFIRST" => new Tok(TK.Num, "7"),
                    "@@MAX_PRECISION" => new Tok(TK.Num, "38"),
                    _ => Tok.W("NULL")
                });
            }
            else if (k.K == TK.Word && k.Is("COLLATE")) { r.Add(k); }
            else if (r.Count > 0 && r[^1].Is("COLLATE") && k.K is TK.Word or TK.QIdent)
                r.Add(Tok.W(k.V.Contains("_CS", StringComparison.OrdinalIgnoreCase) || k.V.Contains("BIN", StringComparison.OrdinalIgnoreCase) ? "BINARY" : "TSQL"));
            else if (k.IsOp("!<")) r.Add(Tok.O(">="));
            else if (k.IsOp("!>")) r.Add(Tok.O("<="));
            else r.Add(k);
        }
        return r;
    }

    List<Tok> Functions(List<Tok> t, List<TableRef> refs)
    {
        t = new List<Tok>(t);
        for (int i = t.Count - 2; i >= 0; i--)
        {
            var k = t[i];
            if (k.K != TK.Word || !t[i + 1].IsOp("(") || (i > 0 && t[i - 1].IsOp("."))) continue;
            switch (k.Upper)
            {
                // SQL Server's ISNULL takes the type of its first argument, so ISNULL on a
                // varchar(2) column with 'abcdef' as the replacement yields 'ab'. SQLite's ifnull
                // returns the replacement whole.
                case "ISNULL": t[i] = Tok.W("ifnull"); break;
                // SQLite's last_insert_rowid gives 0 instead of SQL Server's NULL when nothing has
                // been inserted. It also reports the rowid of an insert into a table that has no
                // identity column, where SCOPE_IDENTITY reports only identity values.
                case "SCOPE_IDENTITY": t[i] = Tok.W("last_insert_rowid"); break;
                case "DATEPART":
                    if (i + 2 < t.Count && t[i + 2].K == TK.Word) t[i + 2] = Tok.S(t[i + 2].V);
                    break;
                case "IDENT_CURRENT":
                    {
                        int close = TSql.Match(t, i + 1);
                        string sql = close == i + 3 && t[i + 2].K == TK.Str ? IdentCurrent(t[i + 2].V) : "NULL";
                        t.RemoveRange(i, close - i + 1);
                        t.Insert(i, Tok.R(sql));
                        break;
                    }
                case "CAST":
                    {
                        int close = TSql.Match(t, i + 1), asAt = -1, d = 0;
                        for (int j = i + 2; j < close; j++)
                        {
                            if (t[j].IsOp("(")) d++; else if (t[j].IsOp(")")) d--;
                            else if (d == 0 && t[j].Is("AS")) asAt = j;
                        }
                        if (asAt < 0) break;
                        var expr = t.GetRange(i + 2, asAt - i - 2);
                        string type = TypeText(t.GetRange(asAt + 1, close - asAt - 1));
                        var repl = CastCall(expr, type, ColType(expr, refs), null);
                        t.RemoveRange(i, close - i + 1);
                        t.InsertRange(i, repl);
                        break;
                    }
                case "CONVERT":
                    {
                        int close = TSql.Match(t, i + 1);
                        var args = TSql.SplitTop(t.GetRange(i + 2, close - i - 2));
                        if (args.Count < 2) break;
                        var repl = CastCall(args[1], TypeText(args[0]), ColType(args[1], refs), args.Count > 2 ? args[2] : null);
                        t.RemoveRange(i, close - i + 1);
                        t.InsertRange(i, repl);
                        break;
                    }
            }
        }
        return t;
    }

    static List<Tok> CastCall(List<Tok> expr, string type, string srcType, List<Tok> style)
    {
        var r = new List<Tok> { Tok.W("tsql_cast"), Tok.O("(") };
        r.AddRange(expr);
        r.Add(Tok.O(",")); r.Add(Tok.S(type ?? ""));
        r.Add(Tok.O(",")); r.Add(srcType == null ? Tok.W("NULL") : Tok.S(srcType));
        r.Add(Tok.O(","));
        if (style == null || style.Count == 0) r.Add(Tok.W("NULL")); else r.AddRange(style);
        r.Add(Tok.O(")"));
        if (Types.Of(type ?? "").Kind == SqlKind.Text)
        {
            r.Insert(0, Tok.O("("));
            r.Add(Tok.W("COLLATE")); r.Add(Tok.W("TSQL")); r.Add(Tok.O(")"));
        }
        return r;
    }

    string IdentCurrent(string name)
    {
        var parts = name.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).ToList();
        string schema = null;
        if (parts.Count >= 3 && parts[0] != "") schema = db.Attach(parts[0]);
        var ti = db.Table(schema, parts[^1]);
        if (ti == null || ti.Identity == null) return "NULL";
        string s = TSql.Quote(ti.Schema);
        // Before any row has been inserted, sqlite_sequence has no row for the table and this
        // yields 1. SQL Server yields the declared seed, which ColumnDef does not keep.
        return $"(SELECT coalesce((SELECT seq FROM {s}.sqlite_sequence WHERE name = {TSql.Lit(ti.Name)}), 1))";
    }

    static readonly Regex DateLike = new(@"^\s*(\d{1,2}[-/.]\d{1,2}[-/.]\d{4}|\d{4}-\d{1,2}-\d{1,2})([ T]\d{1,2}:\d{2}(:\d{2}([.,]\d+)?)?\s*([aApP]\.?\s?[mM]\.?)?)?\s*$", RegexOptions.Compiled);
    static readonly HashSet<string> Cmp = new() { "=", "<>", "!=", "<", ">", "<=", ">=" };

    /// <summary>A date written 'dd-MM-yyyy ...' or 'yyyy-MM-dd ...' compared with something becomes the stored form.</summary>
    static List<Tok> DateLiterals(List<Tok> t)
    {
        var r = new List<Tok>(t);
        for (int i = 0; i < r.Count; i++)
        {
            if (r[i].K != TK.Str || !DateLike.IsMatch(r[i].V)) continue;
            bool ctx = false;
            if (i > 0 && r[i - 1].K == TK.Op && Cmp.Contains(r[i - 1].V))
            {
                // "SET col = '...'" and "col = '...'" after a comma in SET are assignments: the column's trigger converts those
                bool assign = r[i - 1].V == "=" && i >= 3 && r[i - 2].IsName && (r[i - 3].Is("SET") || r[i - 3].IsOp(",")
                    || (i >= 5 && r[i - 3].IsOp(".") && (r[i - 5].Is("SET") || r[i - 5].IsOp(","))));
                ctx = !assign;
            }
            if (i > 0 && (r[i - 1].Is("BETWEEN") || (r[i - 1].Is("AND") && i >= 3 && r[i - 3].Is("BETWEEN")))) ctx = true;
            if (i + 1 < r.Count && r[i + 1].K == TK.Op && Cmp.Contains(r[i + 1].V)) ctx = true;
            if (i + 1 < r.Count && r[i + 1].Is("AND") && i >= 1 && r[i - 1].Is("BETWEEN")) ctx = true;
            if (ctx && Conv.TryDate(r[i].V, out var dt)) r[i] = Tok.S(Conv.Canon(dt));
        }
        return r;
    }

    /// <summary>SELECT TOP n ... becomes SELECT ... LIMIT n (at the end of that SELECT's scope).</summary>
    static List<Tok> Top(List<Tok> t)
    {
        t = new List<Tok>(t);
        for (int i = t.Count - 1; i >= 0; i--)
        {
            bool sel = t[i].Is("SELECT"), dml = t[i].Is("UPDATE") || t[i].Is("DELETE");
            if (!sel && !dml) continue;
            int j = i + 1;
            if (sel && j < t.Count && (t[j].Is("DISTINCT") || t[j].Is("ALL"))) j++;
            if (j >= t.Count || !t[j].Is("TOP")) continue;
            int a = j + 1, b;
            List<Tok> n;
            if (a < t.Count && t[a].IsOp("(")) { b = TSql.Match(t, a); n = t.GetRange(a + 1, b - a - 1); b++; }
            else { n = new List<Tok> { t[a] }; b = a + 1; }
            t.RemoveRange(j, b - j);
            // UPDATE TOP (n) and DELETE TOP (n) lose their TOP and get no LIMIT in its place, so
            // every matching row is changed, where SQL Server stops after n rows.
            if (!sel) continue;
            // end of this SELECT's scope: the closing parenthesis of its group, or the end
            int d = 0, end = t.Count;
            bool hasLimit = false;
            for (int k = j; k < t.Count; k++)
            {
                if (t[k].IsOp("(")) d++;
                else if (t[k].IsOp(")")) { if (--d < 0) { end = k; break; } }
                else if (d == 0 && t[k].Is("LIMIT")) hasLimit = true;
            }
            if (hasLimit) continue;
            var lim = new List<Tok> { Tok.W("LIMIT"), Tok.O("(") };
            lim.AddRange(n);
            lim.Add(Tok.O(")"));
            t.InsertRange(end, lim);
        }
        return t;
    }

    // '+' is string concatenation in T-SQL when a side is text: every binary '+' becomes tsql_plus(a, b),
    // which adds numbers and joins strings at run time.
    sealed class Node { public Tok T; public List<Node> Kids; public Tok Close; }

    static List<Node> Tree(List<Tok> t, ref int i, bool paren, bool inCase)
    {
        var r = new List<Node>();
        while (i < t.Count)
        {
            var k = t[i];
            if (paren && k.IsOp(")")) return r;
            if (inCase && k.Is("END")) return r;
            i++;
            if (k.IsOp("(") || k.Is("CASE"))
            {
                var kids = Tree(t, ref i, k.IsOp("("), k.Is("CASE"));
                r.Add(new Node { T = k, Kids = kids, Close = i < t.Count ? t[i++] : null });
            }
            else r.Add(new Node { T = k });
        }
        return r;
    }

    static void Flatten(List<Node> nodes, List<Tok> into)
    {
        foreach (var n in nodes)
        {
            into.Add(n.T);
            if (n.Kids != null) { Flatten(n.Kids, into); if (n.Close != null) into.Add(n.Close); }
        }
    }

    static readonly HashSet<string> BoundaryOps = new() { ",", ";", "=", "<>", "!=", "<", ">", "<=", ">=" };

    static bool Boundary(Node n) => n.Kids == null && ((n.T.K == TK.Op && BoundaryOps.Contains(n.T.V))
        || (n.T.K == TK.Word && TSql.Keywords.Contains(n.T.V) && !n.T.Is("NULL")));

    static bool OperandEnd(Node n) => n.Kids != null || n.T.K is TK.Str or TK.Num or TK.QIdent or TK.Var or TK.Raw
        || (n.T.K == TK.Word && (!TSql.Keywords.Contains(n.T.V) || n.T.Is("NULL")));

    static List<Tok> Plus(List<Tok> t)
    {
        if (!t.Any(k => k.IsOp("+"))) return t;
        int i = 0;
        var tree = Tree(t, ref i, false, false);
        while (i < t.Count) tree.Add(new Node { T = t[i++] });   // unbalanced tail, kept as is
        PlusLevel(tree);
        var r = new List<Tok>();
        Flatten(tree, r);
        return r;
    }

    static void PlusLevel(List<Node> level)
    {
        foreach (var n in level) if (n.Kids != null) PlusLevel(n.Kids);
        var result = new List<Node>();
        int s = 0;
        for (int i = 0; i <= level.Count; i++)
        {
            if (i < level.Count && !Boundary(level[i])) continue;
            result.AddRange(PlusSegment(level.GetRange(s, i - s)));
            if (i < level.Count) result.Add(level[i]);
            s = i + 1;
        }
        level.Clear();
        level.AddRange(result);
    }

    static List<Node> PlusSegment(List<Node> seg)
    {
        var cuts = new List<int>();
        for (int k = 1; k < seg.Count; k++)
            if (seg[k].Kids == null && seg[k].T.IsOp("+") && OperandEnd(seg[k - 1])) cuts.Add(k);
        if (cuts.Count == 0) return seg;
        var acc = seg.GetRange(0, cuts[0]);
        for (int c = 0; c < cuts.Count; c++)
        {
            int from = cuts[c] + 1, to = c + 1 < cuts.Count ? cuts[c + 1] : seg.Count;
            var kids = new List<Node>(acc) { new Node { T = Tok.O(",") } };
            kids.AddRange(seg.GetRange(from, to - from));
            acc = new List<Node> { new Node { T = Tok.W("tsql_plus") }, new Node { T = Tok.O("("), Kids = kids, Close = Tok.O(")") } };
        }
        return acc;
    }

    // ---------------------------------------------------------------- UPDATE / DELETE with FROM
    sealed class FromItem { public List<Tok> Table; public string Alias; public List<Tok> On; }

    static List<FromItem> ParseFrom(List<Tok> t)
    {
        var items = new List<FromItem>();
        int i = 0;
        while (i < t.Count)
        {
            int e = TSql.AfterName(t, i);
            if (t[i].IsOp("(")) e = TSql.Match(t, i) + 1;
            var item = new FromItem { Table = t.GetRange(i, e - i) };
            if (e < t.Count && t[e].Is("AS")) e++;
            if (e < t.Count && t[e].IsName) { item.Alias = t[e].V; e++; }
            int next = TSql.FindTop(t, e, k => k.IsOp(",") || k.Is("JOIN") || k.Is("INNER") || k.Is("LEFT") || k.Is("RIGHT") || k.Is("FULL") || k.Is("CROSS"));
            if (next < 0) next = t.Count;
            if (e < next && t[e].Is("ON")) item.On = t.GetRange(e + 1, next - e - 1);
            items.Add(item);
            if (next >= t.Count) break;
            while (next < t.Count && !t[next].Is("JOIN") && !t[next].IsOp(",")) next++;   // INNER / LEFT [OUTER] ...
            i = next + 1;
        }
        return items;
    }

    static string ItemName(FromItem f) => f.Table.Count > 0 ? f.Table[^1].V : "";

    static bool Converts(ColInfo c) => c != null && !c.IsIdentity && Types.Of(c.Type) is var k && (k.Numeric || k.Kind == SqlKind.DateTime);

    /// <summary>A value written into a numeric or datetime column goes through tsql_cv, which converts as
    /// SQL Server does implicitly ('' and '5' into numbers, 'dd-MM-yyyy HH:mm:ss' into datetimes).</summary>
    static List<Tok> Store(List<Tok> value, ColInfo c)
    {
        if (!Converts(c)) return value;
        var r = new List<Tok> { Tok.W("tsql_cv"), Tok.O("(") };
        r.AddRange(value);
        r.Add(Tok.O(",")); r.Add(Tok.S(c.Type)); r.Add(Tok.O(")"));
        return r;
    }

    TableInfo TableOf(List<Tok> name)
    {
        var parts = name.Where(k => !k.IsOp(".")).ToList();
        return parts.Count == 0 ? null : db.Table(parts.Count >= 2 ? parts[^2].V : null, parts[^1].V);
    }

    public sealed class InsertPlan { public List<Tok> Tokens; public TableInfo ConvertAfter; }

    /// <summary>INSERT: an explicit column list (T-SQL's implicit one leaves out the identity), and the values
    /// converted for their columns. Rows that come from a SELECT are converted by the engine afterwards.</summary>
    public InsertPlan Insert(List<Tok> t)
    {
        var plan = new InsertPlan { Tokens = t };
        int e = TSql.AfterName(t, 2), j = e;
        var ti = TableOf(t.GetRange(2, e - 2));
        if (ti == null || j >= t.Count || t[j].Is("DEFAULT")) return plan;
        var r = t.GetRange(0, e);
        List<ColInfo> cols;
        if (t[j].IsOp("(") && !(j + 1 < t.Count && (t[j + 1].Is("SELECT") || t[j + 1].Is("WITH"))))
        {
            int c = TSql.Match(t, j);
            cols = TSql.SplitTop(t.GetRange(j + 1, c - j - 1)).Select(x => x.Count > 0 ? ti.Col(x[^1].V) : null).ToList();
            r.AddRange(t.GetRange(j, c - j + 1));
            j = c + 1;
        }
        else
        {
            cols = ti.Cols.Where(c => !c.IsIdentity).ToList();
            r.Add(Tok.O("("));
            for (int k = 0; k < cols.Count; k++) { if (k > 0) r.Add(Tok.O(",")); r.Add(Tok.Q(cols[k].Name)); }
            r.Add(Tok.O(")"));
        }
        if (j < t.Count && t[j].Is("VALUES"))
        {
            r.Add(t[j++]);
            while (j < t.Count && t[j].IsOp("("))
            {
                int c = TSql.Match(t, j);
                var vals = TSql.SplitTop(t.GetRange(j + 1, c - j - 1));
                r.Add(Tok.O("("));
                for (int k = 0; k < vals.Count; k++)
                {
                    if (k > 0) r.Add(Tok.O(","));
                    r.AddRange(Store(vals[k], k < cols.Count ? cols[k] : null));
                }
                r.Add(Tok.O(")"));
                j = c + 1;
                if (j < t.Count && t[j].IsOp(",")) { r.Add(t[j++]); continue; }
                break;
            }
        }
        else if (cols.Any(Converts)) plan.ConvertAfter = ti;
        r.AddRange(t.GetRange(j, t.Count - j));
        plan.Tokens = r;
        return plan;
    }

    /// <summary>UPDATE a SET a.x = ... FROM t a JOIN u b ON ... WHERE ...  →  UPDATE t AS a SET x = ... FROM u b WHERE (...) AND (...).
    /// Also strips qualifiers from SET targets, expands x += y and converts values for their columns.
    /// SQLite's FROM cannot see the target table in its ON clauses, so every join becomes an inner join
    /// whose condition moves to WHERE.</summary>
    public List<Tok> Update(List<Tok> t)
    {
        int setAt = TSql.FindTop(t, 1, k => k.Is("SET"));
        if (setAt < 0) return t;
        var target = t.GetRange(1, setAt - 1);
        int fromAt = TSql.FindTop(t, setAt + 1, k => k.Is("FROM"));
        int whereAt = TSql.FindTop(t, fromAt < 0 ? setAt + 1 : fromAt + 1, k => k.Is("WHERE"));
        int setEnd = fromAt >= 0 ? fromAt : whereAt >= 0 ? whereAt : t.Count;
        var where = whereAt >= 0 ? t.GetRange(whereAt + 1, t.Count - whereAt - 1) : new List<Tok>();
        List<FromItem> items = null;
        FromItem ti = null;
        string tname = target.Count > 0 ? target[^1].V : "";
        if (fromAt >= 0)
        {
            items = ParseFrom(t.GetRange(fromAt + 1, (whereAt >= 0 ? whereAt : t.Count) - fromAt - 1));
            ti = items.FirstOrDefault(f => string.Equals(f.Alias, tname, StringComparison.OrdinalIgnoreCase))
              ?? items.FirstOrDefault(f => string.Equals(ItemName(f), tname, StringComparison.OrdinalIgnoreCase));
        }
        var table = TableOf(ti != null ? ti.Table : target);
        var sets = new List<Tok>();
        foreach (var x in TSql.SplitTop(t.GetRange(setAt + 1, setEnd - setAt - 1)))
        {
            if (sets.Count > 0) sets.Add(Tok.O(","));
            int op = x.FindIndex(k => k.K == TK.Op && (k.V is "=" or "+=" or "-=" or "*=" or "/=" or "%="));
            if (op < 0) { sets.AddRange(x); continue; }
            var lhs = x.GetRange(0, op);
            if (lhs.Count >= 3 && lhs[^2].IsOp(".")) lhs = new List<Tok> { lhs[^1] };
            var rhs = x.GetRange(op + 1, x.Count - op - 1);
            if (x[op].V != "=")
            {
                var compound = new List<Tok>(lhs) { Tok.O(x[op].V.Substring(0, 1)), Tok.O("(") };
                compound.AddRange(rhs);
                compound.Add(Tok.O(")"));
                rhs = compound;
            }
            sets.AddRange(lhs);
            sets.Add(Tok.O("="));
            sets.AddRange(Store(rhs, lhs.Count == 1 ? table?.Col(lhs[0].V) : null));
        }
        var r = new List<Tok> { t[0] };
        if (ti == null)
        {
            // no FROM, or a target not named in FROM (SQLite's UPDATE ... FROM takes that as it is)
            r.AddRange(target); r.Add(Tok.W("SET")); r.AddRange(sets);
            if (fromAt >= 0) { r.Add(Tok.W("FROM")); r.AddRange(t.GetRange(fromAt + 1, (whereAt >= 0 ? whereAt : t.Count) - fromAt - 1)); }
            if (whereAt >= 0) { r.Add(Tok.W("WHERE")); r.AddRange(where); }
            return r;
        }
        var conds = new List<List<Tok>>();
        r.AddRange(ti.Table); r.Add(Tok.W("AS")); r.Add(Tok.Q(ti.Alias ?? ItemName(ti)));
        r.Add(Tok.W("SET")); r.AddRange(sets);
        var rest = items.Where(f => f != ti).ToList();
        foreach (var f in items) if (f.On != null && f.On.Count > 0) conds.Add(f.On);
        if (rest.Count > 0)
        {
            r.Add(Tok.W("FROM"));
            for (int k = 0; k < rest.Count; k++)
            {
                if (k > 0) r.Add(Tok.O(","));
                r.AddRange(rest[k].Table);
                if (rest[k].Alias != null) r.Add(Tok.Q(rest[k].Alias));
            }
        }
        if (whereAt >= 0) conds.Add(where);
        for (int k = 0; k < conds.Count; k++)
        {
            r.Add(Tok.W(k == 0 ? "WHERE" : "AND"));
            r.Add(Tok.O("(")); r.AddRange(conds[k]); r.Add(Tok.O(")"));
        }
        return r;
    }

    /// <summary>DELETE t WHERE → DELETE FROM t WHERE; DELETE [FROM] a FROM t a JOIN ... → DELETE FROM t WHERE rowid IN (SELECT a.rowid FROM ...).</summary>
    public List<Tok> Delete(List<Tok> t)
    {
        int i = 1;
        if (i < t.Count && t[i].Is("FROM")) i++;
        int e = TSql.AfterName(t, i);
        var target = t.GetRange(i, e - i);
        int fromAt = e < t.Count && t[e].Is("FROM") ? e : -1;
        var r = new List<Tok> { t[0], Tok.W("FROM") };
        if (fromAt < 0) { r.AddRange(t.GetRange(i, t.Count - i)); return r; }
        int whereAt = TSql.FindTop(t, fromAt + 1, k => k.Is("WHERE"));
        var items = ParseFrom(t.GetRange(fromAt + 1, (whereAt >= 0 ? whereAt : t.Count) - fromAt - 1));
        string tname = target.Count > 0 ? target[^1].V : "";
        var ti = items.FirstOrDefault(f => string.Equals(f.Alias, tname, StringComparison.OrdinalIgnoreCase))
              ?? items.FirstOrDefault(f => string.Equals(ItemName(f), tname, StringComparison.OrdinalIgnoreCase));
        if (ti == null) throw new TSqlException(102, "DELETE ... FROM: the target table is not in the FROM clause.");
        r.AddRange(ti.Table);
        r.Add(Tok.W("WHERE")); r.Add(Tok.W("rowid")); r.Add(Tok.W("IN")); r.Add(Tok.O("("));
        r.Add(Tok.W("SELECT")); r.Add(Tok.Q(ti.Alias ?? ItemName(ti))); r.Add(Tok.O(".")); r.Add(Tok.W("rowid"));
        r.AddRange(t.GetRange(fromAt, t.Count - fromAt));
        r.Add(Tok.O(")"));
        return r;
    }

    // ---------------------------------------------------------------- DDL
    /// <summary>One column definition, T-SQL to SQLite. identity: the column is the IDENTITY one.</summary>
    public string ColumnDef(List<Tok> el, out string name, out bool identity, out bool nullableWithDefault)
    {
        name = el[0].V;
        identity = false;
        int i = 1;
        string type = "";
        if (i < el.Count && (el[i].K == TK.Word || el[i].K == TK.QIdent) && !el[i].Is("AS"))
        {
            type = el[i].V; i++;
            if (i < el.Count && el[i].IsOp("("))
            {
                int c = TSql.Match(el, i);
                type += "(" + string.Join(",", el.GetRange(i + 1, c - i - 1).Where(k => !k.IsOp(",")).Select(k => k.V)) + ")";
                i = c + 1;
            }
        }
        bool notNull = false, pk = false, unique = false;
        string def = null;
        while (i < el.Count)
        {
            var k = el[i];
            // The IDENTITY(seed, increment) arguments are skipped, so AUTOINCREMENT numbers rows
            // from 1 in steps of 1. For example, IDENTITY(100, 10) gives 100, 110, 120 in SQL
            // Server but 1, 2, 3 here when no explicit values are inserted.
            if (k.Is("IDENTITY")) { identity = true; i++; if (i < el.Count && el[i].IsOp("(")) i = TSql.Match(el, i) + 1; }
            else if (k.Is("NOT") && i + 1 < el.Count && el[i + 1].Is("NULL")) { notNull = true; i += 2; }
            else if (k.Is("NULL")) i++;
            else if (k.Is("CONSTRAINT")) i += 2;
            else if (k.Is("DEFAULT"))
            {
                int s = ++i;
                if (i < el.Count && el[i].IsOp("-")) i++;
                if (i < el.Count && el[i].IsOp("(")) i = TSql.Match(el, i) + 1;
                else if (i + 1 < el.Count && el[i].K == TK.Word && el[i + 1].IsOp("(")) i = TSql.Match(el, i + 1) + 1;
                else i++;
                def = Default(el.GetRange(s, i - s), type);
            }
            else if (k.Is("PRIMARY")) { pk = true; i += 2; if (i < el.Count && (el[i].Is("CLUSTERED") || el[i].Is("NONCLUSTERED"))) i++; }
            else if (k.Is("UNIQUE")) { unique = true; i++; if (i < el.Count && (el[i].Is("CLUSTERED") || el[i].Is("NONCLUSTERED"))) i++; }
            else if (k.Is("COLLATE")) i += 2;
            else if (k.Is("CHECK") || k.Is("REFERENCES"))
            {
                i++;
                while (i < el.Count && !el[i].IsOp("(")) i++;
                if (i < el.Count) i = TSql.Match(el, i) + 1;
                while (i + 1 < el.Count && el[i].Is("ON")) i += 3;
            }
            else i++;
        }
        nullableWithDefault = !notNull && def != null && !identity;
        // An identity column becomes SQLite's INTEGER PRIMARY KEY whatever type was declared, such
        // as bigint or numeric(18,0), which also makes it the table's unique key. In SQL Server,
        // IDENTITY by itself adds no key and no uniqueness.
        if (identity) return $"{TSql.Quote(name)} INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL";
        var sb = new StringBuilder(TSql.Quote(name));
        // decimal and money get REAL affinity ("decimal real(18,4)"): SQLite would keep 20.0 as the integer 20
        // and divide it as an integer, where SQL Server keeps the fraction
        if (Types.Of(type).Kind is SqlKind.Decimal or SqlKind.Money or SqlKind.SmallMoney)
            type = type.Contains('(') ? type.Insert(type.IndexOf('('), " real") : type + " real";
        if (type != "") sb.Append(' ').Append(type);
        if (pk) sb.Append(" PRIMARY KEY");
        if (unique) sb.Append(" UNIQUE");
        if (notNull) sb.Append(" NOT NULL");
        if (def != null) sb.Append(" DEFAULT ").Append(def);
        if (Types.Of(type).Kind == SqlKind.Text) sb.Append(" COLLATE TSQL");
        return sb.ToString();
    }

    static string Default(List<Tok> d, string type)
    {
        var kind = Types.Of(type).Kind;
        var inner = d;
        while (inner.Count >= 2 && inner[0].IsOp("(") && TSql.Match(inner, 0) == inner.Count - 1) inner = inner.GetRange(1, inner.Count - 2);
        if (inner.Count == 0) return "NULL";
        if (inner.Count >= 1 && inner[0].K == TK.Word && inner[0].Is("getdate"))
            return "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))";
        if (kind == SqlKind.DateTime && inner.Count == 1 && (inner[0].K == TK.Str || inner[0].K == TK.Num))
        {
            var v = Conv.ToDateTime(inner[0].K == TK.Num ? Conv.Number(inner[0].V) : inner[0].V);
            if (v is string s) return TSql.Lit(s);
        }
        if (kind != SqlKind.Text && kind != SqlKind.Binary && inner.Count == 1 && inner[0].K == TK.Str && Conv.Number(inner[0].V) is { } n)
            return Convert.ToString(n, CultureInfo.InvariantCulture);
        if (inner.Count == 1 && inner[0].K is TK.Str or TK.Num) return inner[0].Sql;
        if (inner.Count == 2 && inner[0].IsOp("-") && inner[1].K == TK.Num) return "-" + inner[1].V;
        return "(" + TSql.Render(inner) + ")";
    }

    public sealed class CreatePlan { public string Schema, Table, Sql; }

    public CreatePlan CreateTable(List<Tok> t)
    {
        // CREATE TABLE name ( elements ) [ON x] [TEXTIMAGE_ON x] [WITH (...)]
        int nameEnd = TSql.AfterName(t, 2);
        var name = t.GetRange(2, nameEnd - 2);
        if (nameEnd >= t.Count || !t[nameEnd].IsOp("(")) throw new TSqlException(102, "Incorrect syntax near CREATE TABLE.");
        int close = TSql.Match(t, nameEnd);
        var elements = TSql.SplitTop(t.GetRange(nameEnd + 1, close - nameEnd - 1));
        var cols = new List<string>();
        var cons = new List<string>();
        string identity = null;
        var tableCons = new List<List<Tok>>();
        foreach (var el in elements)
        {
            if (el.Count == 0) continue;
            var f = el[0];
            if (f.K == TK.Word && (f.Is("CONSTRAINT") || f.Is("PRIMARY") || f.Is("UNIQUE") || f.Is("FOREIGN") || f.Is("CHECK") || f.Is("INDEX")))
            { tableCons.Add(el); continue; }
            cols.Add(ColumnDef(el, out var cname, out var ident, out _));
            if (ident) identity = cname;
        }
        foreach (var el in tableCons)
        {
            int i = 0;
            if (el[i].Is("CONSTRAINT")) i += 2;
            if (i >= el.Count) continue;
            bool pk = el[i].Is("PRIMARY"), uq = el[i].Is("UNIQUE");
            // Table-level FOREIGN KEY, CHECK and INDEX elements are dropped here, so none of them
            // is created or enforced, unlike SQL Server.
            if (!pk && !uq) continue;
            int open = el.FindIndex(i, k => k.IsOp("("));
            if (open < 0) continue;
            int c = TSql.Match(el, open);
            var keyCols = TSql.SplitTop(el.GetRange(open + 1, c - open - 1)).Where(x => x.Count > 0).Select(x => x[0].V).ToList();
            if (pk && identity != null && keyCols.Count == 1 && string.Equals(keyCols[0], identity, StringComparison.OrdinalIgnoreCase)) continue;
            // When the table has an identity column, a PRIMARY KEY on other columns is kept only
            // as UNIQUE, which does not make those columns NOT NULL as SQL Server's primary key
            // does.
            cons.Add((pk && identity == null ? "PRIMARY KEY" : "UNIQUE") + " (" + string.Join(", ", keyCols.Select(TSql.Quote)) + ")");
        }
        string schema = name.Count >= 3 ? name[0].V : null;
        string table = name[^1].V;
        return new CreatePlan
        {
            Schema = schema, Table = table,
            Sql = $"CREATE TABLE {TSql.Render(name)} ({string.Join(", ", cols.Concat(cons))})"
        };
    }
}

sealed class TSqlException : Exception
{
    public readonly int Number;
    public TSqlException(int number, string message) : base(message) { Number = number; }
}
