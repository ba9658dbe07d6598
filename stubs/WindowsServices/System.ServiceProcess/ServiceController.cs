// Stand-in for the framework's System.ServiceProcess, which Mono ships without a Service Control
// Manager: its ServiceController.GetServices() throws NotImplementedException. As on Windows, the
// service list is the registry, HKLM\SYSTEM\CurrentControlSet\Services\<name> with ImagePath.
// Mono lowercases key names, so each service keeps its own name in the value ServiceName.
// Start runs the image with mono and records the process id; a service is Running while that
// process lives, and Stop ends it.
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController
    {
        internal const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; }

        public static ServiceController[] GetServices()
        {
            List<ServiceController> services = new List<ServiceController>();
            using (RegistryKey servicesKey = Registry.LocalMachine.OpenSubKey(ServicesKey))
            {
                if (servicesKey == null)
                    return services.ToArray();
                foreach (string keyName in servicesKey.GetSubKeyNames())
                {
                    using (RegistryKey key = servicesKey.OpenSubKey(keyName))
                        services.Add(new ServiceController((string)key.GetValue("ServiceName", keyName)));
                }
            }
            return services.ToArray();
        }

        public ServiceControllerStatus Status
        {
            get
            {
                // Read anew on each access and only ever Running or Stopped, with no pending
                // states; the framework's ServiceController caches Status until Refresh is called.
                using (RegistryKey key = OpenKey(false))
                    return RunningProcess(key) != null ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public void Start()
        {
            using (RegistryKey key = OpenKey(true))
            {
                if (RunningProcess(key) != null)
                    throw new InvalidOperationException("An instance of the service " + ServiceName + " is already running.");
                string imagePath = Environment.ExpandEnvironmentVariables((string)key.GetValue("ImagePath"));
                string image = imagePath, arguments = "";
                if (imagePath.StartsWith("\""))
                {
                    int end = imagePath.IndexOf('"', 1);
                    image = imagePath.Substring(1, end - 1);
                    arguments = imagePath.Substring(end + 1);
                }
                Process process = Process.Start(new ProcessStartInfo("mono", "\"" + image + "\"" + arguments) { UseShellExecute = false });
                key.SetValue("ProcessId", process.Id, RegistryValueKind.DWord);
            }
        }

        public void Stop()
        {
            using (RegistryKey key = OpenKey(true))
            {
                Process process = RunningProcess(key);
                if (process == null)
                    throw new InvalidOperationException("The service " + ServiceName + " has not been started.");
                // The process is killed, so OnStop never runs, and the call waits for it to exit;
                // the framework's Stop sends a stop request to the service and returns without
                // waiting.
                process.Kill();
                process.WaitForExit();
                key.DeleteValue("ProcessId");
            }
        }

        private RegistryKey OpenKey(bool writable)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKey + "\\" + ServiceName, writable);
            if (key == null)
                throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
            return key;
        }

        private static Process RunningProcess(RegistryKey key)
        {
            object processId = key.GetValue("ProcessId");
            if (processId == null)
                return null;
            try
            {
                Process process = Process.GetProcessById((int)processId);
                return process.HasExited ? null : process;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
