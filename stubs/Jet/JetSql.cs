// Stand-in for the Microsoft Jet OLE DB engine, which cannot be had here: turns the Jet SQL that
// the program writes into SQLite's dialect, and nothing more:
//   '?' parameters        -> @P1, @P2 ... (bound in order by OleDbCommand)
//   SELECT [DISTINCT] TOP n ... -> SELECT [DISTINCT] ... LIMIT n
//   IsNull(x)             -> (-((x) IS NULL))      (Jet's True is -1)
//   INT(x)                -> INT(x), a function registered here (Jet's Int: the floor)
//   a / b                 -> a *1.0/ b              (Jet's '/' divides as floating point)
//   DELETE t.* FROM <joins> WHERE ...  -> DELETE FROM <table of t> WHERE rowid IN (SELECT t.rowid ...)
//   MEMO / TEXT column types in CREATE/ALTER TABLE -> no type (SQLite keeps text or bytes as given)
//   ALTER TABLE t DROP CONSTRAINT name -> the table is rebuilt without that foreign key
// Brackets, IIF, parenthesised joins, RIGHT JOIN and the rest are SQLite's own (3.39 and later).
// The foreign-key schema rowset (OleDbConnection.GetOleDbSchemaTable) is read from the CREATE TABLE
// text of each table.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// A statement after translation.
    /// </summary>
    internal sealed class JetStatement
    {
        public string Sql;
        public int ParameterCount;
        public string DropConstraintTable;
        public string DropConstraintName;
    }

    /// <summary>
    /// Jet's Int(x): the largest whole number not above x; NULL stays NULL.
    /// </summary>
    [SqliteFunction(Name = "INT", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class JetIntFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            object o = args[0];
            if (o == null || o is DBNull)
                return DBNull.Value;
            // Any argument that is not NULL comes back as a long in this stub, whereas Jet's Int
            // keeps the type of its argument, so Int of a Double gives a Double there.
            if (o is long || o is int)
                return Convert.ToInt64(o);
            double d;
            if (o is string)
            {
                if (!double.TryParse((string)o, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return DBNull.Value;
            }
            else
                d = Convert.ToDouble(o, CultureInfo.InvariantCulture);
            return (long)Math.Floor(d);
        }
    }

    internal static class JetSql
    {
        private enum TokenKind { Space, Word, Bracket, String, Number, Param, Symbol }

        private sealed class Token
        {
            public TokenKind Kind;
            public string Text;
            public Token(TokenKind kind, string text) { Kind = kind; Text = text; }
            public bool IsWord(string w)
            {
                return Kind == TokenKind.Word && string.Compare(Text, w, StringComparison.OrdinalIgnoreCase) == 0;
            }
            public bool IsSymbol(string s)
            {
                return Kind == TokenKind.Symbol && Text == s;
            }
        }

        private static bool bRegistered;
        private static readonly object objLock = new object();

        /// <summary>
        /// Registers the functions of Jet SQL that SQLite lacks (INT). SQLite binds the registered
        /// functions when a connection opens, so this runs before the first Open.
        /// </summary>
        public static void RegisterFunctions()
        {
            lock (objLock)
            {
                if (bRegistered)
                    return;
                SqliteFunction.RegisterFunction(typeof(JetIntFunction));
                bRegistered = true;
            }
        }

        private static List<Token> Tokenize(string s)
        {
            List<Token> l = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int j = i + 1;
                if (char.IsWhiteSpace(c))
                {
                    while (j < s.Length && char.IsWhiteSpace(s[j])) j++;
                    l.Add(new Token(TokenKind.Space, s.Substring(i, j - i)));
                }
                else if (c == '\'' || c == '"')
                {
                    // a quoted string; the quote doubled stands for itself
                    while (j < s.Length)
                    {
                        if (s[j] == c)
                        {
                            if (j + 1 < s.Length && s[j + 1] == c) { j += 2; continue; }
                            j++;
                            break;
                        }
                        j++;
                    }
                    l.Add(new Token(TokenKind.String, s.Substring(i, j - i)));
                }
                else if (c == '[')
                {
                    while (j < s.Length && s[j] != ']') j++;
                    if (j < s.Length) j++;
                    l.Add(new Token(TokenKind.Bracket, s.Substring(i, j - i)));
                }
                else if (char.IsDigit(c))
                {
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '.')) j++;
                    l.Add(new Token(TokenKind.Number, s.Substring(i, j - i)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '$')
                {
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_')) j++;
                    l.Add(new Token(TokenKind.Word, s.Substring(i, j - i)));
                }
                else if (c == '?')
                {
                    l.Add(new Token(TokenKind.Param, "?"));
                }
                else if ((c == '<' || c == '>' || c == '!') && j < s.Length && (s[j] == '=' || s[j] == '>'))
                {
                    j++;
                    l.Add(new Token(TokenKind.Symbol, s.Substring(i, 2)));
                }
                else
                {
                    l.Add(new Token(TokenKind.Symbol, c.ToString()));
                }
                i = j;
            }
            return l;
        }

        private static int NextSolid(List<Token> l, int i)
        {
            while (i < l.Count && l[i].Kind == TokenKind.Space) i++;
            return i;
        }

        /// <summary>
        /// The index of the ')' that closes the '(' at index open, or -1.
        /// </summary>
        private static int MatchParen(List<Token> l, int open)
        {
            int depth = 0;
            for (int i = open; i < l.Count; i++)
            {
                if (l[i].IsSymbol("(")) depth++;
                else if (l[i].IsSymbol(")"))
                {
                    depth--;
                    if (depth == 0) return i;
                }
            }
            return -1;
        }

        private static string Join(List<Token> l, int from, int to)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = from; i < to && i < l.Count; i++)
                sb.Append(l[i].Text);
            return sb.ToString();
        }

        private static string Unbracket(string s)
        {
            if (s.StartsWith("[") && s.EndsWith("]"))
                return s.Substring(1, s.Length - 2);
            if (s.StartsWith("\"") && s.EndsWith("\"") && s.Length > 1)
                return s.Substring(1, s.Length - 2);
            return s;
        }

        public static JetStatement Translate(string sql)
        {
            JetStatement st = new JetStatement();
            List<Token> l = Tokenize(sql);
            int first = NextSolid(l, 0);

            if (first < l.Count && l[first].IsWord("ALTER"))
            {
                // ALTER TABLE t DROP CONSTRAINT name
                List<int> w = new List<int>();
                for (int i = first; i < l.Count; i++)
                    if (l[i].Kind != TokenKind.Space) w.Add(i);
                if (w.Count == 6 && l[w[1]].IsWord("TABLE") && l[w[3]].IsWord("DROP") && l[w[4]].IsWord("CONSTRAINT"))
                {
                    st.DropConstraintTable = Unbracket(l[w[2]].Text);
                    st.DropConstraintName = Unbracket(l[w[5]].Text);
                    st.Sql = sql;
                    return st;
                }
            }
            if (first < l.Count && (l[first].IsWord("ALTER") || l[first].IsWord("CREATE")))
            {
                // Jet's MEMO and TEXT[(n)] column types: SQLite gets a column without a type.
                for (int i = first; i < l.Count; i++)
                {
                    if (l[i].IsWord("MEMO") || l[i].IsWord("TEXT") || l[i].IsWord("LONGTEXT"))
                    {
                        l[i].Text = "";
                        int k = NextSolid(l, i + 1);
                        if (k < l.Count && l[k].IsSymbol("("))
                        {
                            int e = MatchParen(l, k);
                            // The size in TEXT(n) is removed along with the type, so this stub
                            // enforces no length limit, whereas Jet rejects a value longer than n
                            // characters.
                            for (int m = k; m <= e && m >= 0; m++) l[m].Text = "";
                        }
                    }
                }
                st.Sql = Join(l, 0, l.Count);
                return st;
            }

            // DELETE t.* FROM <tables> [WHERE ...]
            if (first < l.Count && l[first].IsWord("DELETE"))
            {
                int a = NextSolid(l, first + 1);
                int dot = NextSolid(l, a + 1);
                int star = NextSolid(l, dot + 1);
                if (a < l.Count && !l[a].IsWord("FROM") && dot < l.Count && l[dot].IsSymbol(".") && star < l.Count && l[star].IsSymbol("*"))
                {
                    string sAlias = Unbracket(l[a].Text);
                    int from = NextSolid(l, star + 1);
                    string sTable = sAlias;
                    for (int i = from; i < l.Count; i++)
                    {
                        // "<table> AS <alias>" or "<table> <alias>"
                        if ((l[i].Kind == TokenKind.Word || l[i].Kind == TokenKind.Bracket) &&
                            string.Compare(Unbracket(l[i].Text), sAlias, StringComparison.OrdinalIgnoreCase) == 0 && i >= 2)
                        {
                            int p = i - 1;
                            while (p > 0 && l[p].Kind == TokenKind.Space) p--;
                            if (l[p].IsWord("AS"))
                            {
                                p--;
                                while (p > 0 && l[p].Kind == TokenKind.Space) p--;
                            }
                            if ((l[p].Kind == TokenKind.Word || l[p].Kind == TokenKind.Bracket) && !IsKeyword(l[p].Text))
                            {
                                sTable = Unbracket(l[p].Text);
                                break;
                            }
                        }
                    }
                    List<Token> rest = l.GetRange(from, l.Count - from);
                    string sInner = TranslateQuery(rest, st);
                    st.Sql = "DELETE FROM [" + sTable + "] WHERE rowid IN (SELECT [" + sAlias + "].rowid " + sInner + ")";
                    return st;
                }
            }
            // INSERT INTO t SELECT ... without a column list: Jet appends each result column to the
            // column of the same name (the code names them with "n AS ActionID"), SQLite by position.
            if (first < l.Count && l[first].IsWord("INSERT"))
            {
                int into = NextSolid(l, first + 1);
                int table = NextSolid(l, into + 1);
                int select = NextSolid(l, table + 1);
                if (select < l.Count && l[into].IsWord("INTO") && l[select].IsWord("SELECT"))
                {
                    List<string> names = SelectNames(l, select);
                    if (names != null)
                        l[table].Text = l[table].Text + " ([" + string.Join("],[", names.ToArray()) + "])";
                }
            }
            st.Sql = TranslateQuery(l, st);
            return st;
        }

        /// <summary>
        /// The names of the result columns of the SELECT at index select ("x AS name" gives name,
        /// "t.col" and "col" give col), or null if one has no name.
        /// </summary>
        private static List<string> SelectNames(List<Token> l, int select)
        {
            List<string> names = new List<string>();
            List<Token> item = new List<Token>();
            int depth = 0;
            for (int i = select + 1; i <= l.Count; i++)
            {
                bool bEnd = i == l.Count;
                if (!bEnd)
                {
                    Token t = l[i];
                    if (t.IsSymbol("(")) depth++;
                    else if (t.IsSymbol(")")) depth--;
                    if (depth == 0 && (t.IsSymbol(",") || t.IsWord("FROM")))
                        bEnd = true;
                    else if (t.Kind != TokenKind.Space && !(item.Count == 0 && (t.IsWord("DISTINCT") || t.IsWord("ALL"))))
                        item.Add(t);
                }
                if (!bEnd)
                    continue;
                if (item.Count == 0)
                    return null;
                Token last = item[item.Count - 1];
                if (last.Kind != TokenKind.Word && last.Kind != TokenKind.Bracket)
                    return null;
                names.Add(Unbracket(last.Text));
                item.Clear();
                if (i == l.Count || l[i].IsWord("FROM"))
                    break;
            }
            return names;
        }

        private static bool IsKeyword(string s)
        {
            switch (s.ToUpperInvariant())
            {
                case "FROM": case "JOIN": case "INNER": case "LEFT": case "RIGHT": case "OUTER":
                case "ON": case "WHERE": case "AND": case "OR": case "AS": case "SELECT":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The translations of a query or a data statement: parameters, TOP, IsNull, '/'.
        /// </summary>
        private static string TranslateQuery(List<Token> l, JetStatement st)
        {
            // IsNull( x ) -> (-(( x ) IS NULL))
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].IsWord("IsNull"))
                {
                    int k = NextSolid(l, i + 1);
                    if (k < l.Count && l[k].IsSymbol("("))
                    {
                        int e = MatchParen(l, k);
                        if (e > 0)
                        {
                            l[i].Text = "";
                            l[k] = new Token(TokenKind.Symbol, "(-((");
                            l[e] = new Token(TokenKind.Symbol, ") IS NULL))");
                        }
                    }
                }
            }
            // '?' -> @Pn, '/' -> *1.0/
            int n = 0;
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].Kind == TokenKind.Param)
                {
                    n++;
                    l[i].Text = "@P" + n.ToString(CultureInfo.InvariantCulture);
                }
                else if (l[i].IsSymbol("/"))
                    l[i].Text = "*1.0/";
            }
            st.ParameterCount = n;
            // SELECT [DISTINCT] TOP n: the LIMIT goes where the SELECT ends (its closing parenthesis,
            // or the end of the statement before a final ';').
            List<KeyValuePair<int, string>> limits = new List<KeyValuePair<int, string>>();
            for (int i = 0; i < l.Count; i++)
            {
                if (!l[i].IsWord("SELECT"))
                    continue;
                int k = NextSolid(l, i + 1);
                if (k < l.Count && (l[k].IsWord("DISTINCT") || l[k].IsWord("ALL")))
                    k = NextSolid(l, k + 1);
                if (k >= l.Count || !l[k].IsWord("TOP"))
                    continue;
                int num = NextSolid(l, k + 1);
                if (num >= l.Count || l[num].Kind != TokenKind.Number)
                    continue;
                string sLimit = l[num].Text;
                l[k].Text = "";
                l[num].Text = "";
                int depth = 0;
                int end = l.Count;
                for (int m = i; m < l.Count; m++)
                {
                    if (l[m].IsSymbol("(")) depth++;
                    else if (l[m].IsSymbol(")"))
                    {
                        if (depth == 0) { end = m; break; }
                        depth--;
                    }
                    else if (l[m].IsSymbol(";") && depth == 0) { end = m; break; }
                }
                // LIMIT n gives at most n rows, whereas Jet's TOP n under an ORDER BY also returns
                // every row that ties with the last one.
                limits.Add(new KeyValuePair<int, string>(end, sLimit));
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i <= l.Count; i++)
            {
                foreach (KeyValuePair<int, string> kv in limits)
                    if (kv.Key == i)
                        sb.Append(" LIMIT ").Append(kv.Value);
                if (i < l.Count)
                    sb.Append(l[i].Text);
            }
            return sb.ToString();
        }

        /// <summary>
        /// One foreign key found in a CREATE TABLE text.
        /// </summary>
        private sealed class ForeignKey
        {
            public string Name;
            public string PkTable;
            public List<string> PkColumns = new List<string>();
            public List<string> FkColumns = new List<string>();
            public int ItemStart;   // token range of the constraint within the table's text
            public int ItemEnd;
        }

        /// <summary>
        /// The foreign keys of a table's CREATE TABLE text: table constraints
        /// "[CONSTRAINT name] FOREIGN KEY (cols) REFERENCES t [(cols)]" and column constraints
        /// "[CONSTRAINT name] REFERENCES t [(col)]". An unnamed key is named, as Access names a
        /// relationship, after the referenced table and the table: "ActionsTaskActions".
        /// </summary>
        private static List<ForeignKey> ParseForeignKeys(string table, List<Token> l)
        {
            List<ForeignKey> keys = new List<ForeignKey>();
            int open = -1;
            for (int i = 0; i < l.Count; i++)
                if (l[i].IsSymbol("(")) { open = i; break; }
            if (open < 0)
                return keys;
            int close = MatchParen(l, open);
            if (close < 0)
                close = l.Count;
            int itemStart = open + 1;
            int depth = 0;
            for (int i = open + 1; i <= close; i++)
            {
                bool bEnd = i == close;
                if (!bEnd)
                {
                    if (l[i].IsSymbol("(")) depth++;
                    else if (l[i].IsSymbol(")")) depth--;
                    else if (l[i].IsSymbol(",") && depth == 0) bEnd = true;
                }
                if (!bEnd)
                    continue;
                ParseItem(table, l, itemStart, i, keys);
                itemStart = i + 1;
            }
            return keys;
        }

        private static List<string> NameList(List<Token> l, int open, out int close)
        {
            List<string> names = new List<string>();
            close = MatchParen(l, open);
            if (close < 0) close = l.Count - 1;
            for (int i = open + 1; i < close; i++)
                if (l[i].Kind == TokenKind.Word || l[i].Kind == TokenKind.Bracket || l[i].Kind == TokenKind.String)
                    names.Add(Unbracket(l[i].Text));
            return names;
        }

        private static void ParseItem(string table, List<Token> l, int from, int to, List<ForeignKey> keys)
        {
            List<int> w = new List<int>();
            for (int i = from; i < to; i++)
                if (l[i].Kind != TokenKind.Space) w.Add(i);
            if (w.Count == 0)
                return;
            bool bTableConstraint = l[w[0]].IsWord("FOREIGN") ||
                (l[w[0]].IsWord("CONSTRAINT") && w.Count > 2 && l[w[2]].IsWord("FOREIGN"));
            string sColumn = bTableConstraint ? null : Unbracket(l[w[0]].Text);
            for (int x = 0; x < w.Count; x++)
            {
                if (!l[w[x]].IsWord("REFERENCES") || x + 1 >= w.Count)
                    continue;
                ForeignKey fk = new ForeignKey();
                fk.PkTable = Unbracket(l[w[x + 1]].Text);
                int y = x + 2;
                if (y < w.Count && l[w[y]].IsSymbol("("))
                {
                    int c;
                    fk.PkColumns = NameList(l, w[y], out c);
                }
                // the constraint runs from its CONSTRAINT (or FOREIGN / REFERENCES) word to the end
                int start = x;
                if (bTableConstraint)
                {
                    start = 0;
                    int f = l[w[0]].IsWord("FOREIGN") ? 0 : 2;
                    int k = f + 2;
                    if (k < w.Count && l[w[k]].IsSymbol("("))
                    {
                        int c;
                        fk.FkColumns = NameList(l, w[k], out c);
                    }
                    if (f == 2)
                        fk.Name = Unbracket(l[w[1]].Text);
                }
                else
                {
                    fk.FkColumns.Add(sColumn);
                    if (x >= 2 && l[w[x - 2]].IsWord("CONSTRAINT"))
                    {
                        fk.Name = Unbracket(l[w[x - 1]].Text);
                        start = x - 2;
                    }
                }
                if (fk.Name == null)
                    fk.Name = fk.PkTable + table;
                if (fk.PkColumns.Count == 0)
                    fk.PkColumns.AddRange(fk.FkColumns);
                fk.ItemStart = bTableConstraint ? from : w[start];
                fk.ItemEnd = to;
                keys.Add(fk);
                break;
            }
        }

        private static List<KeyValuePair<string, string>> Tables(SqliteConnection cn)
        {
            List<KeyValuePair<string, string>> l = new List<KeyValuePair<string, string>>();
            using (SqliteCommand cmd = cn.CreateCommand())
            {
                cmd.CommandText = "SELECT name, sql FROM sqlite_master WHERE type='table' AND sql IS NOT NULL";
                using (SqliteDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        l.Add(new KeyValuePair<string, string>(dr.GetString(0), dr.GetString(1)));
                }
            }
            return l;
        }

        /// <summary>
        /// The OLE DB foreign-key rowset of the file; restrictions 2 and 5 (PK_TABLE_NAME,
        /// FK_TABLE_NAME) filter it when given.
        /// </summary>
        public static DataTable ForeignKeys(SqliteConnection cn, object[] restrictions)
        {
            DataTable dt = new DataTable("Foreign_Keys");
            dt.Columns.Add("PK_TABLE_CATALOG", typeof(string));
            dt.Columns.Add("PK_TABLE_SCHEMA", typeof(string));
            dt.Columns.Add("PK_TABLE_NAME", typeof(string));
            dt.Columns.Add("PK_COLUMN_NAME", typeof(string));
            dt.Columns.Add("FK_TABLE_CATALOG", typeof(string));
            dt.Columns.Add("FK_TABLE_SCHEMA", typeof(string));
            dt.Columns.Add("FK_TABLE_NAME", typeof(string));
            dt.Columns.Add("FK_COLUMN_NAME", typeof(string));
            dt.Columns.Add("ORDINAL", typeof(long));
            dt.Columns.Add("UPDATE_RULE", typeof(string));
            dt.Columns.Add("DELETE_RULE", typeof(string));
            dt.Columns.Add("PK_NAME", typeof(string));
            dt.Columns.Add("FK_NAME", typeof(string));
            string sPk = restrictions != null && restrictions.Length > 2 ? restrictions[2] as string : null;
            string sFk = restrictions != null && restrictions.Length > 5 ? restrictions[5] as string : null;
            foreach (KeyValuePair<string, string> t in Tables(cn))
            {
                foreach (ForeignKey fk in ParseForeignKeys(t.Key, Tokenize(t.Value)))
                {
                    if (sPk != null && string.Compare(sPk, fk.PkTable, StringComparison.OrdinalIgnoreCase) != 0)
                        continue;
                    if (sFk != null && string.Compare(sFk, t.Key, StringComparison.OrdinalIgnoreCase) != 0)
                        continue;
                    for (int i = 0; i < fk.FkColumns.Count; i++)
                    {
                        // UPDATE_RULE and DELETE_RULE are always NO ACTION here, and PK_NAME is
                        // always PrimaryKey, whereas Jet reports CASCADE for a relationship that
                        // cascades and gives the name of the referenced key's own index.
                        dt.Rows.Add(null, null, fk.PkTable, i < fk.PkColumns.Count ? fk.PkColumns[i] : null,
                            null, null, t.Key, fk.FkColumns[i], (long)(i + 1), "NO ACTION", "NO ACTION",
                            "PrimaryKey", fk.Name);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// ALTER TABLE table DROP CONSTRAINT name for a foreign key: SQLite cannot drop a constraint,
        /// so the table is made again from its CREATE TABLE text without it, its rows copied, and
        /// its indexes made again.
        /// </summary>
        public static int DropConstraint(SqliteConnection cn, string table, string name)
        {
            string sTable = null, sSql = null;
            foreach (KeyValuePair<string, string> t in Tables(cn))
                if (string.Compare(t.Key, table, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    sTable = t.Key;
                    sSql = t.Value;
                }
            if (sTable == null)
                throw new OleDbException("The table '" + table + "' does not exist.", null);
            List<Token> l = Tokenize(sSql);
            ForeignKey found = null;
            // Only foreign keys are searched, so any other name makes this throw, whereas Jet's
            // DROP CONSTRAINT also removes a primary key or unique constraint by its name.
            foreach (ForeignKey fk in ParseForeignKeys(sTable, l))
                if (string.Compare(fk.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    found = fk;
            if (found == null)
                throw new OleDbException("CHECK constraint '" + name + "' does not exist.", null);
            for (int i = found.ItemStart; i < found.ItemEnd; i++)
                l[i].Text = "";
            if (found.ItemStart == found.ItemEnd || JoinTrim(l, found.ItemStart) == "")
            {
                // a whole table constraint went: drop the ',' before it
                for (int i = found.ItemStart - 1; i >= 0; i--)
                {
                    if (l[i].IsSymbol(",")) { l[i].Text = ""; break; }
                    if (l[i].Kind != TokenKind.Space) break;
                }
            }
            int open = -1;
            for (int i = 0; i < l.Count; i++)
                if (l[i].IsSymbol("(")) { open = i; break; }
            string sTemp = sTable + "_jet_rebuild";
            string sCreate = "CREATE TABLE [" + sTemp + "] " + Join(l, open, l.Count);

            List<string> indexes = new List<string>();
            using (SqliteCommand cmd = cn.CreateCommand())
            {
                cmd.CommandText = "SELECT sql FROM sqlite_master WHERE type='index' AND tbl_name=@P1 AND sql IS NOT NULL";
                cmd.Parameters.Add(new SqliteParameter("@P1", sTable));
                using (SqliteDataReader dr = cmd.ExecuteReader())
                    while (dr.Read())
                        indexes.Add(dr.GetString(0));
            }
            using (SqliteTransaction tr = cn.BeginTransaction())
            {
                string[] steps =
                {
                    sCreate,
                    "INSERT INTO [" + sTemp + "] SELECT * FROM [" + sTable + "]",
                    "DROP TABLE [" + sTable + "]",
                    "ALTER TABLE [" + sTemp + "] RENAME TO [" + sTable + "]"
                };
                List<string> all = new List<string>(steps);
                all.AddRange(indexes);
                foreach (string s in all)
                {
                    using (SqliteCommand cmd = cn.CreateCommand())
                    {
                        cmd.Transaction = tr;
                        cmd.CommandText = s;
                        cmd.ExecuteNonQuery();
                    }
                }
                tr.Commit();
            }
            return 0;
        }

        private static string JoinTrim(List<Token> l, int from)
        {
            // the text of the item that starts at from, up to the next ',' or ')' at its level
            StringBuilder sb = new StringBuilder();
            int depth = 0;
            for (int i = from; i < l.Count; i++)
            {
                if (l[i].IsSymbol("(")) depth++;
                if ((l[i].IsSymbol(",") || l[i].IsSymbol(")")) && depth == 0) break;
                if (l[i].IsSymbol(")")) depth--;
                sb.Append(l[i].Text);
            }
            return sb.ToString().Trim();
        }
    }
}
