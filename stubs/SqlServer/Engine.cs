// Stands in for Microsoft SQL Server for the galnorel tests and runs.
// This file: one session's catalog. Each catalog is one SQLite file (DIR/<catalog>.db); the engine
// runs each T-SQL statement (translated by Translator) against it and hands back result sets,
// row counts and errors for the TDS side to send.
using System.Globalization;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn;

/// <summary>
/// Runs each T-SQL batch of one session against the catalog's SQLite file. Execute splits the
/// batch, Run walks blocks and IF branches, and Simple sends each statement by its first word to a
/// handler; the handler has Translator rewrite the tokens, then Prepare, Bind and Step run them.
/// Error turns a failing statement into an Outcome with an SQL Server error number, and the batch
/// goes on. Table metadata is cached per schema and reloaded once the schema_version changes.
/// BulkLoad needs an INSERT BULK just before it.
/// </summary>
sealed class Col { public string Name; public TypeSpec Type; public bool Identity; }
sealed class Result { public List<Col> Cols = new(); public List<object[]> Rows = new(); }

/// <summary>What one statement produced.</summary>
sealed class Outcome
{
    public Result Rs;
    public long Count = -1;      // rows affected or returned; -1: none
    public byte Cmd;             // DONE's current command (0xC1 select, 0xC3 insert, 0xC4 delete, 0xC5 update)
    public string Error;
    public int ErrNo;
    public byte Env;             // ENVCHANGE to send first: 1 database, 8 begin, 9 commit, 10 rollback transaction
    public string EnvValue;
}

sealed class Engine : ISchema, IDisposable
{
    public static bool Log;
    public readonly string DataDir;
    public string Catalog { get; private set; }
    public int Spid { get; }
    public int TranCount { get; private set; }
    public bool FmtOnly, NoCount;
    public long TranId;

    SqliteConnection conn;
    sqlite3 db;
    readonly Translator tr;
    Dictionary<string, object> prms = new();
    readonly Dictionary<string, (long ver, long seq, Dictionary<string, TableInfo> tables)> schemas = new(StringComparer.OrdinalIgnoreCase);
    long stmtSeq;   // bumped before each statement and after each change
    readonly HashSet<string> attached = new(StringComparer.OrdinalIgnoreCase);
    BulkTarget pendingBulk;

    sealed class BulkTarget { public TableInfo Table; public bool KeepNulls; }

    public Engine(string dataDir, int spid)
    {
        DataDir = dataDir;
        Spid = spid;
        tr = new Translator(this);
    }

    static string Q(string n) => TSql.Quote(n);
    static string Lit(string s) => TSql.Lit(s);

    // ---------------------------------------------------------------- catalogs
    string CatalogFile(string name, bool create)
    {
        if (name.IndexOfAny(new[] { '/', '\\', '\0' }) >= 0 || name.Trim('.') == "") throw new TSqlException(911, $"Database '{name}' does not exist.");
        var existing = Directory.EnumerateFiles(DataDir, "*.db").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        if (existing != null) return existing;
        if (!create) throw new TSqlException(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
        return Path.Combine(DataDir, name + ".db");
    }

    public void Open(string catalog)
    {
        string path = CatalogFile(catalog, true);
        conn?.Dispose();
        schemas.Clear();
        attached.Clear();
        conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false, Mode = SqliteOpenMode.ReadWriteCreate }.ToString());
        conn.Open();
        db = conn.Handle;
        Conv.Register(conn, this);
        Exec("PRAGMA busy_timeout=15000");
        Rows("PRAGMA journal_mode=WAL");
        Exec("PRAGMA recursive_triggers=OFF");
        Exec("PRAGMA foreign_keys=OFF");
        Exec("PRAGMA synchronous=NORMAL");
        Catalog = catalog;
        string cat = Lit(catalog), user = "substr(m.name,1,7) <> 'sqlite_' AND substr(m.name,1,5) <> 'tsql_'";
        // TABLE_SCHEMA is always 'dbo' in these views, whatever schema a SQL Server table would be
        // in.
        Exec($"CREATE TEMP VIEW tsql_is_tables AS SELECT {cat} AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name COLLATE TSQL AS TABLE_NAME, " +
             $"CASE m.type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM main.sqlite_master m WHERE m.type IN ('table','view') AND {user}");
        Exec($"CREATE TEMP VIEW tsql_is_columns AS SELECT {cat} AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name COLLATE TSQL AS TABLE_NAME, " +
             "p.name COLLATE TSQL AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, p.dflt_value AS COLUMN_DEFAULT, " +
             "CASE WHEN p.\"notnull\" <> 0 OR p.pk <> 0 THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, tsql_datatype(p.type) AS DATA_TYPE, " +
             "tsql_charlen(p.type) AS CHARACTER_MAXIMUM_LENGTH, tsql_numprec(p.type) AS NUMERIC_PRECISION, tsql_numscale(p.type) AS NUMERIC_SCALE " +
             $"FROM main.sqlite_master m JOIN pragma_table_info(m.name, 'main') p WHERE m.type IN ('table','view') AND {user}");
        Exec("CREATE TEMP VIEW tsql_sys_objects AS SELECT m.name COLLATE TSQL AS name, m.name COLLATE TSQL AS object_id, " +
             "CASE m.type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' WHEN 'trigger' THEN 'TR' ELSE 'PK' END AS type, " +
             "CASE m.type WHEN 'table' THEN 'USER_TABLE' WHEN 'view' THEN 'VIEW' WHEN 'trigger' THEN 'SQL_TRIGGER' ELSE 'PRIMARY_KEY_CONSTRAINT' END AS type_desc, " +
             $"1 AS schema_id FROM main.sqlite_master m WHERE {user}");
    }

    public string Attach(string catalog)
    {
        if (string.Equals(catalog, Catalog, StringComparison.OrdinalIgnoreCase)) return null;
        if (attached.Contains(catalog)) return attached.First(a => string.Equals(a, catalog, StringComparison.OrdinalIgnoreCase));
        Exec($"ATTACH DATABASE {Lit(CatalogFile(catalog, false))} AS {Q(catalog)}");
        attached.Add(catalog);
        return catalog;
    }

    public void Dispose()
    {
        try { if (TranCount > 0) Exec("ROLLBACK"); } catch { }
        conn?.Dispose();
        conn = null;
    }

    // ---------------------------------------------------------------- schema
    public TableInfo Table(string schema, string name)
    {
        schema ??= "main";
        if (!schema.Equals("main", StringComparison.OrdinalIgnoreCase) && !schema.Equals("temp", StringComparison.OrdinalIgnoreCase) && !attached.Contains(schema))
            return null;
        var tables = Tables(schema);
        if (tables.TryGetValue(name, out var ti)) return ti;
        // load one table at a time: a catalog holds the tables of every company
        var r = Rows($"SELECT name, sql FROM {Q(schema)}.sqlite_master WHERE type = 'table' AND name = {Lit(name)} COLLATE NOCASE AND substr(name,1,7) <> 'sqlite_'");
        if (r.Count == 0) return tables[name] = null;
        ti = new TableInfo { Schema = schema, Name = (string)r[0][0] };
        bool autoinc = (r[0][1] as string ?? "").Contains("AUTOINCREMENT", StringComparison.OrdinalIgnoreCase);
        foreach (var p in Rows($"PRAGMA {Q(schema)}.table_info({Q(ti.Name)})"))
        {
            string type = p[2] as string ?? "";
            ti.Cols.Add(new ColInfo
            {
                Name = (string)p[1], Type = type, NotNull = Convert.ToInt64(p[3]) != 0, Default = p[4] as string,
                IsIdentity = autoinc && Convert.ToInt64(p[5]) == 1 && type.Equals("INTEGER", StringComparison.OrdinalIgnoreCase)
            });
        }
        return tables[name] = ti;
    }

    /// <summary>The tables known so far in a schema; emptied when another statement (of any session) changed the schema.</summary>
    Dictionary<string, TableInfo> Tables(string schema)
    {
        if (schemas.TryGetValue(schema, out var c) && c.seq == stmtSeq) return c.tables;
        long ver = Convert.ToInt64(Rows($"PRAGMA {Q(schema)}.schema_version")[0][0]);
        var tables = c.tables != null && c.ver == ver ? c.tables : new Dictionary<string, TableInfo>(StringComparer.OrdinalIgnoreCase);
        schemas[schema] = (ver, stmtSeq, tables);
        return tables;
    }

    /// <summary>OBJECT_ID('name'): the table's own name when it exists (our object ids are names), else NULL.</summary>
    public object ObjectId(string name)
    {
        if (name == null) return null;
        var parts = name.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).ToList();
        if (parts.Count >= 3 && parts[0] != "" && !string.Equals(parts[0], Catalog, StringComparison.OrdinalIgnoreCase)) return null;
        var t = Table(null, parts[^1]);
        if (t != null) return t.Name;
        var v = Rows($"SELECT name FROM main.sqlite_master WHERE type = 'view' AND name = {Lit(parts[^1])} COLLATE NOCASE");
        return v.Count > 0 ? v[0][0] : null;
    }

    public object ColumnProperty(string table, string col, string prop)
    {
        var t = table == null ? null : Table(null, table);
        var c = t?.Col(col ?? "");
        if (c == null) return null;
        var ty = Types.Of(c.Type);
        return (prop ?? "").ToLowerInvariant() switch
        {
            "allowsnull" => c.NotNull || c.IsIdentity ? 0L : 1L,
            "isidentity" => c.IsIdentity ? 1L : 0L,
            "precision" => ty.Numeric ? ty.Prec : Conv.CharLen(c.Type),
            "scale" => ty.Numeric ? ty.Scale : null,
            "columnid" => (long)(t.Cols.IndexOf(c) + 1),
            _ => 0L
        };
    }

    // ---------------------------------------------------------------- raw SQLite
    Exception Fail() => new SqliteException(raw.sqlite3_errmsg(db).utf8_to_string(), raw.sqlite3_errcode(db));

    sqlite3_stmt Prepare(string sql)
    {
        if (Log && !sql.StartsWith("PRAGMA") && !sql.StartsWith("SELECT name, sql FROM") && !sql.StartsWith("CREATE TEMP VIEW"))
            Console.Error.WriteLine($"[{Spid}]   sqlite: {sql}");
        if (raw.sqlite3_prepare_v2(db, sql, out var st, out string tail) != raw.SQLITE_OK) throw Fail();
        if (!string.IsNullOrWhiteSpace(tail)) { raw.sqlite3_finalize(st); throw new TSqlException(102, "Internal: more than one statement in " + sql); }
        return st;
    }

    void Bind(sqlite3_stmt st, Dictionary<string, object> values)
    {
        int n = raw.sqlite3_bind_parameter_count(st);
        for (int i = 1; i <= n; i++)
        {
            string name = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string();
            object v;
            if (name == null || !values.TryGetValue(name.ToLowerInvariant(), out v))
                throw new TSqlException(137, $"Must declare the scalar variable \"{name}\".");
            BindValue(st, i, v);
        }
    }

    static void BindValue(sqlite3_stmt st, int i, object v)
    {
        switch (v)
        {
            case null: case DBNull: raw.sqlite3_bind_null(st, i); break;
            case long l: raw.sqlite3_bind_int64(st, i, l); break;
            case int n: raw.sqlite3_bind_int64(st, i, n); break;
            case bool b: raw.sqlite3_bind_int64(st, i, b ? 1 : 0); break;
            case double d: raw.sqlite3_bind_double(st, i, d); break;
            // A decimal is stored as a double here, so values with more than about 15 significant
            // digits lose precision, unlike SQL Server's exact decimal and numeric types.
            case decimal m: raw.sqlite3_bind_double(st, i, (double)m); break;
            case byte[] bytes: raw.sqlite3_bind_blob(st, i, bytes); break;
            case DateTime dt: raw.sqlite3_bind_text(st, i, Conv.Canon(dt)); break;
            default: raw.sqlite3_bind_text(st, i, Convert.ToString(v, CultureInfo.InvariantCulture)); break;
        }
    }

    static object Value(sqlite3_stmt st, int i) => raw.sqlite3_column_type(st, i) switch
    {
        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i),
        raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
        raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(),
        raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(),
        _ => null
    };

    bool Step(sqlite3_stmt st)
    {
        int rc = raw.sqlite3_step(st);
        if (rc == raw.SQLITE_ROW) return true;
        if (rc == raw.SQLITE_DONE) return false;
        throw Fail();
    }

    /// <summary>Runs one statement; returns the rows (internal queries, no parameters).</summary>
    List<object[]> Rows(string sql)
    {
        var st = Prepare(sql);
        try
        {
            var rows = new List<object[]>();
            int n = raw.sqlite3_column_count(st);
            while (Step(st))
            {
                var r = new object[n];
                for (int i = 0; i < n; i++) r[i] = Value(st, i);
                rows.Add(r);
            }
            return rows;
        }
        finally { raw.sqlite3_finalize(st); }
    }

    /// <summary>Runs one statement with the batch's parameters; returns the number of rows changed.</summary>
    long Exec(string sql, bool bind = false)
    {
        var st = Prepare(sql);
        try
        {
            if (bind) Bind(st, prms);
            while (Step(st)) { }
            return raw.sqlite3_changes(db);
        }
        finally { raw.sqlite3_finalize(st); stmtSeq++; }
    }

    /// <summary>Runs a query and types its columns as SQL Server would: declared type, else the
    /// translator's hint, else what the values are.</summary>
    Result Query(string sql, SelectInfo info, bool metadataOnly)
    {
        var st = Prepare(sql);
        try
        {
            Bind(st, prms);
            int n = raw.sqlite3_column_count(st);
            var res = new Result();
            while (!metadataOnly && Step(st))
            {
                var r = new object[n];
                for (int i = 0; i < n; i++) r[i] = Value(st, i);
                res.Rows.Add(r);
            }
            for (int i = 0; i < n; i++)
            {
                string name = raw.sqlite3_column_name(st, i).utf8_to_string() ?? "";
                string decl = raw.sqlite3_column_decltype(st, i).utf8_to_string();
                string hint = info != null && i < info.Hints.Count ? info.Hints[i] : null;
                bool unnamed = decl == null && info != null && i < info.Unnamed.Count && info.Unnamed[i];
                string dbn = raw.sqlite3_column_database_name(st, i).utf8_to_string();
                string tbl = raw.sqlite3_column_table_name(st, i).utf8_to_string();
                string org = raw.sqlite3_column_origin_name(st, i).utf8_to_string();
                bool identity = tbl != null && org != null && dbn != "temp" && Table(dbn, tbl)?.Col(org)?.IsIdentity == true;
                var type = decl != null ? Types.Of(decl) : hint != null ? Types.Of(hint) : Infer(res.Rows, i);
                if (type.Kind == SqlKind.Text && !type.Max && res.Rows.Any(r => r[i] is string s && s.Length > 4000)) type = type with { Max = true };
                if (type.Kind == SqlKind.Binary && !type.Max && res.Rows.Any(r => r[i] is byte[] b && b.Length > 8000)) type = type with { Max = true };
                res.Cols.Add(new Col { Name = unnamed ? "" : name, Type = type, Identity = identity });
            }
            return res;
        }
        finally { raw.sqlite3_finalize(st); }
    }

    static TypeSpec Infer(List<object[]> rows, int i)
    {
        var vals = rows.Select(r => r[i]).Where(v => v != null).ToList();
        if (vals.Count == 0) return Types.Of("nvarchar(4000)");
        if (vals.All(v => v is long)) return Types.Of(vals.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? "int" : "bigint");
        if (vals.All(v => v is long or double)) return Types.Of("float");
        if (vals.All(v => v is byte[])) return Types.Of("varbinary(max)");
        if (vals.All(v => v is string s && Conv.CanonRx.IsMatch(s))) return Types.Of("datetime");
        return Types.Of("nvarchar(4000)");
    }

    // ---------------------------------------------------------------- batches
    public List<Outcome> Execute(string sql, Dictionary<string, object> parameters)
    {
        prms = new Dictionary<string, object>();
        if (parameters != null) foreach (var kv in parameters) prms[kv.Key.ToLowerInvariant()] = kv.Value;
        if (Log) Console.Error.WriteLine($"[{Spid}] {Catalog}> {sql}" + (prms.Count > 0 ? "  -- " + string.Join(", ", prms.Select(kv => kv.Key + "=" + Show(kv.Value))) : ""));
        var outs = new List<Outcome>();
        List<Stmt> stmts;
        try { stmts = TSql.Split(TSql.Tokenize(sql)); }
        catch (Exception ex) { outs.Add(Error(ex)); return outs; }
        foreach (var s in stmts) Run(s, outs);
        return outs;
    }

    static string Show(object v) => v switch { null => "NULL", byte[] b => $"<{b.Length} bytes>", string s => "'" + (s.Length > 60 ? s.Substring(0, 60) + "..." : s) + "'", _ => Convert.ToString(v, CultureInfo.InvariantCulture) };

    void Run(Stmt s, List<Outcome> outs)
    {
        switch (s)
        {
            case BlockStmt b:
                foreach (var x in b.Body) Run(x, outs);
                break;
            case IfStmt i:
                bool cond;
                stmtSeq++;
                try { cond = Condition(i.Cond); }
                catch (Exception ex) { outs.Add(Error(ex)); return; }
                var branch = cond ? i.Then : i.Else;
                if (branch != null) Run(branch, outs);
                break;
            case SimpleStmt ss:
                stmtSeq++;
                try { outs.Add(Simple(ss.T)); }
                catch (Exception ex) { outs.Add(Error(ex)); }
                break;
        }
    }

    Outcome Error(Exception ex)
    {
        int no = ex is TSqlException te ? te.Number : 50000;
        string msg = ex.Message;
        if (ex is SqliteException)
        {
            if (msg.Contains("no such table")) no = 208;
            else if (msg.Contains("no such column")) no = 207;
            else if (msg.Contains("UNIQUE constraint")) no = 2627;
            else if (msg.Contains("NOT NULL constraint")) no = 515;
            else if (msg.Contains("syntax error")) no = 102;
            else if (msg.Contains("already exists")) no = 2714;
            else if (msg.Contains("duplicate column")) no = 2705;
            int cut = msg.IndexOf("SQLite Error", StringComparison.Ordinal);
            if (cut >= 0) msg = msg.Substring(msg.IndexOf(':', cut) + 1).Trim();
        }
        if (Log) Console.Error.WriteLine($"[{Spid}]   error {no}: {msg}");
        return new Outcome { Error = msg, ErrNo = no };
    }

    static Outcome Done(long count = -1, byte cmd = 0) => new() { Count = count, Cmd = cmd };

    bool Condition(List<Tok> cond)
    {
        var t = new List<Tok> { Tok.W("SELECT"), Tok.W("CASE"), Tok.W("WHEN"), Tok.O("(") };
        t.AddRange(cond);
        t.AddRange(new[] { Tok.O(")"), Tok.W("THEN"), new Tok(TK.Num, "1"), Tok.W("ELSE"), new Tok(TK.Num, "0"), Tok.W("END") });
        return Convert.ToInt64(Scalar(t)) == 1;
    }

    object Scalar(List<Tok> select)
    {
        var t = tr.Names(select);
        var refs = tr.Refs(t);
        var rs = Query(TSql.Render(tr.Rewrite(t, refs)), null, false);
        return rs.Rows.Count > 0 && rs.Cols.Count > 0 ? rs.Rows[0][0] : null;
    }

    Outcome Simple(List<Tok> t)
    {
        var f = t[0];
        string w = f.K == TK.Word ? f.Upper : f.V;
        if (FmtOnly && w is "INSERT" or "UPDATE" or "DELETE" or "CREATE" or "ALTER" or "DROP" or "TRUNCATE") return Done();
        switch (w)
        {
            case "SELECT": case "WITH": case "(": return Select(t);
            case "INSERT": return t.Count > 1 && t[1].Is("BULK") ? InsertBulk(t) : Dml(t, 0xC3);
            case "UPDATE": return Dml(t, 0xC5);
            case "DELETE": return Dml(t, 0xC4);
            case "CREATE": return Create(t);
            case "ALTER": return Alter(t);
            case "DROP": return Drop(t);
            case "TRUNCATE": return Truncate(t);
            case "SET": return Set(t);
            case "DECLARE": return Declare(t);
            case "EXEC": case "EXECUTE": return ExecProc(t);
            case "BEGIN": Begin(); return new Outcome { Env = 8 };
            case "COMMIT": Commit(); return new Outcome { Env = 9 };
            case "ROLLBACK": Rollback(); return new Outcome { Env = 10 };
            case "SAVE": case "PRINT": case "RETURN": case "GO": case "GRANT": return Done();
            case "USE":
                if (t.Count < 2) break;
                if (TranCount > 0) throw new TSqlException(3902, "USE is not allowed in a transaction here.");
                // Open creates the catalog file when no file of that name exists, so USE with an
                // unknown database gives a new empty catalog here, where SQL Server fails with
                // error 911.
                Open(t[1].V);
                return new Outcome { Env = 1, EnvValue = t[1].V };
        }
        throw new TSqlException(102, $"Incorrect syntax near '{f.V}'.");
    }

    Outcome Select(List<Tok> t)
    {
        t = tr.Names(t);
        var refs = tr.Refs(t);
        var info = tr.AnalyzeSelect(t, refs);
        int into = t[0].Is("SELECT") ? TSql.FindTop(t, 1, k => k.Is("INTO") || k.Is("FROM")) : -1;
        if (into >= 0 && t[into].Is("INTO")) return SelectInto(t, into, refs);
        var rs = Query(TSql.Render(tr.Rewrite(t, refs)), info, FmtOnly);
        return new Outcome { Rs = rs, Count = rs.Rows.Count, Cmd = 0xC1 };
    }

    Outcome SelectInto(List<Tok> t, int into, List<TableRef> refs)
    {
        int e = TSql.AfterName(t, into + 1);
        var name = t.GetRange(into + 1, e - into - 1);
        var select = t.GetRange(0, into);
        select.AddRange(t.GetRange(e, t.Count - e));
        var sql = TSql.Render(tr.Rewrite(select, refs));
        Exec($"CREATE TABLE {TSql.Render(name)} AS {sql}", true);
        return Done(raw.sqlite3_changes(db), 0xC3);
    }

    Outcome Dml(List<Tok> t, byte cmd)
    {
        t = tr.Names(t);
        TableInfo convertAfter = null;
        if (cmd == 0xC3)
        {
            if (t.Count > 1 && !t[1].Is("INTO")) t.Insert(1, Tok.W("INTO"));
            var plan = tr.Insert(t);
            t = plan.Tokens;
            convertAfter = plan.ConvertAfter;
        }
        if (cmd == 0xC5) t = tr.Update(t);
        if (cmd == 0xC4) t = tr.Delete(t);
        var refs = tr.Refs(t);
        string target = convertAfter == null ? null : $"{Q(convertAfter.Schema)}.{Q(convertAfter.Name)}";
        object before = target == null ? null : Rows($"SELECT max(rowid) FROM {target}")[0][0];
        long n = Exec(TSql.Render(tr.Rewrite(t, refs)), true);
        if (target != null)
        {
            // INSERT ... SELECT: convert the new rows for their columns (idempotent, so other sessions' rows do not matter)
            var conv = convertAfter.Cols.Where(c => !c.IsIdentity && Types.Of(c.Type) is var k && (k.Numeric || k.Kind == SqlKind.DateTime));
            Exec($"UPDATE {target} SET {string.Join(", ", conv.Select(c => $"{Q(c.Name)} = tsql_cv({Q(c.Name)}, {Lit(c.Type)})"))} WHERE rowid > {Convert.ToInt64(before ?? 0L)}");
        }
        return Done(n, cmd);
    }

    Outcome Create(List<Tok> t)
    {
        t = tr.Names(t);
        int i = 1;
        bool unique = false;
        while (i < t.Count && (t[i].Is("UNIQUE") || t[i].Is("CLUSTERED") || t[i].Is("NONCLUSTERED"))) { unique |= t[i].Is("UNIQUE"); i++; }
        if (i < t.Count && t[i].Is("TABLE"))
        {
            var plan = tr.CreateTable(t);
            Exec(plan.Sql);
            return Done();
        }
        if (i < t.Count && t[i].Is("INDEX"))
        {
            // CREATE INDEX name ON table (cols) [INCLUDE (...)] [WITH (...)] [ON x]: index names are per table in T-SQL
            string name = t[i + 1].V;
            int on = i + 2, tEnd = TSql.AfterName(t, on + 1);
            var table = t.GetRange(on + 1, tEnd - on - 1);
            int close = TSql.Match(t, tEnd);
            var cols = t.GetRange(tEnd, close - tEnd + 1);
            string schema = table.Count >= 3 ? TSql.Render(table.GetRange(0, 2)) : "";
            Exec($"CREATE {(unique ? "UNIQUE " : "")}INDEX IF NOT EXISTS {schema}{Q(table[^1].V + "_" + name)} ON {Q(table[^1].V)} {TSql.Render(cols)}");
            return Done();
        }
        if (i < t.Count && t[i].Is("VIEW"))
        {
            int asAt = TSql.FindTop(t, i + 1, k => k.Is("AS"));
            var select = t.GetRange(asAt + 1, t.Count - asAt - 1);
            Exec($"CREATE VIEW {TSql.Render(t.GetRange(i + 1, asAt - i - 1))} AS {TSql.Render(tr.Rewrite(select, tr.Refs(select)))}");
            return Done();
        }
        throw new TSqlException(102, $"CREATE {(i < t.Count ? t[i].V : "")} is not supported by this stand-in.");
    }

    TableInfo NamedTable(List<Tok> t, int at, out int end)
    {
        end = TSql.AfterName(t, at);
        var name = t.GetRange(at, end - at).Where(k => !k.IsOp(".")).ToList();
        var ti = Table(name.Count >= 2 ? name[0].V : null, name.Count > 0 ? name[^1].V : "");
        return ti ?? throw new TSqlException(4902, $"Cannot find the object \"{string.Join(".", name.Select(n => n.V))}\" because it does not exist or you do not have permissions.");
    }

    Outcome Alter(List<Tok> t)
    {
        t = tr.Names(t);
        if (t.Count < 4 || !t[1].Is("TABLE")) throw new TSqlException(102, "Only ALTER TABLE is supported by this stand-in.");
        var ti = NamedTable(t, 2, out int i);
        string name = $"{Q(ti.Schema)}.{Q(ti.Name)}";
        if (i >= t.Count) return Done();
        if (t[i].Is("ADD"))
        {
            foreach (var el in TSql.SplitTop(t.GetRange(i + 1, t.Count - i - 1)))
            {
                // Constraints in ALTER TABLE ADD are skipped and never enforced here, while SQL
                // Server adds and checks them.
                if (el.Count == 0 || el[0].Is("CONSTRAINT") || el[0].Is("PRIMARY") || el[0].Is("UNIQUE") || el[0].Is("FOREIGN") || el[0].Is("CHECK")) continue;
                string def = tr.ColumnDef(el, out var col, out _, out bool nullableDefault);
                Exec($"ALTER TABLE {name} ADD COLUMN {def}");
                // SQL Server gives existing rows NULL in a new nullable column, whatever its DEFAULT
                if (nullableDefault) Exec($"UPDATE {name} SET {Q(col)} = NULL");
            }
        }
        else if (t[i].Is("DROP") && i + 1 < t.Count && t[i + 1].Is("COLUMN"))
        {
            foreach (var el in TSql.SplitTop(t.GetRange(i + 2, t.Count - i - 2)))
                if (el.Count > 0) Exec($"ALTER TABLE {name} DROP COLUMN {Q(el[^1].V)}");
        }
        // ALTER COLUMN, DROP CONSTRAINT, [NO]CHECK: accepted, nothing to change in SQLite
        return Done();
    }

    Outcome Drop(List<Tok> t)
    {
        t = tr.Names(t);
        if (t.Count < 3) throw new TSqlException(102, "Incorrect syntax near 'DROP'.");
        string what = t[1].Upper;
        int i = 2;
        bool ifExists = i + 1 < t.Count && t[i].Is("IF") && t[i + 1].Is("EXISTS");
        if (ifExists) i += 2;
        if (what == "INDEX")
        {
            // DROP INDEX name ON table | DROP INDEX table.name
            var rest = t.GetRange(i, t.Count - i);
            int on = rest.FindIndex(k => k.Is("ON"));
            string idx = on > 0 ? Q(rest[on + 1 < rest.Count ? rest.Count - 1 : 0].V + "_" + rest[0].V) : Q(rest[0].V + "_" + rest[^1].V);
            Exec($"DROP INDEX IF EXISTS {idx}");
            return Done();
        }
        if (what is not ("TABLE" or "VIEW")) throw new TSqlException(102, $"DROP {t[1].V} is not supported by this stand-in.");
        foreach (var n in TSql.SplitTop(t.GetRange(i, t.Count - i)))
            if (n.Count > 0) Exec($"DROP {what} {(ifExists ? "IF EXISTS " : "")}{TSql.Render(n)}");
        return Done();
    }

    Outcome Truncate(List<Tok> t)
    {
        t = tr.Names(t);
        var ti = NamedTable(t, 2, out _);
        Exec($"DELETE FROM {Q(ti.Schema)}.{Q(ti.Name)}");
        if (ti.Identity != null) Exec($"DELETE FROM {Q(ti.Schema)}.sqlite_sequence WHERE name = {Lit(ti.Name)}");
        return Done();
    }

    Outcome Set(List<Tok> t)
    {
        if (t.Count >= 3 && t[1].K == TK.Var)
        {
            var op = t[2];
            var expr = new List<Tok> { Tok.W("SELECT") };
            if (op.V != "=") { expr.Add(t[1]); expr.Add(Tok.O(op.V.Substring(0, 1))); expr.Add(Tok.O("(")); }
            expr.AddRange(t.GetRange(3, t.Count - 3));
            if (op.V != "=") expr.Add(Tok.O(")"));
            prms[t[1].V.ToLowerInvariant()] = Scalar(expr);
            return Done();
        }
        bool on = t.Count > 2 && t[^1].Is("ON");
        if (t.Count > 1 && t[1].Is("FMTONLY")) FmtOnly = on;
        else if (t.Count > 1 && t[1].Is("NOCOUNT")) NoCount = on;
        return Done();
    }

    Outcome Declare(List<Tok> t)
    {
        foreach (var d in TSql.SplitTop(t.GetRange(1, t.Count - 1)))
        {
            if (d.Count < 2 || d[0].K != TK.Var) throw new TSqlException(102, "Incorrect syntax near 'DECLARE'.");
            if (d[1].Is("TABLE") || (d.Count > 2 && d[2].Is("TABLE"))) throw new TSqlException(102, "Table variables are not supported by this stand-in.");
            int eq = d.FindIndex(k => k.IsOp("="));
            object v = null;
            if (eq > 0)
            {
                var expr = new List<Tok> { Tok.W("SELECT") };
                expr.AddRange(d.GetRange(eq + 1, d.Count - eq - 1));
                v = Scalar(expr);
            }
            prms[d[0].V.ToLowerInvariant()] = v;
        }
        return Done();
    }

    Outcome ExecProc(List<Tok> t)
    {
        int i = 1;
        if (i + 1 < t.Count && t[i].K == TK.Var && t[i + 1].IsOp("=")) i += 2;
        int e = i;
        while (e < t.Count && (t[e].K is TK.Word or TK.QIdent || t[e].IsOp("."))) e++;
        var nameParts = t.GetRange(i, e - i).Where(k => !k.IsOp(".")).ToList();
        string proc = nameParts.Count > 0 ? nameParts[^1].V : "";
        if (proc.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase) && e < t.Count && t[e].K == TK.Str)
            return Collations(t[e].V);
        // Only sp_tablecollations with a string argument is answered. Every other procedure,
        // including system procedures that SQL Server would run, fails with error 2812.
        throw new TSqlException(2812, $"Could not find stored procedure '{proc}'.");
    }

    /// <summary>sp_tablecollations_100 N'schema.[table]': what SqlBulkCopy asks before a bulk load.</summary>
    Outcome Collations(string arg)
    {
        var name = arg.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).Last();
        var ti = Table(null, name) ?? throw new TSqlException(208, $"Invalid object name '{name}'.");
        var rs = new Result();
        rs.Cols.Add(new Col { Name = "colid", Type = Types.Of("int") });
        rs.Cols.Add(new Col { Name = "name", Type = Types.Of("nvarchar(128)") });
        rs.Cols.Add(new Col { Name = "tds_collation_100", Type = Types.Of("varbinary(5)") });
        rs.Cols.Add(new Col { Name = "collation_name", Type = Types.Of("nvarchar(128)") });
        for (int i = 0; i < ti.Cols.Count; i++)
        {
            bool text = Types.Of(ti.Cols[i].Type).Kind == SqlKind.Text && !ti.Cols[i].IsIdentity;
            // Every text column reports SQL_Latin1_General_CP1_CI_AS and the same TDS collation
            // bytes, whatever collation it was declared with.
            rs.Rows.Add(new object[] { (long)(i + 1), ti.Cols[i].Name, text ? Tds.Collation : null, text ? "SQL_Latin1_General_CP1_CI_AS" : null });
        }
        return new Outcome { Rs = rs, Count = rs.Rows.Count, Cmd = 0xC1 };
    }

    // ---------------------------------------------------------------- transactions
    public void Begin()
    {
        // BEGIN IMMEDIATE takes the write lock on the whole catalog file. While one session has a
        // transaction open, writers in other sessions wait up to the 15-second busy timeout and
        // then fail. SQL Server locks at row or page level instead.
        if (TranCount == 0) { Exec("BEGIN IMMEDIATE"); TranId++; }
        TranCount++;
    }

    public void Commit()
    {
        if (TranCount == 0) throw new TSqlException(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--TranCount == 0) Exec("COMMIT");
    }

    public void Rollback()
    {
        if (TranCount == 0) throw new TSqlException(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        TranCount = 0;
        Exec("ROLLBACK");
    }

    /// <summary>sp_reset_connection: what a pooled connection gets before it is used again.</summary>
    public void Reset(string loginCatalog)
    {
        if (TranCount > 0) { TranCount = 0; try { Exec("ROLLBACK"); } catch { } }
        FmtOnly = NoCount = false;
        prms.Clear();
        pendingBulk = null;
        if (!string.Equals(Catalog, loginCatalog, StringComparison.Ordinal)) Open(loginCatalog);
    }

    // ---------------------------------------------------------------- bulk load (SqlBulkCopy)
    Outcome InsertBulk(List<Tok> t)
    {
        t = tr.Names(t);
        var ti = NamedTable(t, 2, out int e);
        pendingBulk = new BulkTarget { Table = ti, KeepNulls = t.Skip(e).Any(k => k.Is("KEEP_NULLS")) };
        return Done();
    }

    public bool BulkPending => pendingBulk != null;

    /// <summary>The rows of a BulkLoad message into the table named by the preceding "insert bulk".
    /// A NULL takes the column's default unless KEEP_NULLS; identity values only come when KeepIdentity.</summary>
    public Outcome BulkLoad(List<string> columns, List<object[]> rows)
    {
        var bt = pendingBulk ?? throw new TSqlException(4804, "A bulk load arrived with no INSERT BULK before it.");
        pendingBulk = null;
        if (Log) Console.Error.WriteLine($"[{Spid}] {Catalog}> bulk load of {rows.Count} rows into {bt.Table.Name} ({string.Join(", ", columns)})");
        var cols = columns.Select(c => bt.Table.Col(c) ?? throw new TSqlException(4819, $"Column '{c}' is not in table '{bt.Table.Name}'.")).ToList();
        var names = cols.Select(c => c.Name).ToList();
        var types = cols.Select(c => c.Type).ToList();
        var cache = new Dictionary<string, sqlite3_stmt>();
        Exec("SAVEPOINT tsql_bulk");
        try
        {
            foreach (var row in rows)
            {
                var use = Enumerable.Range(0, names.Count).Where(i => bt.KeepNulls || row[i] != null).ToList();
                string key = string.Join(",", use);
                if (!cache.TryGetValue(key, out var st))
                {
                    string target = $"{Q(bt.Table.Schema)}.{Q(bt.Table.Name)}";
                    string sql = use.Count == 0 ? $"INSERT INTO {target} DEFAULT VALUES"
                        : $"INSERT INTO {target} ({string.Join(", ", use.Select(i => Q(names[i])))}) VALUES ({string.Join(", ", use.Select(i => "?"))})";
                    cache[key] = st = Prepare(sql);
                }
                raw.sqlite3_reset(st);
                raw.sqlite3_clear_bindings(st);
                for (int k = 0; k < use.Count; k++) BindValue(st, k + 1, Conv.Store(row[use[k]], types[use[k]]));
                while (Step(st)) { }
            }
            Exec("RELEASE tsql_bulk");
        }
        catch
        {
            try { Exec("ROLLBACK TO tsql_bulk"); Exec("RELEASE tsql_bulk"); } catch { }
            throw;
        }
        finally
        {
            foreach (var st in cache.Values) raw.sqlite3_finalize(st);
        }
        return Done(rows.Count);
    }
}
