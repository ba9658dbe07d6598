// Stand-in for the scheduled-backup Windows service (ORKADBSERVICE.exe) that the program's
// YEDEKPLANI tab installs: a plain ServiceBase program with its installer. On start it reads
// Configuration.ini and Connection.ini beside it, then runs until it is stopped; it takes no
// backups of its own.
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;

namespace OrkaDbService
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new BackupService());
        }
    }

    class BackupService : ServiceBase
    {
        public BackupService()
        {
            ServiceName = "ORKADBSERVICE";
        }

        protected override void OnStart(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string[] plan = File.ReadAllLines(Path.Combine(folder, "Configuration.ini"));
            string[] connection = File.ReadAllLines(Path.Combine(folder, "Connection.ini"));
            Console.WriteLine("ORKADBSERVICE started: plan at " + plan[0] + " on " + connection[0]);
        }
    }

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = "ORKADBSERVICE", DisplayName = "ORKADBSERVICE", StartType = ServiceStartMode.Automatic });
        }
    }
}
