/*
 * Runs SqlServer.exe under mono on a port the OS picks, with its own data and backup folders under
 * one temp folder, and points the program's CloudBaglanti setting at it. Query opens a new
 * connection for each call and binds values by position, and Execute and the setup helpers all go
 * through it on master. GeneralDefinitions and Licence build the ORKAGENELTANIM tables, licence
 * files and registry value a test needs. Connect and Open drive the main window's connection box.
 * Dispose clears connection pools before stopping the process and deleting the folder.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GalriRo.Tests
{
    /// <summary>
    /// The SQL Server stand-in (stubs/SqlServer) on a free port with its own folders, for one test.
    /// The program's cloud connection, as the tests' App.config sets it, is pointed at its port.
    /// </summary>
    public sealed class SqlStandIn : IDisposable
    {
        public const string Login = "sa", Password = "Stand-in.Pw1";
        /// <summary>
        /// All three folders sit under one fresh temp folder, so Dispose removes them with a single
        /// recursive delete.
        /// </summary>
        public readonly string Folder, DataFolder, BackupFolder;
        public readonly int Port;
        private readonly Process process;

        public SqlStandIn()
        {
            Folder = Path.Combine(Path.GetTempPath(), "galriro-" + Guid.NewGuid().ToString("N"));
            DataFolder = Path.Combine(Folder, "data");
            BackupFolder = Path.Combine(Folder, "backup");
            string folder = Path.GetDirectoryName(typeof(SqlStandIn).Assembly.Location);
            // Port 0 lets the OS choose a free port, and the process reports it in its first
            // output line.
            process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --port 0 --data \"{1}\" --backup \"{2}\" --login {3} --password {4} --name STANDIN --init \"{5}\"",
                Path.Combine(folder, "SqlServer.exe"), DataFolder, BackupFolder, Login, Password, Path.Combine(folder, "cloud.sql")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Reading this line also makes the constructor wait until the server has printed its
            // address.
            string line = process.StandardOutput.ReadLine();
            // The port is taken from the text after the last comma: a line ending in ",51433"
            // gives 51433.
            Port = int.Parse(line.Substring(line.LastIndexOf(',') + 1));
            // The settings object is reached by reflection, through the static Default property of
            // GalriRo.Properties.Settings in the program's assembly.
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(FrmVeriTabanı).Assembly.GetType("GalriRo.Properties.Settings").GetProperty("Default").GetValue(null);
            // Only DataSource is replaced, so the login and other keys already in CloudBaglanti
            // stay as they were.
            settings["CloudBaglanti"] = new SqlConnectionStringBuilder((string)settings["CloudBaglanti"]) { DataSource = Server }.ConnectionString;
        }

        /// <summary>
        /// Uses the "host,port" form that SqlClient accepts as a data source.
        /// </summary>
        public string Server { get { return "127.0.0.1," + Port; } }

        public string ConnectionString(string database)
        {
            // MultipleActiveResultSets is turned on, so one connection can keep more than one
            // reader open.
            return new SqlConnectionStringBuilder { DataSource = Server, InitialCatalog = database, UserID = Login, Password = Password, MultipleActiveResultSets = true }.ConnectionString;
        }

        public DataTable Query(string database, string sql, params object[] values)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString(database)))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                // Values are bound by position, so a statement refers to them as @p0, @p1 and so
                // on; a value with no matching name in the SQL is never used.
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                connection.Open();
                DataTable table = new DataTable();
                // The whole result is loaded before the connection is disposed, so the returned
                // table stays usable afterwards; a statement with no result set gives an empty
                // table.
                using (SqlDataReader reader = command.ExecuteReader())
                    table.Load(reader);
                return table;
            }
        }

        public void Execute(string sql, params object[] values)
        {
            // Runs on master and discards the table, so statements must name their database in
            // full, as GeneralDefinitions does.
            Query("master", sql, values);
        }

        /// <summary>Names of the online databases, as sys.databases lists them.</summary>
        public string Databases()
        {
            // Gives the names sorted and comma-joined, without master and BULUT, or an empty
            // string if there are none.
            return string.Join(",", Query("master", "SELECT name FROM sys.databases WHERE name NOT IN ('master', 'BULUT') ORDER BY name").Rows.Cast<DataRow>().Select(r => r[0]));
        }

        /// <summary>ORKAGENELTANIM with the company list and the terminal whose folder leads to the licence.</summary>
        public void GeneralDefinitions(string terminalFolder, params string[] companies)
        {
            // Fails if ORKAGENELTANIM already exists, so this runs at most once for each instance.
            Execute("CREATE DATABASE ORKAGENELTANIM");
            Execute("CREATE TABLE ORKAGENELTANIM.dbo.GNL_FIRMATANIM (veritabaniadi nvarchar(50), unvan1 nvarchar(50), unvan2 nvarchar(50), soyadi nvarchar(50), konum int, subetanimi int)");
            Execute("CREATE TABLE ORKAGENELTANIM.dbo.GNL_TERMINALTANIM (terminalno nvarchar(10), lookupdizin nvarchar(200))");
            // A null folder is stored as an empty string.
            Execute("INSERT INTO ORKAGENELTANIM.dbo.GNL_TERMINALTANIM VALUES (@p0, @p1)", "001", terminalFolder ?? "");
            // Companies are read in pairs of database name and first title; an odd last entry is
            // ignored, so three entries give one row.
            for (int i = 0; i + 1 < companies.Length; i += 2)
                Execute("INSERT INTO ORKAGENELTANIM.dbo.GNL_FIRMATANIM VALUES (@p0, @p1, '', '', 0, 0)", companies[i], companies[i + 1]);
        }

        /// <summary>GeneralDefinitions whose terminal 001 leads to a licence folder with LISANS.INF
        /// (licence 4711, ACME YAZILIM), and the set number 001 in the registry.</summary>
        public void Licence(params string[] companies)
        {
            string ralvaro = Path.Combine(Folder, "Ralvaro");
            Directory.CreateDirectory(Path.Combine(ralvaro, "Tanimlar", "Set"));
            Directory.CreateDirectory(Path.Combine(ralvaro, "Lisans"));
            // Written in code page 1254 with CRLF line ends.
            File.WriteAllText(Path.Combine(ralvaro, "Lisans", "LISANS.INF"), "[LISANS]\r\nSURUM=1\r\nLNO: 4711\r\nUNVAN=ACME YAZILIM\r\n", System.Text.Encoding.GetEncoding(1254));
            // The folder is passed with backslashes, in the form the program reads from
            // lookupdizin.
            GeneralDefinitions(ralvaro + @"\Tanimlar\Set", companies);
            // Sets the machine-wide RALVARO environment value to the set number 001.
            using (Microsoft.Win32.RegistryKey environment = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment"))
                environment.SetValue("RALVARO", "001");
        }

        /// <summary>Connects the main window to this server as a user would: the connection box, then Bağlan.</summary>
        public void Connect(FrmVeriTabanı form, string password = Password)
        {
            Ui.Field<TextBox>(form, "txtRalvaroSqlSunucuAdi").Text = Server;
            Ui.Field<TextBox>(form, "txtRalvaroSqlVeriTabani").Text = "master";
            Ui.Field<TextBox>(form, "txtRalvaroSqlKullaniciAdi").Text = Login;
            Ui.Field<TextBox>(form, "txtRalvaroSqlSifre").Text = password;
            // The click goes through Ui, as a user's click would, so any messages the window shows
            // are recorded in Ui.Messages.
            Ui.Click(form, "btnBaglan");
        }

        /// <summary>The main window, connected to this server, on the given tab.</summary>
        public FrmVeriTabanı Open(string tab)
        {
            FrmVeriTabanı form = Ui.MainForm();
            Connect(form);
            TabControl tabs = Ui.Field<TabControl>(form, "tabSecenekler");
            // The tab is looked up by its key, the TabPage name, not by its caption.
            tabs.SelectedTab = tabs.TabPages[tab];
            Ui.Pump();
            // Cleared so later assertions see only messages raised after the connection and tab
            // change.
            Ui.Messages.Clear();
            return form;
        }

        public void Dispose()
        {
            // Pooled connections are closed first, so none stay open against a process that is
            // about to be killed.
            SqlConnection.ClearAllPools();
            // Kill is skipped if the process has already ended, because killing an exited process
            // throws.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }
}
