// Stand-in for the framework's System.ServiceProcess: the installers that register a service in
// the registry (see ServiceController.cs) and the base of a service program, which runs its
// OnStart and then keeps running until ServiceController.Stop ends its process.
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceStartMode
    {
        Boot = 0,
        System = 1,
        Automatic = 2,
        Manual = 3,
        Disabled = 4
    }

    public enum ServiceAccount
    {
        LocalService = 0,
        NetworkService = 1,
        LocalSystem = 2,
        User = 3
    }

    public class ServiceProcessInstaller : Installer
    {
        public ServiceAccount Account { get; set; }
    }

    public class ServiceInstaller : Installer
    {
        public string ServiceName { get; set; }
        public string DisplayName { get; set; }
        public ServiceStartMode StartType { get; set; } = ServiceStartMode.Manual;

        public override void Install(IDictionary stateSaver)
        {
            string keyName = ServiceController.ServicesKey + "\\" + ServiceName;
            using (RegistryKey existing = Registry.LocalMachine.OpenSubKey(keyName))
            {
                if (existing != null)
                    throw new InvalidOperationException("The specified service " + ServiceName + " already exists.");
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
            {
                key.SetValue("ServiceName", ServiceName);
                key.SetValue("DisplayName", DisplayName ?? ServiceName);
                key.SetValue("ImagePath", "\"" + Context.Parameters["assemblypath"] + "\"");
                key.SetValue("Start", (int)StartType, RegistryValueKind.DWord);
            }
            base.Install(stateSaver);
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            Registry.LocalMachine.DeleteSubKeyTree(ServiceController.ServicesKey + "\\" + ServiceName);
        }
    }

    public class ServiceBase : Component
    {
        public string ServiceName { get; set; }

        protected virtual void OnStart(string[] args)
        {
        }

        protected virtual void OnStop()
        {
        }

        public static void Run(ServiceBase service)
        {
            service.OnStart(new string[0]);
            // OnStop is never called: the thread sleeps until the process is killed, whereas the
            // framework's Run hands the service to the Service Control Manager, which calls OnStop
            // when the service is stopped.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
