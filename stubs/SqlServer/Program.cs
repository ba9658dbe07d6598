// Stand-in for a SQL Server instance: a small TDS server on 127.0.0.1 that keeps its databases in
// SQLite files, for the program's own System.Data.SqlClient and the SMO stand-in. No SQL Server
// runs on these machines. While it runs it is the Windows service MSSQLSERVER in the service
// stand-in's registry layout, as SQL Server's setup would register it.
//
//   mono SqlServer.exe --port 1433 --data DIR --backup DIR --login sa --password PASSWORD [--name NAME] [--init FILE]
//
// --port 0 takes a free port; the first line written says which. --init runs the T-SQL batches of
// FILE (separated by GO lines) when the data folder is new.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>
            {
                { "--port", "1433" }, { "--data", "data" }, { "--backup", "backup" }, { "--login", "sa" }, { "--password", "" }, { "--name", Environment.MachineName }, { "--init", null }
            };
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (!options.ContainsKey(args[i]))
                {
                    Console.Error.WriteLine("Unknown option " + args[i]);
                    return 2;
                }
                options[args[i]] = args[i + 1];
            }
            Instance instance = new Instance
            {
                Name = options["--name"],
                Login = options["--login"],
                Password = options["--password"],
                DataFolder = System.IO.Path.GetFullPath(options["--data"]),
                BackupFolder = System.IO.Path.GetFullPath(options["--backup"])
            };
            if (instance.Start() && options["--init"] != null)
            {
                Session session = new Session(instance);
                session.Use("master", null);
                foreach (string batch in Regex.Split(File.ReadAllText(options["--init"]), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    session.ExecuteBatch(batch, new Dictionary<string, object>(), new TokenWriter(), false);
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(options["--port"]));
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            using (RegistryKey service = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MSSQLSERVER"))
            {
                service.SetValue("ServiceName", "MSSQLSERVER");
                service.SetValue("ImagePath", "\"" + Assembly.GetExecutingAssembly().Location + "\" " + string.Join(" ", args));
                service.SetValue("ProcessId", Process.GetCurrentProcess().Id, RegistryValueKind.DWord);
            }
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(() => new TdsConnection(client.GetStream(), instance).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
