// Stand-in for System.Management (WMI), which throws NotImplementedException under Mono. It answers
// "select * from Win32_OperatingSystem" with what this machine says of itself; what it cannot know
// it leaves null, as WMI does. Any other query answers no object.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// An unknown property gives null in this stub, whereas System.Management throws a
        /// ManagementException.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                return properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        /// <summary>
        /// Returns an array, where System.Management returns a ManagementObjectCollection.
        /// </summary>
        public ManagementObject[] Get()
        {
            if (!query.Trim().Equals("select * from Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
                return new ManagementObject[0];

            Dictionary<string, string> meminfo = ReadPairs("/proc/meminfo", ':');
            Dictionary<string, string> osRelease = ReadPairs("/etc/os-release", '=');
            Dictionary<string, object> os = new Dictionary<string, object>();
            os["Caption"] = osRelease.ContainsKey("PRETTY_NAME") ? osRelease["PRETTY_NAME"].Trim('"') : null;
            os["Version"] = File.Exists("/proc/sys/kernel/osrelease") ? File.ReadAllText("/proc/sys/kernel/osrelease").Trim() : null;
            os["OSArchitecture"] = Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
            os["FreePhysicalMemory"] = Kilobytes(meminfo, "MemFree");
            os["FreeVirtualMemory"] = Kilobytes(meminfo, "MemFree") + Kilobytes(meminfo, "SwapFree");
            os["NumberOfProcesses"] = (uint)Directory.GetDirectories("/proc").Count(d => Path.GetFileName(d).All(char.IsDigit));
            return new[] { new ManagementObject(os) };
        }

        private static ulong? Kilobytes(Dictionary<string, string> meminfo, string key)
        {
            // /proc/meminfo gives "MemFree:  123456 kB".
            string value;
            return meminfo.TryGetValue(key, out value) ? ulong.Parse(value.Replace("kB", "").Trim()) : (ulong?)null;
        }

        private static Dictionary<string, string> ReadPairs(string path, char separator)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int i = line.IndexOf(separator);
                    if (i > 0)
                        pairs[line.Substring(0, i)] = line.Substring(i + 1).Trim();
                }
            }
            return pairs;
        }
    }
}
