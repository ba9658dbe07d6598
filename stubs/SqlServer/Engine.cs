// Stand-in for a SQL Server instance: the instance (its catalog of databases) and a session that
// runs T-SQL batches and procedures on SQLite. Each database is one SQLite file, its .mdf, with an
// empty .LDF beside it; the file keeps the database's own name and logical file names in the table
// __database. The catalog, master.mdf in the data folder, holds what sys.databases and
// sys.master_files show, and is attached to every session as "sys".
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    class Instance
    {
        public string Name, Login, Password, DataFolder, BackupFolder;
        public readonly object CatalogLock = new object();
        /// <summary>Counts the changes of the catalog, so that sessions reopen their database after one.</summary>
        public int Generation;
        public string Version { get { return "Microsoft SQL Server 2019 (RTM) - 15.0.2000.5 (X64) stand-in on SQLite"; } }
        public string MasterFile { get { return Path.Combine(DataFolder, "master.mdf"); } }

        /// <summary>Makes the folders and the catalog; true when the catalog is new.</summary>
        public bool Start()
        {
            Directory.CreateDirectory(DataFolder);
            Directory.CreateDirectory(BackupFolder);
            SqliteFunction.RegisterFunction(typeof(CaseInsensitive));
            SqliteFunction.RegisterFunction(typeof(CaseSensitive));
            SqliteFunction.RegisterFunction(typeof(ServerProperty));
            ServerProperty.Instance = this;
            if (File.Exists(MasterFile))
                return false;
            Catalog("CREATE TABLE databases (name TEXT COLLATE NOCASE PRIMARY KEY, database_id INTEGER, state_desc TEXT, create_date TEXT);"
                + "CREATE TABLE master_files (database_id INTEGER, file_id INTEGER, name TEXT, type INTEGER, type_desc TEXT, physical_name TEXT, state_desc TEXT);");
            WriteInfo(MasterFile, "master", "master", "mastlog");
            Register("master", "master", MasterFile, "mastlog", Path.Combine(DataFolder, "mastlog.ldf"));
            return true;
        }

        public static SqliteConnection Open(string file)
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + file + ";Version=3;");
            connection.Open();
            using (SqliteCommand command = new SqliteCommand("PRAGMA busy_timeout = 30000", connection))
                command.ExecuteNonQuery();
            return connection;
        }

        public DataTable Catalog(string sql, params object[] values)
        {
            lock (CatalogLock)
            {
                using (SqliteConnection connection = Open(MasterFile))
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    DataTable table = new DataTable();
                    using (SqliteDataReader reader = command.ExecuteReader())
                        table.Load(reader);
                    return table;
                }
            }
        }

        /// <summary>The database's name as the catalog spells it, or null.</summary>
        public string Find(string database)
        {
            DataTable found = Catalog("SELECT name FROM databases WHERE name = @p0", database);
            return found.Rows.Count == 0 ? null : (string)found.Rows[0][0];
        }

        /// <summary>The database's files: logical name, type (0 data, 1 log), physical name.</summary>
        public DataTable Files(string database)
        {
            DataTable files = Catalog("SELECT f.name, f.type, f.physical_name FROM master_files f JOIN databases d ON d.database_id = f.database_id WHERE d.name = @p0 ORDER BY f.type", database);
            if (files.Rows.Count == 0)
                throw new SqlError(911, "Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
            return files;
        }

        public string DataFile(string database)
        {
            return (string)Files(database).Rows[0][2];
        }

        public void Register(string database, string dataLogical, string dataFile, string logLogical, string logFile)
        {
            lock (CatalogLock)
            {
                if (Find(database) != null)
                    throw new SqlError(1801, "Database '" + database + "' already exists. Choose a different database name.");
                long id = Convert.ToInt64(Catalog("SELECT IFNULL(MAX(database_id), 0) + 1 FROM databases").Rows[0][0]);
                Catalog("INSERT INTO databases VALUES (@p0, @p1, 'ONLINE', @p2)", database, id, DateTime.Now.ToString("s"));
                Catalog("INSERT INTO master_files VALUES (@p0, 1, @p1, 0, 'ROWS', @p2, 'ONLINE'), (@p0, 2, @p3, 1, 'LOG', @p4, 'ONLINE')", id, dataLogical, dataFile, logLogical, logFile);
                Generation++;
            }
        }

        public DataTable Unregister(string database)
        {
            lock (CatalogLock)
            {
                DataTable files = Files(database);
                Catalog("DELETE FROM master_files WHERE database_id = (SELECT database_id FROM databases WHERE name = @p0); DELETE FROM databases WHERE name = @p0", database);
                Generation++;
                return files;
            }
        }

        /// <summary>The database name and logical file names kept inside a database file.</summary>
        public static string[] ReadInfo(string file)
        {
            try
            {
                using (SqliteConnection connection = Open(file))
                using (SqliteCommand command = new SqliteCommand("SELECT name, data_logical, log_logical FROM __database", connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                        return new[] { reader.GetString(0), reader.GetString(1), reader.GetString(2) };
                }
            }
            catch (SqliteException)
            {
            }
            throw new SqlError(5172, "The header for file '" + file + "' is not a valid database file header.");
        }

        public static void WriteInfo(string file, string database, string dataLogical, string logLogical)
        {
            using (SqliteConnection connection = Open(file))
            using (SqliteCommand command = new SqliteCommand("CREATE TABLE IF NOT EXISTS __database (name TEXT, data_logical TEXT, log_logical TEXT); DELETE FROM __database; INSERT INTO __database VALUES (@name, @data, @log)", connection))
            {
                command.Parameters.AddWithValue("@name", database);
                command.Parameters.AddWithValue("@data", dataLogical);
                command.Parameters.AddWithValue("@log", logLogical);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>A path as the client wrote it (Windows-style), as it stands here: \ is /, and
        /// each part is matched without regard to case, as on Windows.</summary>
        public static string LocalPath(string path)
        {
            string[] parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string current = path.Replace('\\', '/').StartsWith("/") ? "/" : "";
            foreach (string part in parts)
            {
                string next = Path.Combine(current, part);
                if (!File.Exists(next) && !Directory.Exists(next) && Directory.Exists(current == "" ? "." : current))
                {
                    string match = Directory.EnumerateFileSystemEntries(current == "" ? "." : current)
                        .FirstOrDefault(entry => string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase));
                    if (match != null)
                        next = Path.Combine(current, Path.GetFileName(match));
                }
                current = next;
            }
            return current;
        }
    }

    [SqliteFunction(Name = "TSQL_CI", FuncType = FunctionType.Collation)]
    class CaseInsensitive : SqliteFunction
    {
        /// <summary>
        /// Compares ordinally after ignoring case and trailing spaces, so text sorts by code point
        /// and not in the linguistic order of SQL Server's case-insensitive Latin1_General
        /// collations; ignoring trailing spaces matches SQL Server.
        /// </summary>
        public override int Compare(string param1, string param2)
        {
            return string.Compare(param1.TrimEnd(' '), param2.TrimEnd(' '), StringComparison.OrdinalIgnoreCase);
        }
    }

    [SqliteFunction(Name = "TSQL_CS", FuncType = FunctionType.Collation)]
    class CaseSensitive : SqliteFunction
    {
        public override int Compare(string param1, string param2)
        {
            return string.CompareOrdinal(param1.TrimEnd(' '), param2.TrimEnd(' '));
        }
    }

    [SqliteFunction(Name = "SERVERPROPERTY", Arguments = 1, FuncType = FunctionType.Scalar)]
    class ServerProperty : SqliteFunction
    {
        public static Instance Instance;

        /// <summary>
        /// MACHINENAME and SERVERNAME both give the instance's Name here, whereas SQL Server gives
        /// the Windows host name for MACHINENAME, which differs from SERVERNAME for a named
        /// instance; the log path is always the data folder, and version and edition are fixed.
        /// </summary>
        public override object Invoke(object[] args)
        {
            switch (Convert.ToString(args[0]).ToUpperInvariant())
            {
                case "INSTANCEDEFAULTDATAPATH": return Instance.DataFolder;
                case "INSTANCEDEFAULTLOGPATH": return Instance.DataFolder;
                case "SERVERNAME":
                case "MACHINENAME": return Instance.Name;
                case "PRODUCTVERSION": return "15.0.2000.5";
                case "EDITION": return "Developer Edition (64-bit)";
                default: return null;
            }
        }
    }

    /// <summary>One client's session: its current database and the batches and procedures it runs.</summary>
    class Session
    {
        public readonly Instance Instance;
        public string Database { get; private set; }
        SqliteConnection connection;
        int generation;
        readonly HashSet<string> attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        class Batch
        {
            public TokenWriter Reply;
            public IDictionary<string, object> Variables;
            public byte DoneToken;
            public string Sql;
        }

        public Session(Instance instance)
        {
            Instance = instance;
        }

        public void Use(string database, TokenWriter reply)
        {
            string name = Instance.Find(database);
            if (name == null)
                throw new SqlError(911, "Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
            SqliteConnection opened = Instance.Open(Instance.DataFile(name));
            Execute(opened, "ATTACH DATABASE " + Sql.Literal(Instance.MasterFile) + " AS sys");
            if (connection != null)
                connection.Dispose();
            connection = opened;
            attached.Clear();
            generation = Instance.Generation;
            if (reply != null && !name.Equals(Database, StringComparison.OrdinalIgnoreCase))
                reply.EnvChange(1, name, Database ?? "");
            Database = name;
        }

        static void Execute(SqliteConnection on, string sql)
        {
            using (SqliteCommand command = new SqliteCommand(sql, on))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Any error raised by a statement outside TRY ends the whole batch here, whereas SQL
        /// Server goes on with the next statement after many statement-level errors; every error is
        /// sent with severity 16.
        /// </summary>
        public void ExecuteBatch(string sql, IDictionary<string, object> variables, TokenWriter reply, bool inProcedure)
        {
            Batch batch = new Batch { Reply = reply, Sql = sql, DoneToken = inProcedure ? (byte)0xFF : (byte)0xFD };
            batch.Variables = new Dictionary<string, object>(variables, StringComparer.OrdinalIgnoreCase);
            bool failed = false;
            try
            {
                if (generation != Instance.Generation)
                    Use(Instance.Find(Database) == null ? "master" : Database, reply);
                List<Token> tokens = Sql.Tokenize(sql);
                for (int i = 0; i < tokens.Count;)
                    i = Statement(tokens, i, batch, true);
            }
            catch (SqlError e)
            {
                reply.Error(e.Number, 16, e.Message, Instance.Name);
                failed = true;
            }
            finally
            {
                foreach (string database in attached)
                    Execute(connection, "DETACH DATABASE " + Sql.Quote(database));
                attached.Clear();
            }
            if (!inProcedure)
                reply.Done(0, false, failed, false);
            else if (failed)
                throw new ProcedureFailed();
        }

        class ProcedureFailed : Exception
        {
        }

        /// <summary>
        /// For sp_executesql, the second argument (the parameter definitions) is skipped unread,
        /// and the batch runs on a copy of the variables, so OUTPUT parameters never come back to
        /// the caller as they do in SQL Server; the return status is only ever 0 or -6.
        /// </summary>
        public void ExecuteProcedure(string name, List<KeyValuePair<string, object>> parameters, TokenWriter reply)
        {
            string procedure = name.Split('.').Last().Trim('[', ']');
            bool failed = false;
            try
            {
                if (procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    ExecuteBatch((string)parameters[0].Value, parameters.Skip(2).ToDictionary(p => p.Key, p => p.Value), reply, true);
                else if (procedure.Equals("sp_detach_db", StringComparison.OrdinalIgnoreCase))
                    Detach(Convert.ToString(parameters[0].Value));
                else
                    RunProcedure(procedure, parameters, reply);
            }
            catch (SqlError e)
            {
                reply.Error(e.Number, 16, e.Message, Instance.Name);
                failed = true;
            }
            catch (ProcedureFailed)
            {
                failed = true;
            }
            reply.ReturnStatus(failed ? -6 : 0);
            reply.Done(0, false, failed, false, false, 0xFE);
        }

        void RunProcedure(string procedure, List<KeyValuePair<string, object>> parameters, TokenWriter reply)
        {
            DataTable found = Procedures("SELECT parameters, body FROM __procedures WHERE name = @name COLLATE NOCASE", procedure);
            if (found.Rows.Count == 0)
                throw new SqlError(2812, "Could not find stored procedure '" + procedure + "'.");
            string[] declared = ((string)found.Rows[0][0]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Every declared parameter starts as NULL, so defaults written in the procedure's
            // declaration are not applied, and an omitted parameter without a default raises no
            // error, unlike SQL Server.
            Dictionary<string, object> variables = declared.ToDictionary(p => p, p => (object)DBNull.Value, StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < parameters.Count; i++)
                variables[string.IsNullOrEmpty(parameters[i].Key) ? declared[i] : parameters[i].Key] = parameters[i].Value;
            ExecuteBatch((string)found.Rows[0][1], variables, reply, true);
        }

        int Statement(List<Token> tokens, int i, Batch batch, bool run)
        {
            Token first = tokens[i];
            Func<int, bool> at = (n) => i + n < tokens.Count;
            switch (first.Value.ToUpperInvariant())
            {
                case ";":
                    return i + 1;
                case "USE":
                    if (run)
                        Use(tokens[i + 1].Value, batch.Reply);
                    return i + 2;
                // Transactions are not kept: BEGIN TRAN, COMMIT and ROLLBACK are skipped, so a
                // ROLLBACK undoes nothing that ran before it, unlike SQL Server.
                case "BEGIN":
                    if (at(1) && (tokens[i + 1].Is("TRAN") || tokens[i + 1].Is("TRANSACTION")))
                        return i + 2;
                    if (at(1) && tokens[i + 1].Is("TRY"))
                        return TryCatch(tokens, i + 2, batch, run);
                    return Block(tokens, i + 1, batch, run, null) + 1;
                case "COMMIT":
                case "ROLLBACK":
                    return at(1) && (tokens[i + 1].Is("TRAN") || tokens[i + 1].Is("TRANSACTION") || tokens[i + 1].Is("WORK")) ? i + 2 : i + 1;
                case "IF":
                    {
                        int end = ExpressionEnd(tokens, i + 1);
                        bool yes = run && Condition(tokens.GetRange(i + 1, end - i - 1), batch);
                        int next = Statement(tokens, end, batch, run && yes);
                        if (next < tokens.Count && tokens[next].Is("ELSE"))
                            next = Statement(tokens, next + 1, batch, run && !yes);
                        return next;
                    }
                // Only the variable names are read: an initial value, as in DECLARE @n int = 5, is
                // skipped and the variable stays NULL, whereas SQL Server assigns it.
                case "DECLARE":
                    {
                        int end = Sql.StatementEnd(tokens, i);
                        for (int j = i + 1; j < end; j++)
                        {
                            if (tokens[j].Kind == TokenKind.Variable && run)
                                batch.Variables[tokens[j].Value] = DBNull.Value;
                        }
                        return end;
                    }
                // Only SET @variable = expression is carried out; SET options such as NOCOUNT or
                // XACT_ABORT have no effect here.
                case "SET":
                    {
                        int end = Sql.StatementEnd(tokens, i);
                        if (run && tokens[i + 1].Kind == TokenKind.Variable)
                            batch.Variables[tokens[i + 1].Value] = Value(tokens.GetRange(i + 3, end - i - 3), batch);
                        return end;
                    }
                case "EXEC":
                case "EXECUTE":
                    {
                        int end = Sql.StatementEnd(tokens, i);
                        if (run)
                            Exec(tokens.GetRange(i + 1, end - i - 1), batch);
                        return end;
                    }
                case "PRINT":
                    {
                        int end = Sql.StatementEnd(tokens, i);
                        if (run)
                            batch.Reply.Info(0, Convert.ToString(Value(tokens.GetRange(i + 1, end - i - 1), batch)), Instance.Name);
                        return end;
                    }
                // The value after RETURN is dropped, so a procedure's return status is never the
                // value it returns, as it would be in SQL Server; the rest of the batch is
                // skipped.
                case "RETURN":
                    return tokens.Count;
                case "CREATE":
                    if (at(1) && (tokens[i + 1].Is("PROCEDURE") || tokens[i + 1].Is("PROC")))
                    {
                        if (run)
                            CreateProcedure(tokens, i + 2, batch);
                        return tokens.Count;
                    }
                    goto default;
                default:
                    {
                        int end = Sql.StatementEnd(tokens, i);
                        if (run)
                            Simple(tokens.GetRange(i, end - i), batch);
                        return end;
                    }
            }
        }

        /// <summary>Runs the statements up to END (and the word after it, when given).</summary>
        int Block(List<Token> tokens, int i, Batch batch, bool run, string endWord)
        {
            while (i < tokens.Count && !(tokens[i].Is("END") && (endWord == null || (i + 1 < tokens.Count && tokens[i + 1].Is(endWord)))))
                i = Statement(tokens, i, batch, run);
            return endWord == null ? i : i + 1;
        }

        int TryCatch(List<Token> tokens, int i, Batch batch, bool run)
        {
            bool failed = false;
            while (i < tokens.Count && !(tokens[i].Is("END") && tokens[i + 1].Is("TRY")))
            {
                try
                {
                    i = Statement(tokens, i, batch, run && !failed);
                }
                catch (SqlError)
                {
                    failed = true;
                    i = Statement(tokens, i, batch, false);
                }
            }
            i += 2;
            if (i + 1 < tokens.Count && tokens[i].Is("BEGIN") && tokens[i + 1].Is("CATCH"))
                i = Block(tokens, i + 2, batch, run && failed, "CATCH") + 1;
            return i;
        }

        static int ExpressionEnd(List<Token> tokens, int start)
        {
            int depth = 0, cases = 0;
            for (int i = start; i < tokens.Count; i++)
            {
                if (tokens[i].Is("(")) depth++;
                else if (tokens[i].Is(")")) depth--;
                else if (tokens[i].Is("CASE")) cases++;
                else if (tokens[i].Is("END") && cases > 0) cases--;
                else if (depth == 0 && cases == 0 && tokens[i].Kind == TokenKind.Word && Sql.StatementStarts.Contains(tokens[i].Value))
                    return i;
            }
            return tokens.Count;
        }

        bool Condition(List<Token> condition, Batch batch)
        {
            List<Token> query = Sql.Tokenize("SELECT CASE WHEN");
            query.AddRange(condition);
            query.AddRange(Sql.Tokenize("THEN 1 ELSE 0 END"));
            return Convert.ToInt64(Query(query, batch).Rows[0][0]) == 1;
        }

        object Value(List<Token> expression, Batch batch)
        {
            if (expression.Count == 1 && expression[0].Kind == TokenKind.Variable)
                return batch.Variables[expression[0].Value];
            List<Token> query = Sql.Tokenize("SELECT");
            query.AddRange(expression);
            return Query(query, batch).Rows[0][0];
        }

        void Exec(List<Token> tokens, Batch batch)
        {
            int at = 0;
            string procedure = "";
            while (at < tokens.Count && (tokens[at].IsName || tokens[at].Is(".")))
                procedure = tokens[at++].Is(".") ? "" : tokens[at - 1].Value;
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            Dictionary<string, string> outputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            while (at < tokens.Count)
            {
                string name = "";
                if (tokens[at].Kind == TokenKind.Variable && at + 1 < tokens.Count && tokens[at + 1].Is("="))
                {
                    name = tokens[at].Value;
                    at += 2;
                }
                Token value = tokens[at++];
                object argument = value.Kind == TokenKind.Variable ? batch.Variables[value.Value]
                    : value.Kind == TokenKind.Number ? (object)double.Parse(value.Value, System.Globalization.CultureInfo.InvariantCulture) : value.Value;
                if (at < tokens.Count && (tokens[at].Is("OUTPUT") || tokens[at].Is("OUT")))
                {
                    outputs[name] = value.Value;
                    at++;
                }
                arguments.Add(new KeyValuePair<string, object>(name, argument));
                if (at < tokens.Count && tokens[at].Is(","))
                    at++;
            }
            // Registry reads answer only BackupDirectory, with the backup folder, through an
            // OUTPUT argument named @value; any other value name leaves the output variable as it
            // was, whereas SQL Server reads the registry. For other procedures, OUTPUT arguments
            // are never written back.
            if (procedure.Equals("xp_instance_regread", StringComparison.OrdinalIgnoreCase) || procedure.Equals("xp_regread", StringComparison.OrdinalIgnoreCase))
            {
                string valueName = Convert.ToString(arguments.First(a => a.Key.Equals("@value_name", StringComparison.OrdinalIgnoreCase) || a.Key == "").Value);
                string output;
                if (valueName.Equals("BackupDirectory", StringComparison.OrdinalIgnoreCase) && outputs.TryGetValue("@value", out output))
                    batch.Variables[output] = Instance.BackupFolder;
            }
            else if (procedure.Equals("sp_detach_db", StringComparison.OrdinalIgnoreCase))
                Detach(Convert.ToString(arguments[0].Value));
            else
                RunProcedure(procedure, arguments, batch.Reply);
        }

        const string ProceduresTable = "CREATE TABLE IF NOT EXISTS __procedures (name TEXT PRIMARY KEY COLLATE NOCASE, parameters TEXT, body TEXT)";

        /// <summary>Runs sql on the current database's table of procedures, made when missing.</summary>
        DataTable Procedures(string sql, string name)
        {
            Execute(connection, ProceduresTable);
            return Query(sql, new Dictionary<string, object> { { "@name", name } }, new string[0]);
        }

        void CreateProcedure(List<Token> tokens, int i, Batch batch)
        {
            string name = tokens[i].Value;
            for (i++; i < tokens.Count && tokens[i].Is("."); i += 2)
                name = tokens[i + 1].Value;
            List<string> parameters = new List<string>();
            int depth = 0;
            for (; i < tokens.Count && !(depth == 0 && tokens[i].Is("AS")); i++)
            {
                if (tokens[i].Is("(")) depth++;
                if (tokens[i].Is(")")) depth--;
                if (tokens[i].Kind == TokenKind.Variable && depth <= 1)
                    parameters.Add(tokens[i].Value);
            }
            Execute(connection, ProceduresTable);
            using (SqliteCommand command = new SqliteCommand("INSERT INTO __procedures VALUES (@name, @parameters, @body)", connection))
            {
                command.Parameters.AddWithValue("@name", name);
                command.Parameters.AddWithValue("@parameters", string.Join(",", parameters));
                command.Parameters.AddWithValue("@body", batch.Sql.Substring(tokens[i + 1].Start));
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SqliteException)
                {
                    throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
                }
            }
            batch.Reply.Done(0, false, false, true, false, batch.DoneToken);
        }

        void Simple(List<Token> tokens, Batch batch)
        {
            string first = tokens[0].Value.ToUpperInvariant(), second = tokens.Count > 1 ? tokens[1].Value.ToUpperInvariant() : "";
            if (first == "SELECT")
            {
                int into = IntoPosition(tokens);
                if (into < 0)
                {
                    DataTable result = Query(tokens, batch);
                    batch.Reply.ResultSet(result.Columns.Cast<DataColumn>().Select(c => c.Caption).ToList(), result.Rows.Cast<DataRow>().Select(r => r.ItemArray).ToList());
                    batch.Reply.Done(result.Rows.Count, true, false, true, false, batch.DoneToken);
                    return;
                }
                // SELECT INTO becomes CREATE TABLE AS, so the new table gets SQLite's column
                // affinities without the source's IDENTITY, keys or collations, whereas SQL Server
                // copies the IDENTITY property.
                int from = tokens.FindIndex(into, t => t.Is("FROM"));
                List<Token> create = Sql.Tokenize("CREATE TABLE");
                create.AddRange(tokens.GetRange(into + 1, (from < 0 ? tokens.Count : from) - into - 1));
                create.Add(new Token { Kind = TokenKind.Word, Value = "AS" });
                create.AddRange(tokens.GetRange(0, into));
                if (from >= 0)
                    create.AddRange(tokens.Skip(from));
                NonQuery(create, batch);
                batch.Reply.Done(0, false, false, true, false, batch.DoneToken);
                return;
            }
            // CREATE TYPE is accepted and does nothing. DROP PROCEDURE on a missing procedure
            // raises no error, whereas SQL Server raises 3701. TRUNCATE runs as DELETE, so an
            // AUTOINCREMENT counter is not reset the way SQL Server's TRUNCATE TABLE resets an
            // IDENTITY seed.
            if (first == "CREATE" && second == "DATABASE")
                Files.CreateDatabase(this, tokens, batch.Variables);
            else if (first == "DROP" && second == "DATABASE")
            {
                for (int i = 2; i < tokens.Count; i += 2)
                    DropDatabase(tokens[i].Value);
            }
            else if (first == "CREATE" && second == "TABLE")
                NonQuery(CreateTable(tokens), batch);
            else if (first == "CREATE" && second == "TYPE")
            {
            }
            else if (first == "DROP" && (second == "PROCEDURE" || second == "PROC"))
                Procedures("DELETE FROM __procedures WHERE name = @name COLLATE NOCASE", tokens.Last().Value);
            else if (first == "BACKUP" || first == "RESTORE" || first == "DBCC")
            {
                Files.Run(this, tokens, batch.Reply, batch.Variables, batch.DoneToken);
                return;
            }
            else if (first == "TRUNCATE")
                NonQuery(Sql.Tokenize("DELETE FROM").Concat(tokens.Skip(2)).ToList(), batch);
            else if (first == "INSERT" || first == "UPDATE" || first == "DELETE")
            {
                batch.Reply.Done(NonQuery(tokens, batch), true, false, true, false, batch.DoneToken, (ushort)(first == "INSERT" ? 0xC3 : first == "DELETE" ? 0xC4 : 0xC5));
                return;
            }
            else if (first == "CREATE" || first == "DROP" || first == "ALTER")
                NonQuery(tokens, batch);
            else
                throw new SqlError(102, "Incorrect syntax near '" + tokens[0].Value + "'.");
            batch.Reply.Done(0, false, false, true, false, batch.DoneToken);
        }

        static int IntoPosition(List<Token> tokens)
        {
            int depth = 0;
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokens[i].Is("(")) depth++;
                else if (tokens[i].Is(")")) depth--;
                else if (depth == 0 && tokens[i].Is("FROM")) return -1;
                else if (depth == 0 && tokens[i].Is("INTO")) return i;
            }
            return -1;
        }

        /// <summary>CREATE TABLE with T-SQL column types, IDENTITY and index options, in SQLite's terms.</summary>
        List<Token> CreateTable(List<Token> tokens)
        {
            int open = tokens.FindIndex(t => t.Is("("));
            List<Token> result = tokens.GetRange(0, open + 1);
            List<List<Token>> items = new List<List<Token>> { new List<Token>() };
            int depth = 0, close = open + 1;
            for (; close < tokens.Count; close++)
            {
                if (tokens[close].Is("(")) depth++;
                if (tokens[close].Is(")") && depth-- == 0) break;
                if (depth == 0 && tokens[close].Is(","))
                    items.Add(new List<Token>());
                else
                    items.Last().Add(tokens[close]);
            }
            bool hasKey = tokens.Any(t => t.Is("PRIMARY") && tokens.IndexOf(t) + 1 < tokens.Count && tokens[tokens.IndexOf(t) + 1].Is("KEY"));
            for (int n = 0; n < items.Count; n++)
            {
                List<Token> item = items[n];
                if (n > 0)
                    result.Add(new Token { Kind = TokenKind.Symbol, Value = "," });
                if (item[0].Is("CONSTRAINT") || item[0].Is("PRIMARY") || item[0].Is("UNIQUE") || item[0].Is("FOREIGN") || item[0].Is("CHECK"))
                {
                    result.AddRange(item);
                    continue;
                }
                int at = 1;
                string type = item[at].Value;
                if (at + 2 < item.Count && item[at + 1].Is("."))
                {
                    type = item[at + 2].Value;
                    at += 2;
                }
                at++;
                if (at < item.Count && item[at].Is("("))
                    while (!item[at++].Is(")")) { }
                List<Token> rest = item.Skip(at).ToList();
                int identity = rest.FindIndex(t => t.Is("IDENTITY"));
                // IDENTITY seed and increment are dropped: values come from SQLite's
                // AUTOINCREMENT, starting at 1. When the table has another PRIMARY KEY, the column
                // gets no automatic values at all.
                string sqliteType = identity >= 0 ? "INTEGER" : Sql.ColumnType(type);
                if (identity >= 0)
                {
                    int end = identity + 1;
                    if (end < rest.Count && rest[end].Is("("))
                        while (!rest[end++].Is(")")) { }
                    rest.RemoveRange(identity, end - identity);
                    if (!hasKey)
                        rest.AddRange(Sql.Tokenize("PRIMARY KEY AUTOINCREMENT"));
                }
                result.Add(new Token { Kind = TokenKind.Name, Value = item[0].Value });
                result.Add(new Token { Kind = TokenKind.Word, Value = sqliteType });
                result.AddRange(rest);
                if (sqliteType == "TEXT" && !rest.Any(t => t.Is("COLLATE")))
                    result.AddRange(Sql.Tokenize("COLLATE Latin1_General_CI_AS"));
            }
            result.AddRange(tokens.Skip(close).TakeWhile(t => !t.Is("ON") && !t.Is("TEXTIMAGE_ON")).Take(1));
            return result;
        }

        public void Detach(string database)
        {
            string name = Instance.Find(database);
            if (name == null)
                throw new SqlError(15010, "The database '" + database + "' does not exist. Supply a valid database name. To see available databases, use sys.databases.");
            if (name.Equals(Database, StringComparison.OrdinalIgnoreCase))
                throw new SqlError(3703, "Cannot detach the database '" + name + "' because it is currently in use.");
            Instance.Unregister(name);
        }

        void DropDatabase(string database)
        {
            string name = Instance.Find(database);
            if (name == null)
                throw new SqlError(3701, "Cannot drop the database '" + database + "', because it does not exist or you do not have permission.");
            if (name.Equals(Database, StringComparison.OrdinalIgnoreCase))
                throw new SqlError(3702, "Cannot drop database \"" + name + "\" because it is currently in use.");
            foreach (DataRow file in Instance.Unregister(name).Rows)
                File.Delete((string)file[2]);
        }

        DataTable Query(List<Token> tokens, Batch batch)
        {
            Translator translator = new Translator(this, batch.Variables, tokens);
            string sql = translator.Translate();
            return Query(sql, batch.Variables, translator.Databases);
        }

        long NonQuery(List<Token> tokens, Batch batch)
        {
            Translator translator = new Translator(this, batch.Variables, tokens);
            string sql = translator.Translate();
            using (SqliteCommand command = Command(sql, batch.Variables, translator.Databases))
            {
                try
                {
                    return command.ExecuteNonQuery();
                }
                catch (SqliteException e)
                {
                    throw Error(e);
                }
            }
        }

        DataTable Query(string sql, IDictionary<string, object> variables, IEnumerable<string> databases)
        {
            using (SqliteCommand command = Command(sql, variables, databases))
            {
                try
                {
                    DataTable table = new DataTable();
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                            table.Columns.Add(new DataColumn("c" + i, typeof(object)) { Caption = reader.GetName(i) });
                        while (reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            for (int i = 0; i < row.Length; i++)
                                row[i] = reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i);
                            table.Rows.Add(row);
                        }
                    }
                    return table;
                }
                catch (SqliteException e)
                {
                    throw Error(e);
                }
            }
        }

        SqliteCommand Command(string sql, IDictionary<string, object> variables, IEnumerable<string> databases)
        {
            foreach (string database in databases)
            {
                if (attached.Contains(database))
                    continue;
                Execute(connection, "ATTACH DATABASE " + Sql.Literal(Instance.DataFile(database)) + " AS " + Sql.Quote(database));
                attached.Add(database);
            }
            SqliteCommand command = new SqliteCommand(sql, connection);
            foreach (KeyValuePair<string, object> variable in variables)
            {
                if (sql.IndexOf(variable.Key, StringComparison.OrdinalIgnoreCase) < 0)
                    continue;
                object value = variable.Value;
                // Decimal values become double, so they lose the exact precision that SQL Server's
                // decimal keeps; DateTime becomes text to the millisecond and Guid becomes its
                // string form.
                if (value is decimal)
                    value = (double)(decimal)value;
                else if (value is DateTime)
                    value = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff");
                else if (value is Guid)
                    value = value.ToString();
                command.Parameters.AddWithValue(variable.Key, value);
            }
            return command;
        }

        static SqlError Error(SqliteException e)
        {
            string message = e.Message.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Last().Trim();
            if (message.StartsWith("no such table: "))
                return new SqlError(208, "Invalid object name '" + message.Substring(15) + "'.");
            if (message.StartsWith("no such column: "))
                return new SqlError(207, "Invalid column name '" + message.Substring(16) + "'.");
            if (message.StartsWith("table ") && message.EndsWith(" already exists"))
                return new SqlError(2714, "There is already an object named '" + message.Substring(6, message.Length - 21).Trim('"') + "' in the database.");
            // SQLite errors not matched above come back as error 50000 with SQLite's own message,
            // not with SQL Server's number and text.
            return new SqlError(50000, message);
        }
    }
}
