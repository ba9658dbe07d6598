// Stand-in for SQL Server Management Objects (SMO). The real SMO package rests on
// Microsoft.Data.SqlClient, whose .NET Framework build needs a Windows-only native library, so it
// cannot connect under Mono. Only the members the program calls are here; each sends the same
// T-SQL that SMO sends, over System.Data.SqlClient on its own connection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private readonly string connectionString;

        public ServerConnection(string serverInstance, string userName, string password)
        {
            connectionString = new SqlConnectionStringBuilder
            {
                DataSource = serverInstance,
                InitialCatalog = "master",
                UserID = userName,
                Password = password
            }.ConnectionString;
        }

        internal DataTable ExecuteWithResults(string sql, string parameterValue = null)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                if (parameterValue != null)
                    command.Parameters.AddWithValue("@Yol", parameterValue);
                connection.Open();
                DataTable table = new DataTable();
                using (SqlDataReader reader = command.ExecuteReader())
                    table.Load(reader);
                return table;
            }
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    public enum AttachOptions { None }
    public enum DeviceType { File }
    public enum RestoreActionType { Database }

    public class Database
    {
        public string Name { get; internal set; }
    }

    public class DatabaseCollection : IEnumerable
    {
        private readonly ServerConnection connection;
        private List<Database> databases;

        internal DatabaseCollection(ServerConnection connection)
        {
            this.connection = connection;
        }

        // As in SMO, the list is read once and kept until Refresh.
        public void Refresh()
        {
            databases = connection.ExecuteWithResults("SELECT name FROM sys.databases").Rows
                .Cast<DataRow>().Select(row => new Database { Name = row[0].ToString() }).ToList();
        }

        public IEnumerator GetEnumerator()
        {
            if (databases == null)
                Refresh();
            return databases.GetEnumerator();
        }
    }

    public class Server
    {
        internal readonly ServerConnection Connection;

        public Server(ServerConnection serverConnection)
        {
            Connection = serverConnection;
            Databases = new DatabaseCollection(serverConnection);
        }

        public DatabaseCollection Databases { get; }

        public void AttachDatabase(string name, StringCollection files, AttachOptions attachOptions)
        {
            string fileList = string.Join(", ", files.Cast<string>().Select(file => "(FILENAME = N'" + file.Replace("'", "''") + "')"));
            Connection.ExecuteWithResults("CREATE DATABASE [" + name.Replace("]", "]]") + "] ON " + fileList + " FOR ATTACH");
        }

        // One row a property of the primary file: "Database name", "Database version", "Collation".
        public DataTable DetachedDatabaseInfo(string mdfName)
        {
            DataTable info = Connection.ExecuteWithResults("DBCC CHECKPRIMARYFILE (@Yol, 2)", mdfName);
            info.Columns[0].ColumnName = "Property";
            info.Columns[1].ColumnName = "Value";
            return info;
        }
    }

    public class BackupDeviceItem
    {
        public BackupDeviceItem(string name, DeviceType deviceType)
        {
            Name = name;
            DeviceType = deviceType;
        }

        public string Name { get; }
        public DeviceType DeviceType { get; }
    }

    public class Restore
    {
        public List<BackupDeviceItem> Devices { get; } = new List<BackupDeviceItem>();
        public RestoreActionType Action { get; set; }

        /// <summary>
        /// Here and in ReadFileList only Devices[0] is read and Action is not used, whereas SMO's
        /// Restore reads the backup across every device in Devices.
        /// </summary>
        public DataTable ReadBackupHeader(Server srv)
        {
            return srv.Connection.ExecuteWithResults("RESTORE HEADERONLY FROM DISK = @Yol", Devices[0].Name);
        }

        public DataTable ReadFileList(Server srv)
        {
            return srv.Connection.ExecuteWithResults("RESTORE FILELISTONLY FROM DISK = @Yol", Devices[0].Name);
        }
    }
}
