// Stand-in for Microsoft SQL Server: runs T-SQL batches on PostgreSQL (splits statements, does
// if/begin/end/declare/select @v=, translates the T-SQL idioms the project uses).
using System.Globalization;
using System.Text;
using Npgsql;

record Tok(char K, string S); // K: w word, s string, q quoted name, v variable, n number, p punctuation

class Result { public string[] Names; public Type[] Types; public List<object[]> Rows; public long Count = -1; }

class Db : IDisposable
{
    /// <summary>
    /// The datediff defined here counts date_trunc boundaries. For week it uses PostgreSQL's weeks,
    /// which start on Monday, whereas SQL Server's DATEDIFF counts Sunday week boundaries.
    /// </summary>
    const string Prelude = @"create or replace function getdate() returns timestamp language sql stable as 'select localtimestamp';
drop function if exists scope_identity();
create function scope_identity() returns numeric language plpgsql as 'begin return lastval(); exception when others then return null; end';
create or replace function datediff(u text, a timestamp, b timestamp) returns int language sql immutable as $$select (case u when 'year' then extract(year from b)-extract(year from a) when 'month' then (extract(year from b)-extract(year from a))*12+extract(month from b)-extract(month from a) else extract(epoch from date_trunc(u,b)-date_trunc(u,a))/extract(epoch from ('1 '||u)::interval) end)::int$$;
create or replace function dateadd(u text, n int, d timestamp) returns timestamp language sql immutable as $$select d + n * ('1 '||u)::interval$$;
do $$begin create operator + (leftarg=text, rightarg=text, function=textcat); exception when duplicate_function then null; end$$";
    static readonly HashSet<string> Starts = new() { "select", "insert", "update", "delete", "if", "else", "begin", "end", "declare", "set", "create", "drop", "alter", "exec", "execute", "while", "return", "print", "truncate", "commit", "rollback" };
    /// <summary>
    /// bit maps to int, so a value such as 5 is stored as 5, whereas SQL Server stores any nonzero
    /// value as 1. tinyint maps to smallint, which accepts negatives and values above 255 that SQL
    /// Server's 0 to 255 range rejects.
    /// </summary>
    static readonly Dictionary<string, string> Words = new() { ["nvarchar"] = "varchar", ["nchar"] = "char", ["ntext"] = "text", ["datetime"] = "timestamp", ["datetime2"] = "timestamp", ["smalldatetime"] = "timestamp", ["tinyint"] = "smallint", ["bit"] = "int", ["uniqueidentifier"] = "uuid", ["image"] = "bytea", ["varbinary"] = "bytea", ["money"] = "numeric(19,4)", ["like"] = "ilike", ["isnull"] = "coalesce", ["len"] = "length", ["tran"] = "transaction", ["newid"] = "gen_random_uuid" };
    static readonly Dictionary<string, string> Parts = new() { ["yy"] = "year", ["yyyy"] = "year", ["mm"] = "month", ["m"] = "month", ["dd"] = "day", ["d"] = "day", ["hh"] = "hour", ["mi"] = "minute", ["n"] = "minute", ["ss"] = "second", ["s"] = "second" };
    static readonly Dictionary<string, string> Styles = new() { ["108"] = "HH24:MI:SS", ["8"] = "HH24:MI:SS", ["120"] = "YYYY-MM-DD HH24:MI:SS", ["20"] = "YYYY-MM-DD HH24:MI:SS", ["121"] = "YYYY-MM-DD HH24:MI:SS.MS", ["23"] = "YYYY-MM-DD", ["111"] = "YYYY/MM/DD", ["112"] = "YYYYMMDD" };
    class ReturnNow : Exception { }

    readonly NpgsqlConnection conn;
    Dictionary<string, object> vars;
    Action<Result> sink;
    long lastCount;
    NpgsqlCommand cur;
    public volatile bool Cancelled;
    public void Cancel() { Cancelled = true; try { cur?.Cancel(); } catch (Exception) { } }

    public Db(string cs)
    {
        conn = new NpgsqlConnection(cs); conn.Open();
        Pg("set datestyle='ISO, MDY'");
        try { Pg("set time zone '" + TimeZoneInfo.Local.Id.Replace("'", "") + "'"); }
        catch (PostgresException) { var z = TimeZoneInfo.Local.BaseUtcOffset; Pg("set time zone interval '" + (z < TimeSpan.Zero ? "-" : "+") + z.ToString("hh\\:mm") + "' hour to minute"); }
    }
    public void Dispose() => conn.Dispose();
    int Pg(string sql) { using var c = new NpgsqlCommand(sql, conn); return c.ExecuteNonQuery(); }

    // Runs a script the way sqlcmd -i does: GO-separated batches, going on past failed statements.
    public void RunScript(string text)
    {
        Pg(Prelude);
        foreach (var batch in System.Text.RegularExpressions.Regex.Split(text, @"^\s*go\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
        {
            var st = Split(Lex(batch)); vars = new(); sink = r => { };
            for (int i = 0; i < st.Count;)
                try { Run(st, ref i, true); } catch (Exception e) when (e is not PostgresException { SqlState: "42P07" }) { Console.Error.WriteLine("schema: " + e.Message); }
                catch (PostgresException) { }
        }
    }

    public void Batch(string sql, Dictionary<string, object> parameters, Action<Result> output)
    {
        vars = parameters; sink = output; lastCount = 0;
        var st = Split(Lex(sql));
        try { for (int i = 0; i < st.Count;) Run(st, ref i, true); } catch (ReturnNow) { }
    }

    static List<Tok> Lex(string s)
    {
        var r = new List<Tok>(); int i = 0, n = s.Length;
        bool W(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';
        while (i < n)
        {
            char c = s[i], d = i + 1 < n ? s[i + 1] : '\0'; int b = i;
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && d == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && d == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
            if ((c == 'N' || c == 'n') && d == '\'') { i++; b++; c = '\''; }
            if (c == '\'')
            {
                for (i++; i < n; i++) if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') i++; else break; }
                r.Add(new('s', s.Substring(b, Math.Min(++i, n) - b)));
            }
            else if (c == '[' || c == '"')
            {
                int e = s.IndexOf(c == '[' ? ']' : '"', i + 1); if (e < 0) e = n;
                r.Add(new('q', s.Substring(i + 1, e - i - 1))); i = e + 1;
            }
            else if (c == '@') { i++; while (i < n && (W(s[i]) || s[i] == '@')) i++; r.Add(new('v', s.Substring(b, i - b).ToLowerInvariant())); }
            else if (char.IsDigit(c) || (c == '.' && char.IsDigit(d)))
            {
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.' || ((s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-')))) i += s[i] == 'e' || s[i] == 'E' ? 2 : 1;
                r.Add(new('n', s.Substring(b, i - b)));
            }
            else if (W(c)) { while (i < n && W(s[i])) i++; r.Add(new('w', s.Substring(b, i - b))); }
            else
            {
                string two = s.Substring(i, Math.Min(2, n - i));
                int l = two is "<>" or "<=" or ">=" or "!=" or "!<" or "!>" or "||" or "::" ? 2 : 1;
                r.Add(new('p', s.Substring(i, l))); i += l;
            }
        }
        return r;
    }

    static string L(Tok t) => t.K == 'w' ? t.S.ToLowerInvariant() : t.S;

    // Cuts a batch into statements: at ';' and at statement keywords outside parentheses and CASE.
    static List<List<Tok>> Split(List<Tok> toks)
    {
        var res = new List<List<Tok>>(); var cur = new List<Tok>(); int depth = 0, cases = 0;
        void Flush() { if (cur.Count > 0) res.Add(cur); cur = new(); }
        foreach (var t in toks)
        {
            if (t.S == "(") depth++; else if (t.S == ")") depth--;
            if (t.K == 'p' && t.S == ";" && depth == 0) { Flush(); continue; }
            if (t.K == 'w' && depth == 0)
            {
                string w = L(t), f = cur.Count > 0 ? L(cur[0]) : "", prev = cur.Count > 0 ? L(cur[^1]) : "";
                if (w == "case") cases++;
                else if ((w == "end" || w == "else") && cases > 0) { if (w == "end") cases--; cur.Add(t); continue; }
                bool belongs = prev is "union" or "all" or "except" or "intersect" or "for" or "on" or "exists"
                    || (w == "select" && (f == "create" || (f == "insert" && !cur.Any(x => L(x) == "values"))))
                    || (w == "set" && f == "update") || (w == "if" && f is "drop" or "create");
                if (Starts.Contains(w) && !belongs) Flush();
            }
            cur.Add(t);
        }
        Flush();
        return res;
    }

    void Run(List<List<Tok>> st, ref int i, bool run)
    {
        var s = st[i++]; string f = L(s[0]);
        if (f == "begin" && s.Count == 1)
        {
            while (i < st.Count && !(L(st[i][0]) == "end" && st[i].Count == 1)) Run(st, ref i, run);
            i++; return;
        }
        if (f == "if")
        {
            bool c = run && Equals(Scalar("select case when " + Tr(s, 1, s.Count) + " then 1 else 0 end"), 1);
            if (i < st.Count) Run(st, ref i, run && c);
            if (i < st.Count && L(st[i][0]) == "else" && st[i].Count == 1) { i++; if (i < st.Count) Run(st, ref i, run && !c); }
            return;
        }
        // PRINT is dropped here, while SQL Server sends its text to the client as an informational
        // message.
        if (!run || f is "end" or "else" or "print") return;
        if (f == "return") throw new ReturnNow();
        if (f == "declare")
        {
            foreach (var item in Items(s, 1, s.Count))
            {
                vars[s[item.a].S] = null;
                int eq = s.FindIndex(item.a, item.b - item.a, t => t.S == "=");
                if (eq >= 0) vars[s[item.a].S] = Scalar("select " + Tr(s, eq + 1, item.b));
            }
            return;
        }
        if (f == "set")
        {
            if (s.Count > 2 && s[1].K == 'v' && s[2].S == "=") vars[s[1].S] = Scalar("select " + Tr(s, 3, s.Count));
            return; // SET options (nocount, dateformat, ...) are accepted and ignored
        }
        int first = s.Count > 2 && L(s[1]) == "top" ? (s[2].S == "(" ? 5 : 3) : 1;
        if (f == "select" && s.Count > first + 1 && s[first].K == 'v' && s[first + 1].S == "=")
        {
            // select @a=expr, @b=expr from ...: run the query, keep the last row's values
            var names = new List<string>(); var q = s.GetRange(0, first); int depth = 0; bool start = true, list = true;
            for (int j = first; j < s.Count; j++)
            {
                var t = s[j];
                if (t.S == "(") depth++; else if (t.S == ")") depth--;
                if (depth == 0 && L(t) == "from") list = false;
                if (list && start && t.K == 'v' && j + 1 < s.Count && s[j + 1].S == "=") { names.Add(t.S); j++; start = false; continue; }
                start = list && depth == 0 && t.S == ",";
                q.Add(t);
            }
            var r = Query(Tr(q, 0, q.Count));
            if (r.Rows.Count > 0) for (int k = 0; k < names.Count; k++) vars[names[k]] = r.Rows[^1][k];
            lastCount = r.Rows.Count;
            return;
        }
        // WHILE and any other statement without a branch above reaches PostgreSQL as translated
        // text. PostgreSQL has no WHILE statement outside a function, so loops do not run as they
        // do in SQL Server.
        var res = Query(Tr(s, 0, s.Count));
        lastCount = res.Rows?.Count ?? Math.Max(res.Count, 0);
        sink(res);
    }

    static IEnumerable<(int a, int b)> Items(List<Tok> s, int a, int b)
    {
        int depth = 0, st = a;
        for (int j = a; j < b; j++)
        {
            if (s[j].S == "(") depth++; else if (s[j].S == ")") depth--;
            else if (s[j].S == "," && depth == 0) { yield return (st, j); st = j + 1; }
        }
        if (st < b) yield return (st, b);
    }

    object Scalar(string sql) { var r = Query(sql); return r.Rows is { Count: > 0 } ? r.Rows[0][0] : null; }

    Result Query(string sql)
    {
        if (Cancelled) throw new PgError(3617, "Operation cancelled.");
        using var cmd = cur = new NpgsqlCommand(sql, conn);
        using var rd = cmd.ExecuteReader();
        var r = new Result();
        if (rd.FieldCount == 0) { rd.Close(); r.Count = rd.RecordsAffected; return r; }
        int n = rd.FieldCount;
        r.Names = new string[n]; r.Types = new Type[n]; r.Rows = new();
        for (int k = 0; k < n; k++) { r.Names[k] = rd.GetName(k) == "?column?" ? "" : rd.GetName(k); r.Types[k] = rd.GetFieldType(k); }
        while (rd.Read())
        {
            var row = new object[n];
            for (int k = 0; k < n; k++)
                try { row[k] = rd.IsDBNull(k) ? null : rd.GetValue(k); } catch (InvalidCastException) { row[k] = rd.GetString(k); r.Types[k] = typeof(string); }
            r.Rows.Add(row);
        }
        r.Count = r.Rows.Count;
        return r;
    }

    string Var(string name) => name switch
    {
        "@@rowcount" => lastCount.ToString(),
        "@@identity" => "scope_identity()",
        "@@error" or "@@trancount" => "0",
        _ => vars.TryGetValue(name, out var v) ? Lit(v) : throw new PgError(137, "Must declare the scalar variable \"" + name + "\".")
    };

    static string Lit(object v) => v switch
    {
        null or DBNull => "NULL",
        string s => "'" + s.Replace("'", "''") + "'",
        bool b => b ? "1" : "0",
        DateTime d => "cast('" + d.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "' as timestamp)",
        TimeSpan t => "cast('" + t.ToString("c") + "' as time)",
        Guid g => "'" + g + "'",
        byte[] a => "decode('" + Convert.ToHexString(a) + "','hex')",
        double or float => "cast(" + Convert.ToString(v, CultureInfo.InvariantCulture) + " as float8)",
        IFormattable x => "(" + x.ToString(null, CultureInfo.InvariantCulture) + ")",
        _ => "'" + v.ToString().Replace("'", "''") + "'"
    };

    // Translates tokens [a,b) of one statement to PostgreSQL text.
    string Tr(List<Tok> t, int a, int b)
    {
        var o = new StringBuilder(); var lim = new Dictionary<int, string>(); int depth = 0;
        string At(int j) => j < b ? L(t[j]) : "";
        int Close(int j) { for (int dd = 0; j < b; j++) { if (t[j].S == "(") dd++; else if (t[j].S == ")" && --dd == 0) return j; } return b - 1; }
        for (int i = a; i < b; i++)
        {
            var k = t[i]; string w = L(k), prev = i > a ? L(t[i - 1]) : "";
            switch (k.K)
            {
                case 'p':
                    if (k.S == "(") depth++;
                    else if (k.S == ")") { if (lim.Remove(depth, out var l)) o.Append(" limit ").Append(l); depth--; }
                    o.Append(' ').Append(k.S); continue;
                case 's': o.Append(' ').Append(prev == "as" ? "\"" + k.S[1..^1].Replace("''", "'").Replace("\"", "\"\"") + "\"" : k.S); continue;
                case 'q': o.Append(" \"").Append(k.S.ToLowerInvariant().Replace("\"", "\"\"")).Append('"'); continue;
                case 'v': o.Append(' ').Append(Var(k.S)); continue;
                case 'n': o.Append(' ').Append(k.S); continue;
            }
            if (w == "dbo" && At(i + 1) == ".") { i++; continue; }
            if (w == "top" && prev is "select" or "distinct")
            {
                if (At(i + 1) == "(") { int e = Close(i + 1); lim[depth] = Tr(t, i + 2, e); i = e; }
                else { lim[depth] = Tr(t, i + 1, i + 2); i++; }
                continue;
            }
            if (w == "with" && At(i + 1) == "(" && At(i + 2) == "nolock") { i += 3; continue; }
            if (w == "count" && At(i + 1) == "(") { int e = Close(i + 1); o.Append(" cast(count").Append(Tr(t, i + 1, e + 1)).Append(" as int)"); i = e; continue; }
            if (w == "delete" && At(i + 1) != "from") { o.Append(" delete from"); continue; }
            if (w is "nvarchar" or "varchar" or "nchar" or "varbinary" && At(i + 1) == "(" && At(i + 2) == "max") { o.Append(w == "varbinary" ? " bytea" : " text"); i += 3; continue; }
            if (w == "identity") { o.Append(" generated by default as identity"); if (At(i + 1) == "(") i = Close(i + 1); continue; }
            if (w is "datediff" or "dateadd" && At(i + 1) == "(" && i + 2 < b && t[i + 2].K == 'w')
            {
                string p = At(i + 2); o.Append(' ').Append(w).Append("('").Append(Parts.GetValueOrDefault(p, p)).Append('\''); i += 2; continue;
            }
            if (w == "convert" && At(i + 1) == "(")
            {
                int e = Close(i + 1); var it = Items(t, i + 2, e).ToList();
                string type = Tr(t, it[0].a, it[0].b), x = Tr(t, it[1].a, it[1].b);
                string style = it.Count > 2 ? Tr(t, it[2].a, it[2].b).Trim() : null;
                if (style != null && Styles.TryGetValue(style, out var fmt))
                {
                    string len = it[0].b - it[0].a >= 4 ? Tr(t, it[0].a + 2, it[0].a + 3) : "30";
                    o.Append(L(t[it[0].a]).EndsWith("char") && !L(t[it[0].a]).Contains("var") ? " rpad(" : " left(").Append("to_char(").Append(x).Append(",'").Append(fmt).Append("'),").Append(len).Append(')');
                }
                else o.Append(" cast(").Append(x).Append(" as ").Append(type).Append(')');
                i = e; continue;
            }
            o.Append(' ').Append(Words.TryGetValue(w, out var m) ? m : k.S);
        }
        if (lim.Remove(0, out var last)) o.Append(" limit ").Append(last);
        return o.ToString();
    }
}

class PgError : Exception { public int Number; public PgError(int n, string m) : base(m) { Number = n; } }
