// Stand-in for a SQL Server instance: T-SQL text as tokens, split into statements, and plain
// statements translated to SQLite's spelling ([names], N'..', TOP n, db.dbo.table, WITH(NOLOCK),
// ISNULL, LEFT, RIGHT, + joining strings, COLLATE, GETDATE(), @@VERSION, SELECT [x] = ...,
// user-defined type names, IDENTITY(1,1)).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    class SqlError : Exception
    {
        public readonly int Number;

        public SqlError(int number, string message) : base(message)
        {
            Number = number;
        }
    }

    enum TokenKind { Word, Name, Text, Number, Symbol, Variable }

    class Token
    {
        public TokenKind Kind;
        public string Value;
        public int Start;

        public bool Is(string word) { return (Kind == TokenKind.Word || Kind == TokenKind.Symbol) && string.Equals(Value, word, StringComparison.OrdinalIgnoreCase); }
        public bool IsName { get { return Kind == TokenKind.Word || Kind == TokenKind.Name; } }
        public override string ToString() { return Value; }
    }

    static class Sql
    {
        public static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "EXEC", "EXECUTE", "DECLARE", "SET", "USE", "IF", "ELSE",
            "BEGIN", "END", "COMMIT", "ROLLBACK", "PRINT", "BACKUP", "RESTORE", "DBCC", "TRUNCATE", "WHILE", "RETURN"
        };

        public static List<Token> Tokenize(string sql)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int begin = i, count = tokens.Count;
                Scan(sql, ref i, c, tokens);
                if (tokens.Count > count)
                    tokens[count].Start = begin;
            }
            return tokens;
        }

        static void Scan(string sql, ref int i, char c, List<Token> tokens)
        {
            {
                if (char.IsWhiteSpace(c))
                    i++;
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                    while (i < sql.Length && sql[i] != '\n') i++;
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
                {
                    i += c == '\'' ? 1 : 2;
                    StringBuilder text = new StringBuilder();
                    while (i < sql.Length)
                    {
                        if (sql[i] == '\'' && i + 1 < sql.Length && sql[i + 1] == '\'') { text.Append('\''); i += 2; }
                        else if (sql[i] == '\'') { i++; break; }
                        else text.Append(sql[i++]);
                    }
                    tokens.Add(new Token { Kind = TokenKind.Text, Value = text.ToString() });
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    StringBuilder name = new StringBuilder();
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == close && i + 1 < sql.Length && sql[i + 1] == close) { name.Append(close); i += 2; }
                        else if (sql[i] == close) { i++; break; }
                        else name.Append(sql[i++]);
                    }
                    tokens.Add(new Token { Kind = TokenKind.Name, Value = name.ToString() });
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    int start = i;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                    string word = sql.Substring(start, i - start);
                    tokens.Add(new Token { Kind = word.StartsWith("@") && !word.StartsWith("@@") ? TokenKind.Variable : TokenKind.Word, Value = word });
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
                {
                    // Binary constants such as 0x1F and exponents such as 1E5 are not read as one
                    // number here, unlike T-SQL.
                    int start = i;
                    while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    tokens.Add(new Token { Kind = TokenKind.Number, Value = sql.Substring(start, i - start) });
                }
                else
                {
                    string two = i + 1 < sql.Length ? sql.Substring(i, 2) : "";
                    bool pair = two == "<>" || two == "<=" || two == ">=" || two == "!=" || two == "||";
                    tokens.Add(new Token { Kind = TokenKind.Symbol, Value = pair ? two : c.ToString() });
                    i += pair ? 2 : 1;
                }
            }
        }

        /// <summary>The end of the statement that starts at start: where the next one begins.</summary>
        public static int StatementEnd(List<Token> tokens, int start)
        {
            int depth = 0, cases = 0;
            string first = tokens[start].Value.ToUpperInvariant();
            bool setSeen = false, selectSeen = first == "SELECT";
            for (int i = start + 1; i < tokens.Count; i++)
            {
                Token token = tokens[i];
                if (token.Is("(")) depth++;
                else if (token.Is(")")) depth--;
                else if (token.Is("CASE")) cases++;
                else if (token.Is("END") && cases > 0) { cases--; continue; }
                if (depth > 0 || cases > 0 || token.Kind != TokenKind.Word && !token.Is(";"))
                    continue;
                if (token.Is(";"))
                    return i;
                if (!StatementStarts.Contains(token.Value))
                    continue;
                Token previous = tokens[i - 1];
                if (token.Is("IF") && previous.Is("TABLE"))
                    continue;
                if (token.Is("SELECT") && (previous.Is("UNION") || previous.Is("ALL") || previous.Is("EXCEPT") || previous.Is("INTERSECT")
                    || (first == "INSERT" && !selectSeen) || (first == "CREATE" && !selectSeen && previous.Is("AS"))))
                {
                    selectSeen = true;
                    continue;
                }
                if (token.Is("SET") && first == "UPDATE" && !setSeen)
                {
                    setSeen = true;
                    continue;
                }
                if ((token.Is("DELETE") || token.Is("UPDATE")) && previous.Is("ON"))
                    continue;
                return i;
            }
            return tokens.Count;
        }

        public static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public static string Literal(string text)
        {
            return "'" + text.Replace("'", "''") + "'";
        }

        /// <summary>The SQLite type for a T-SQL type name, user-defined ones by what their names say.</summary>
        public static string ColumnType(string type)
        {
            string name = type.ToLowerInvariant();
            if (name.Contains("binary") || name == "image")
                return "BLOB";
            if (name.Contains("char") || name.Contains("text") || name.Contains("string") || name == "xml" || name == "uniqueidentifier")
                return "TEXT";
            if (name.Contains("int") || name.Contains("sayi") || name == "bit" || name.Contains("evethayir") || name.Contains("bool"))
                return "INTEGER";
            // decimal, numeric and money become SQLite REAL, a floating-point type, while SQL
            // Server stores them as exact values.
            if (name.Contains("float") || name.Contains("real") || name.Contains("decimal") || name.Contains("numeric") || name.Contains("money") || name.Contains("tutar") || name.Contains("ondalik"))
                return "REAL";
            return "TEXT";
        }
    }

    /// <summary>Turns the tokens of one plain statement into SQLite's spelling.</summary>
    class Translator
    {
        readonly Session session;
        readonly IDictionary<string, object> variables;
        readonly List<Token> tokens;
        readonly StringBuilder output = new StringBuilder();
        public readonly HashSet<string> Databases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Translator(Session session, IDictionary<string, object> variables, List<Token> tokens)
        {
            this.session = session;
            this.variables = variables;
            this.tokens = tokens;
        }

        public string Translate()
        {
            List<Token> list = SelectAliases(tokens);
            Stack<string> limits = new Stack<string>();
            limits.Push(null);
            for (int i = 0; i < list.Count; i++)
            {
                Token token = list[i];
                Token next = i + 1 < list.Count ? list[i + 1] : null;
                if (token.Is("("))
                {
                    limits.Push(null);
                    Write("(");
                }
                else if (token.Is(")"))
                {
                    string limit = limits.Pop();
                    if (limit != null)
                        Write("LIMIT " + limit);
                    Write(")");
                }
                else if (token.Is("TOP") && i > 0 && (list[i - 1].Is("SELECT") || list[i - 1].Is("DISTINCT")))
                {
                    bool parenthesized = next.Is("(");
                    limits.Pop();
                    limits.Push(list[parenthesized ? i + 2 : i + 1].Value);
                    i += parenthesized ? 3 : 1;
                }
                else if (token.Is("WITH") && next != null && next.Is("("))
                    i = Close(list, i + 1);
                else if ((token.Is("CLUSTERED") || token.Is("NONCLUSTERED")))
                    continue;
                else if ((token.Is("ON") || token.Is("TEXTIMAGE_ON")) && next != null && next.Value.Equals("PRIMARY", StringComparison.OrdinalIgnoreCase) && (i + 2 >= list.Count || !list[i + 2].Is("KEY")))
                    i++;
                else if (token.Is("COLLATE"))
                {
                    // Every collation is reduced to case-insensitive or case-sensitive by whether
                    // its name holds _CI, so accent, width and kana sensitivity and code pages are
                    // dropped, unlike SQL Server.
                    Write("COLLATE " + (next.Value.ToUpperInvariant().Contains("_CI") ? "TSQL_CI" : "TSQL_CS"));
                    i++;
                }
                else if (token.Kind == TokenKind.Text)
                {
                    Write(Sql.Literal(token.Value));
                    Compared(list, i);
                }
                else if (token.Kind == TokenKind.Variable)
                {
                    Write(token.Value);
                    Compared(list, i);
                }
                else if (token.Is("+"))
                    Write(Joins(list, i) ? "||" : "+");
                else if (token.IsName && next != null && next.Is("(") && token.Kind == TokenKind.Word)
                    i = Function(list, i);
                else if (token.IsName && next != null && next.Is("."))
                    i = MultiPartName(list, i);
                else if (token.Kind == TokenKind.Word && token.Value.StartsWith("@@"))
                    Write(Global(token.Value));
                else if (token.Kind == TokenKind.Name)
                    Write(Sql.Quote(token.Value));
                else
                    Write(token.Value);
            }
            string last = limits.Pop();
            if (last != null)
                Write("LIMIT " + last);
            return output.ToString();
        }

        void Write(string text)
        {
            if (output.Length > 0 && !text.StartsWith(")") && !text.StartsWith(",") && !text.StartsWith(".") && output[output.Length - 1] != '(' && output[output.Length - 1] != '.')
                output.Append(' ');
            output.Append(text);
        }

        static int Close(List<Token> list, int open)
        {
            int depth = 0;
            for (int i = open; i < list.Count; i++)
            {
                if (list[i].Is("(")) depth++;
                else if (list[i].Is(")") && --depth == 0) return i;
            }
            return list.Count - 1;
        }

        /// <summary>A string compared with = or another comparison pads as T-SQL does and ignores case.</summary>
        void Compared(List<Token> list, int i)
        {
            bool comparison = i > 0 && (list[i - 1].Is("=") || list[i - 1].Is("<>") || list[i - 1].Is("!=") || list[i - 1].Is("<") || list[i - 1].Is(">") || list[i - 1].Is("<=") || list[i - 1].Is(">="));
            // String comparisons get a case-insensitive collation here even where the column's own
            // collation is case-sensitive in SQL Server.
            if (comparison && (i + 1 >= list.Count || !list[i + 1].Is("COLLATE")) && (list[i].Kind == TokenKind.Text || Value(list[i].Value) is string))
                Write("COLLATE TSQL_CI");
        }

        object Value(string variable)
        {
            object value;
            return variables.TryGetValue(variable, out value) ? value : null;
        }

        /// <summary>T-SQL joins strings with +: a + whose operands hold a string becomes ||.</summary>
        bool Joins(List<Token> list, int plus)
        {
            Func<Token, bool> boundary = t => t.Is(",") || t.Is("=") || t.Is("<>") || t.Is("<") || t.Is(">") || t.Is("SELECT") || t.Is("FROM") || t.Is("WHERE")
                || t.Is("AND") || t.Is("OR") || t.Is("THEN") || t.Is("ELSE") || t.Is("WHEN") || t.Is("END") || t.Is("AS") || t.Is("ON") || t.Is("LIKE") || t.Is("CASE") || t.Is("SET") || t.Is("COLLATE");
            int depth = 0, from = plus, to = plus;
            for (int i = plus - 1; i >= 0; i--, from = i + 1)
            {
                if (list[i].Is(")")) depth++;
                else if (list[i].Is("(") && depth-- == 0) break;
                else if (depth == 0 && boundary(list[i])) break;
                if (i == 0) from = 0;
            }
            depth = 0;
            for (int i = plus + 1; i < list.Count; i++, to = i - 1)
            {
                if (list[i].Is("(")) depth++;
                else if (list[i].Is(")") && depth-- == 0) break;
                else if (depth == 0 && boundary(list[i])) break;
                if (i == list.Count - 1) to = i;
            }
            // A + becomes text joining only when a literal, a string variable or one of these
            // string functions lies in its operands; two character columns added with + stay +
            // here, while SQL Server joins them as text.
            for (int i = from; i <= to && i < list.Count; i++)
            {
                Token token = list[i];
                if (token.Kind == TokenKind.Text || (token.Kind == TokenKind.Variable && Value(token.Value) is string)
                    || token.Is("LEFT") || token.Is("RIGHT") || token.Is("SUBSTRING") || token.Is("UPPER") || token.Is("LOWER") || token.Is("LTRIM") || token.Is("RTRIM") || token.Is("REPLACE"))
                    return true;
            }
            return false;
        }

        int Function(List<Token> list, int i)
        {
            string name = list[i].Value.ToUpperInvariant();
            int close = Close(list, i + 1);
            List<List<Token>> arguments = new List<List<Token>>();
            List<Token> current = new List<Token>();
            int depth = 0;
            for (int j = i + 2; j < close; j++)
            {
                if (list[j].Is("(")) depth++;
                if (list[j].Is(")")) depth--;
                if (depth == 0 && list[j].Is(","))
                {
                    arguments.Add(current);
                    current = new List<Token>();
                }
                else
                    current.Add(list[j]);
            }
            if (current.Count > 0)
                arguments.Add(current);
            Func<int, string> argument = n => new Translator(session, variables, arguments[n]).TranslateInto(Databases);
            switch (name)
            {
                case "ISNULL": Write("IFNULL(" + argument(0) + ", " + argument(1) + ")"); break;
                case "LEFT": Write("substr(" + argument(0) + ", 1, " + argument(1) + ")"); break;
                case "RIGHT": Write("substr(" + argument(0) + ", -(" + argument(1) + "))"); break;
                case "SUBSTRING": Write("substr(" + argument(0) + ", " + argument(1) + ", " + argument(2) + ")"); break;
                case "LEN": Write("length(rtrim(" + argument(0) + "))"); break;
                case "GETDATE": Write("strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')"); break;
                // NEWID here gives 32 lowercase hex digits without hyphens, unlike the hyphenated
                // uppercase uniqueidentifier form of SQL Server.
                case "NEWID": Write("lower(hex(randomblob(16)))"); break;
                case "SCOPE_IDENTITY": Write("last_insert_rowid()"); break;
                // The style argument of CONVERT and the length in a type such as varchar(10) are
                // dropped, for CAST as well, so no date formatting or truncation happens, unlike
                // SQL Server.
                case "CONVERT": Write("CAST(" + argument(1) + " AS " + Sql.ColumnType(arguments[0][0].Value) + ")"); break;
                case "CAST":
                    {
                        List<Token> inner = arguments[0];
                        int at = inner.FindLastIndex(t => t.Is("AS"));
                        Write("CAST(" + new Translator(session, variables, inner.GetRange(0, at)).TranslateInto(Databases) + " AS " + Sql.ColumnType(inner[at + 1].Value) + ")");
                        break;
                    }
                default:
                    Write(list[i].Value + "(" + string.Join(", ", Enumerable.Range(0, arguments.Count).Select(argument)) + ")");
                    break;
            }
            return close;
        }

        string TranslateInto(HashSet<string> databases)
        {
            string text = Translate();
            databases.UnionWith(Databases);
            return text;
        }

        /// <summary>db.dbo.table, db..table, dbo.table, sys.x, db.sys.tables, INFORMATION_SCHEMA.TABLES, alias.column.</summary>
        int MultiPartName(List<Token> list, int i)
        {
            List<string> parts = new List<string> { list[i].Value };
            int j = i;
            while (j + 1 < list.Count && list[j + 1].Is("."))
            {
                if (j + 2 < list.Count && list[j + 2].IsName) { parts.Add(list[j + 2].Value); j += 2; }
                else if (j + 2 < list.Count && list[j + 2].Is(".")) { parts.Add(""); j += 1; }
                else break;
            }
            string schema = parts.Count >= 2 ? parts[parts.Count - 2] : "", name = parts[parts.Count - 1];
            string database = parts.Count >= 3 ? parts[parts.Count - 3] : null;
            // Any INFORMATION_SCHEMA view here lists tables with only TABLE_NAME and TABLE_TYPE,
            // and sys.tables gives only name; the real views have more columns, and
            // INFORMATION_SCHEMA.COLUMNS and the other views describe other objects.
            if (schema.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase))
                Write("(SELECT name AS TABLE_NAME, 'BASE TABLE' AS TABLE_TYPE FROM " + Alias(database) + ".sqlite_master WHERE type = 'table' AND name NOT LIKE '\\_\\_%' ESCAPE '\\')");
            else if (schema.Equals("sys", StringComparison.OrdinalIgnoreCase) && name.Equals("tables", StringComparison.OrdinalIgnoreCase))
                Write("(SELECT name FROM " + Alias(database) + ".sqlite_master WHERE type = 'table' AND name NOT LIKE '\\_\\_%' ESCAPE '\\')");
            else if (schema.Equals("sys", StringComparison.OrdinalIgnoreCase))
                Write("sys." + Sql.Quote(name.ToLowerInvariant()));
            else if (parts.Count >= 3)
                Write(Alias(database) + "." + Sql.Quote(name));
            else if (schema.Equals("dbo", StringComparison.OrdinalIgnoreCase))
                Write(Sql.Quote(name));
            else
                Write(string.Join(".", parts.Select(Sql.Quote)));
            return j;
        }

        string Alias(string database)
        {
            if (string.IsNullOrEmpty(database) || database.Equals(session.Database, StringComparison.OrdinalIgnoreCase))
                return "main";
            Databases.Add(database);
            return Sql.Quote(database);
        }

        string Global(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "@@VERSION": return Sql.Literal(session.Instance.Version);
                case "@@SERVERNAME": return Sql.Literal(session.Instance.Name);
                // changes() counts rows changed by the last INSERT, UPDATE or DELETE, so
                // @@ROWCOUNT after a SELECT does not give the number of rows returned as it does
                // in SQL Server.
                case "@@ROWCOUNT": return "changes()";
                case "@@IDENTITY": return "last_insert_rowid()";
                // @@SPID is a fixed 51 for every session, and an unknown @@ name gives NULL where
                // SQL Server raises an error.
                case "@@SPID": return "51";
                default: return "NULL";
            }
        }

        /// <summary>SELECT [alias] = expression becomes SELECT expression AS "alias".</summary>
        static List<Token> SelectAliases(List<Token> list)
        {
            if (list.Count == 0 || !list[0].Is("SELECT"))
                return list;
            List<Token> result = new List<Token> { list[0] };
            int depth = 0, itemStart = 1;
            for (int i = 1; i <= list.Count; i++)
            {
                bool end = i == list.Count || (depth == 0 && (list[i].Is(",") || list[i].Is("FROM") || list[i].Is("INTO") || list[i].Is("WHERE")));
                if (i < list.Count && list[i].Is("(")) depth++;
                if (i < list.Count && list[i].Is(")")) depth--;
                if (!end)
                    continue;
                List<Token> item = list.GetRange(itemStart, i - itemStart);
                if (item.Count > 2 && item[0].IsName && item[0].Kind != TokenKind.Variable && item[1].Is("="))
                {
                    result.AddRange(item.Skip(2));
                    result.Add(new Token { Kind = TokenKind.Word, Value = "AS" });
                    result.Add(new Token { Kind = TokenKind.Name, Value = item[0].Value });
                }
                else
                    result.AddRange(item);
                if (i == list.Count || !list[i].Is(","))
                {
                    result.AddRange(list.Skip(i));
                    return result;
                }
                result.Add(list[i]);
                itemStart = i + 1;
            }
            return result;
        }
    }
}
