// Stand-in for a SQL Server instance: the statements that work on files. CREATE DATABASE (new, or
// FOR ATTACH of existing files), DBCC CHECKPRIMARYFILE, BACKUP DATABASE, RESTORE HEADERONLY,
// RESTORE FILELISTONLY and RESTORE DATABASE. A .BAK file here is a format of its own: one backup
// set after another, each a header of "key=value" lines and a copy of the database file.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    static class Files
    {
        const string Magic = "GALRIRO-BAK 1";

        static string Text(Token token, IDictionary<string, object> variables)
        {
            return token.Kind == TokenKind.Variable ? Convert.ToString(variables[token.Value]) : token.Value;
        }

        /// <summary>The values after "WORD =" (or "WORD") in the statement's options.</summary>
        static List<string> Options(List<Token> tokens, string word, IDictionary<string, object> variables)
        {
            List<string> values = new List<string>();
            for (int i = 0; i < tokens.Count; i++)
            {
                if (!tokens[i].Is(word) || (i > 0 && tokens[i - 1].Is(".")))
                    continue;
                values.Add(i + 2 < tokens.Count && tokens[i + 1].Is("=") ? Text(tokens[i + 2], variables) : "");
            }
            return values;
        }

        public static void CreateDatabase(Session session, List<Token> tokens, IDictionary<string, object> variables)
        {
            Instance instance = session.Instance;
            string name = Text(tokens[2], variables);
            List<string> files = Options(tokens, "FILENAME", variables).Select(Instance.LocalPath).ToList();
            bool attach = tokens.Any(t => t.Is("ATTACH"));
            if (instance.Find(name) != null)
                throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
            string data = files.Count > 0 ? files[0] : Path.Combine(instance.DataFolder, name + ".mdf");
            string log = files.Count > 1 ? files[1] : Path.Combine(Path.GetDirectoryName(data), name + "_log.ldf");
            // Logical names are always the database name and the name plus _log here, even where
            // the statement gives NAME = in its file options; SQL Server takes the logical names
            // from those NAME options.
            string dataLogical = name, logLogical = name + "_log";
            if (attach)
            {
                if (!File.Exists(data))
                    throw new SqlError(5120, "Unable to open the physical file \"" + data + "\". Operating system error 2: \"2(The system cannot find the file specified.)\".");
                string[] info = Instance.ReadInfo(data);
                dataLogical = info[1];
                logLogical = info[2];
            }
            else if (File.Exists(data))
                throw new SqlError(5170, "Cannot create file '" + data + "' because it already exists. Change the file path or the file name, and retry the operation.");
            Instance.WriteInfo(data, name, dataLogical, logLogical);
            if (!File.Exists(log))
                File.WriteAllBytes(log, new byte[0]);
            instance.Register(name, dataLogical, data, logLogical, log);
        }

        public static void Run(Session session, List<Token> tokens, TokenWriter reply, IDictionary<string, object> variables, byte done)
        {
            Instance instance = session.Instance;
            if (tokens[0].Is("DBCC"))
            {
                // Only the file path is read, so whatever option number follows it, this stub
                // returns the same name, version and collation rows, with version and collation
                // fixed; SQL Server's DBCC CHECKPRIMARYFILE returns a different result for each
                // option and reads the version and collation from the file.
                string[] info = Instance.ReadInfo(Instance.LocalPath(Text(tokens[3], variables)));
                reply.ResultSet(new[] { "property", "value" }, new List<object[]>
                {
                    new object[] { "Database name", info[0] }, new object[] { "Database version", "904" }, new object[] { "Collation", "Latin1_General_CI_AS" }
                });
                reply.Done(3, true, false, true, false, done);
                return;
            }
            int disk = tokens.FindIndex(t => t.Is("DISK"));
            string device = Instance.LocalPath(Text(tokens[disk + 2], variables));
            List<string> stats = Options(tokens, "STATS", variables);
            string fileOption = Options(tokens, "FILE", variables).FirstOrDefault();
            int position = string.IsNullOrEmpty(fileOption) ? 1 : int.Parse(fileOption);
            if (tokens[0].Is("BACKUP"))
            {
                string database = instance.Find(Text(tokens[2], variables));
                if (database == null)
                    throw new SqlError(911, "Database '" + Text(tokens[2], variables) + "' does not exist. Make sure that the name is entered correctly.");
                bool init = tokens.Any(t => t.Is("INIT") || t.Is("FORMAT"));
                Backup(instance, database, device, init, Options(tokens, "NAME", variables).FirstOrDefault(), stats, reply);
            }
            else if (tokens[1].Is("HEADERONLY"))
            {
                List<Dictionary<string, string>> sets = ReadSets(device).Select(s => s.Item1).ToList();
                reply.ResultSet(HeaderColumns, sets.Select(Header).ToList());
                reply.Done(sets.Count, true, false, true, false, done);
                return;
            }
            else if (tokens[1].Is("FILELISTONLY"))
            {
                Dictionary<string, string> set = Set(device, position).Item1;
                long size = long.Parse(set["BackupSize"]);
                // This FILELISTONLY has seven columns, where SQL Server returns many more (LSNs,
                // unique ids and others); it also gives the log a size of 0 and fixed maximum
                // sizes.
                reply.ResultSet(new[] { "LogicalName", "PhysicalName", "Type", "FileGroupName", "Size", "MaxSize", "FileId" }, new List<object[]>
                {
                    new object[] { set["DataLogical"], set["DataPhysical"], "D", "PRIMARY", size, 35184372080640L, 1L },
                    new object[] { set["LogLogical"], set["LogPhysical"], "L", DBNull.Value, 0L, 2199023255552L, 2L }
                });
                reply.Done(2, true, false, true, false, done);
                return;
            }
            else
            {
                List<Tuple<string, string>> moves = new List<Tuple<string, string>>();
                for (int i = 0; i + 3 < tokens.Count; i++)
                {
                    if (tokens[i].Is("MOVE"))
                        moves.Add(Tuple.Create(Text(tokens[i + 1], variables), Instance.LocalPath(Text(tokens[i + 3], variables))));
                }
                Restore(instance, session, Text(tokens[2], variables), device, position, moves, tokens.Any(t => t.Is("REPLACE")), stats, reply);
            }
            reply.Done(0, false, false, true, false, done);
        }

        static void Progress(List<string> stats, TokenWriter reply, string server)
        {
            if (stats.Count == 0)
                return;
            int step = string.IsNullOrEmpty(stats[0]) ? 10 : int.Parse(stats[0]);
            for (int percent = step; percent <= 100; percent += step)
                reply.Info(3211, percent + " percent processed.", server);
        }

        static void Backup(Instance instance, string database, string device, bool init, string name, List<string> stats, TokenWriter reply)
        {
            DataTable files = instance.Files(database);
            DateTime start = DateTime.Now;
            string copy = Path.GetTempFileName();
            File.Delete(copy);
            using (Mono.Data.Sqlite.SqliteConnection connection = Instance.Open((string)files.Rows[0][2]))
            using (Mono.Data.Sqlite.SqliteCommand command = new Mono.Data.Sqlite.SqliteCommand("VACUUM INTO " + Sql.Literal(copy), connection))
                command.ExecuteNonQuery();
            byte[] data = File.ReadAllBytes(copy);
            File.Delete(copy);
            int position = init || !File.Exists(device) ? 1 : ReadSets(device).Count + 1;
            Dictionary<string, string> header = new Dictionary<string, string>
            {
                { "BackupName", name ?? "" }, { "ServerName", instance.Name }, { "DatabaseName", database }, { "DatabaseVersion", "904" },
                { "UserName", instance.Login }, { "Position", position.ToString() }, { "BackupSize", data.Length.ToString() },
                { "BackupStartDate", start.ToString("o") }, { "BackupFinishDate", DateTime.Now.ToString("o") },
                { "DataLogical", (string)files.Rows[0][0] }, { "DataPhysical", (string)files.Rows[0][2] },
                { "LogLogical", (string)files.Rows[1][0] }, { "LogPhysical", (string)files.Rows[1][2] }
            };
            byte[] text = Encoding.UTF8.GetBytes(string.Join("\n", header.Select(h => h.Key + "=" + h.Value.Replace("\n", " "))));
            using (FileStream stream = new FileStream(device, init ? FileMode.Create : FileMode.Append))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Magic);
                writer.Write(text.Length);
                writer.Write(text);
                writer.Write((long)data.Length);
                writer.Write(data);
            }
            Progress(stats, reply, instance.Name);
            int pages = data.Length / 8192 + 1;
            reply.Info(4035, "Processed " + pages + " pages for database '" + database + "', file '" + header["DataLogical"] + "' on file " + position + ".", instance.Name);
            // The time and rate in this message are fixed text, whereas SQL Server reports the
            // measured duration and throughput.
            reply.Info(3014, "BACKUP DATABASE successfully processed " + pages + " pages in 0.010 seconds (1.000 MB/sec).", instance.Name);
        }

        static List<Tuple<Dictionary<string, string>, long>> ReadSets(string device)
        {
            if (!File.Exists(device))
                throw new SqlError(3201, "Cannot open backup device '" + device + "'. Operating system error 2(The system cannot find the file specified.).");
            List<Tuple<Dictionary<string, string>, long>> sets = new List<Tuple<Dictionary<string, string>, long>>();
            using (FileStream stream = File.OpenRead(device))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                while (stream.Position < stream.Length)
                {
                    if (reader.ReadString() != Magic)
                        throw new SqlError(3241, "The media family on device '" + device + "' is incorrectly formed. SQL Server cannot process this media family.");
                    string text = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                    Dictionary<string, string> header = text.Split('\n').ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
                    long length = reader.ReadInt64();
                    sets.Add(Tuple.Create(header, stream.Position));
                    stream.Seek(length, SeekOrigin.Current);
                }
            }
            return sets;
        }

        static Tuple<Dictionary<string, string>, long> Set(string device, int position)
        {
            List<Tuple<Dictionary<string, string>, long>> sets = ReadSets(device);
            if (position < 1 || position > sets.Count)
                throw new SqlError(3206, "No entry in sysdevices for backup device '" + device + "' file " + position + ".");
            return sets[position - 1];
        }

        /// <summary>
        /// These are a subset of SQL Server's RESTORE HEADERONLY columns; the real result set has
        /// many more.
        /// </summary>
        static readonly string[] HeaderColumns =
        {
            "BackupName", "BackupDescription", "BackupType", "ExpirationDate", "Compressed", "Position", "DeviceType", "UserName",
            "ServerName", "DatabaseName", "DatabaseVersion", "DatabaseCreationDate", "BackupSize", "FirstLSN", "LastLSN",
            "CheckpointLSN", "DatabaseBackupLSN", "BackupStartDate", "BackupFinishDate", "SortOrder", "CodePage",
            "UnicodeLocaleId", "UnicodeComparisonStyle", "CompatibilityLevel", "SoftwareVendorId", "SoftwareVersionMajor",
            "SoftwareVersionMinor", "SoftwareVersionBuild", "MachineName"
        };

        static object[] Header(Dictionary<string, string> set)
        {
            DateTime start = DateTime.Parse(set["BackupStartDate"], null, System.Globalization.DateTimeStyles.RoundtripKind);
            DateTime finish = DateTime.Parse(set["BackupFinishDate"], null, System.Globalization.DateTimeStyles.RoundtripKind);
            long position = long.Parse(set["Position"]);
            // LSNs here are made from the position (position 2 gives first 2000, last 2001 and
            // checkpoint 2000), and most other columns are fixed values, unlike SQL Server, which
            // reads them from the backup.
            return new object[]
            {
                set["BackupName"], DBNull.Value, 1L, DBNull.Value, 0L, position, 2L, set["UserName"],
                set["ServerName"], set["DatabaseName"], long.Parse(set["DatabaseVersion"]), start, long.Parse(set["BackupSize"]), position * 1000, position * 1000 + 1,
                position * 1000, 0L, start, finish, 52L, 0L,
                1033L, 196609L, 150L, 4608L, 15L,
                0L, 2000L, set["ServerName"]
            };
        }

        static void Restore(Instance instance, Session session, string database, string device, int position, List<Tuple<string, string>> moves, bool replace, List<string> stats, TokenWriter reply)
        {
            Tuple<Dictionary<string, string>, long> set = Set(device, position);
            Dictionary<string, string> header = set.Item1;
            string existing = instance.Find(database);
            if (existing != null && !replace)
            {
                if (!existing.Equals(header["DatabaseName"], StringComparison.OrdinalIgnoreCase))
                    throw new SqlError(3154, "The backup set holds a backup of a database other than the existing '" + existing + "' database.");
                // Any existing database of the same name restored without REPLACE gives 3159 here,
                // while SQL Server asks for the tail of the log only under the full or bulk-logged
                // recovery model.
                throw new SqlError(3159, "The tail of the log for the database \"" + existing + "\" has not been backed up. Use BACKUP LOG WITH NORECOVERY to backup the log if it contains work you do not want to lose. Use the WITH REPLACE or the WITH STOPAT clause of the RESTORE statement to just overwrite the contents of the log.");
            }
            // Only the caller's own session is checked for use of the database, while SQL Server
            // refuses exclusive access if any connection uses it.
            if (existing != null && existing.Equals(session.Database, StringComparison.OrdinalIgnoreCase))
                throw new SqlError(3101, "Exclusive access could not be obtained because the database is in use.");
            foreach (Tuple<string, string> move in moves)
            {
                if (!move.Item1.Equals(header["DataLogical"], StringComparison.OrdinalIgnoreCase) && !move.Item1.Equals(header["LogLogical"], StringComparison.OrdinalIgnoreCase))
                    throw new SqlError(3234, "Logical file '" + move.Item1 + "' is not part of database '" + header["DatabaseName"] + "'. Use RESTORE FILELISTONLY to list the logical file names.");
            }
            DataTable current = existing == null ? null : instance.Files(existing);
            Func<string, int, string> target = (logical, type) =>
                moves.Where(m => m.Item1.Equals(logical, StringComparison.OrdinalIgnoreCase)).Select(m => m.Item2).FirstOrDefault()
                ?? (current != null ? (string)current.Rows[type][2] : Instance.LocalPath(header[type == 0 ? "DataPhysical" : "LogPhysical"]));
            string data = target(header["DataLogical"], 0), log = target(header["LogLogical"], 1);
            if (existing != null)
                instance.Unregister(existing);
            using (FileStream stream = File.OpenRead(device))
            using (FileStream output = File.Create(data))
            {
                stream.Seek(set.Item2, SeekOrigin.Begin);
                byte[] buffer = new byte[81920];
                for (long left = long.Parse(header["BackupSize"]); left > 0;)
                {
                    int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                    output.Write(buffer, 0, read);
                    left -= read;
                }
            }
            // The log file is always written empty instead of being restored from the backup as
            // SQL Server does.
            File.WriteAllBytes(log, new byte[0]);
            Instance.WriteInfo(data, database, header["DataLogical"], header["LogLogical"]);
            instance.Register(database, header["DataLogical"], data, header["LogLogical"], log);
            Progress(stats, reply, instance.Name);
            int pages = int.Parse(header["BackupSize"]) / 8192 + 1;
            reply.Info(4035, "Processed " + pages + " pages for database '" + database + "', file '" + header["DataLogical"] + "' on file " + position + ".", instance.Name);
            reply.Info(3014, "RESTORE DATABASE successfully processed " + pages + " pages in 0.020 seconds (1.000 MB/sec).", instance.Name);
        }
    }
}
