// Stand-in for the framework's System.Management: Mono's ManagementObjectSearcher.Get() throws
// NotImplementedException, as there is no WMI here. It answers the two classes the program asks
// for from this machine: Win32_ComputerSystem (TotalPhysicalMemory, from /proc/meminfo) and
// Win32_VideoController (name and AdapterRAM of each display adapter under /sys/class/drm; a
// machine without one answers none).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string className;

        public ManagementObjectSearcher(string queryString)
        {
            // Only the class name after FROM is kept: a select list or WHERE clause is ignored, so
            // Get returns every property the stub makes for each object, whereas System.Management
            // runs the whole WQL query.
            className = Regex.Match(queryString, @"\bfrom\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        public ManagementObjectCollection Get()
        {
            List<ManagementObject> objects = new List<ManagementObject>();
            if (className.Equals("Win32_ComputerSystem", StringComparison.OrdinalIgnoreCase))
            {
                string memTotal = File.ReadLines("/proc/meminfo").First(line => line.StartsWith("MemTotal:"));
                ulong kilobytes = ulong.Parse(Regex.Match(memTotal, @"\d+").Value);
                objects.Add(new ManagementObject { { "TotalPhysicalMemory", kilobytes * 1024 }, { "Name", Environment.MachineName } });
            }
            else if (className.Equals("Win32_VideoController", StringComparison.OrdinalIgnoreCase) && Directory.Exists("/sys/class/drm"))
            {
                foreach (string card in Directory.GetDirectories("/sys/class/drm").Where(d => Regex.IsMatch(Path.GetFileName(d), @"^card\d+$")).OrderBy(d => d))
                {
                    string uevent = Path.Combine(card, "device", "uevent");
                    string driver = File.Exists(uevent) ? File.ReadLines(uevent).Where(l => l.StartsWith("DRIVER=")).Select(l => l.Substring(7)).FirstOrDefault() : null;
                    string vram = Path.Combine(card, "device", "mem_info_vram_total");
                    uint adapterRam = File.Exists(vram) ? (uint)Math.Min(uint.MaxValue, ulong.Parse(File.ReadAllText(vram).Trim())) : 0;
                    objects.Add(new ManagementObject { { "Name", driver ?? Path.GetFileName(card) }, { "AdapterRAM", adapterRam } });
                }
            }
            return new ManagementObjectCollection(objects);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count { get { return objects.Count; } }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    /// <summary>A WMI object's properties; their names ignore case, as WMI's do.</summary>
    public class ManagementObject : IEnumerable
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            // A missing property throws KeyNotFoundException here; System.Management throws
            // ManagementException.
            get { return properties[propertyName]; }
        }

        internal void Add(string name, object value)
        {
            properties.Add(name, value);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return properties.GetEnumerator();
        }
    }
}
