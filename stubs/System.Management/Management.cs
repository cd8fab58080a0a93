// STAND-IN: WMI (System.Management), which Mono does not implement. Only what the connector's
// Utilities calls: ManagementClass(string), GetInstances(), the collection of ManagementObject and
// ManagementObject[string]. It answers the four hardware classes that the code queries with what
// Linux exposes (/sys/block, /sys/class/dmi/id, /proc/cpuinfo); a property that Linux does not
// expose is absent, and reads as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        internal ManagementObject Set(string name, object value)
        {
            if (null != value)
                m_Properties[name] = value;
            return this;
        }

        public object this[string propertyName]
        {
            get { return m_Properties.TryGetValue(propertyName, out object value) ? value : null; }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> m_Objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            m_Objects = objects.ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return m_Objects.GetEnumerator();
        }
    }

    public class ManagementClass
    {
        private readonly string m_Path;

        public ManagementClass(string path)
        {
            m_Path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            switch (m_Path)
            {
                case "Win32_DiskDrive":
                    return new ManagementObjectCollection(DiskDrives());
                case "Win32_BaseBoard":
                    return new ManagementObjectCollection(new[] { new ManagementObject().Set("Manufacturer", Read("/sys/class/dmi/id/board_vendor")).Set("SerialNumber", Read("/sys/class/dmi/id/board_serial")) });
                case "Win32_Processor":
                    return new ManagementObjectCollection(Processors());
                case "Win32_BIOS":
                    return new ManagementObjectCollection(new[] { new ManagementObject().Set("Manufacturer", Read("/sys/class/dmi/id/bios_vendor")).Set("SerialNumber", Read("/sys/class/dmi/id/product_serial")) });
            }
            throw new NotSupportedException("Not a class of this stand-in: " + m_Path);
        }

        /// <summary>The trimmed text of a file, or null where it is missing, unreadable or empty.</summary>
        private static string Read(string file)
        {
            try
            {
                string text = File.ReadAllText(file).Trim();
                return 0 == text.Length ? null : text;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Each block device backed by hardware (it has a device link), in name order.</summary>
        private static IEnumerable<ManagementObject> DiskDrives()
        {
            if (!Directory.Exists("/sys/block"))
                yield break;
            foreach (string disk in Directory.GetDirectories("/sys/block").Where(disk => Directory.Exists(Path.Combine(disk, "device"))).OrderBy(disk => disk, StringComparer.Ordinal))
            {
                yield return new ManagementObject()
                    .Set("Name", "/dev/" + Path.GetFileName(disk))
                    .Set("MediaType", "1" == Read(Path.Combine(disk, "removable")) ? "Removable Media" : "Fixed hard disk media")
                    .Set("Partitions", Directory.GetDirectories(disk).Count(partition => File.Exists(Path.Combine(partition, "partition"))))
                    .Set("SerialNumber", Read(Path.Combine(disk, "serial")) ?? Read(Path.Combine(disk, "device", "serial")));
            }
        }

        /// <summary>One processor a physical package of /proc/cpuinfo, with its model name.</summary>
        private static IEnumerable<ManagementObject> Processors()
        {
            var packages = new Dictionary<string, string>();
            string package = "0", name = null;
            foreach (string line in (File.Exists("/proc/cpuinfo") ? File.ReadAllLines("/proc/cpuinfo") : new string[0]).Concat(new[] { string.Empty }))
            {
                int colon = line.IndexOf(':');
                string key = colon < 0 ? string.Empty : line.Substring(0, colon).Trim(), value = colon < 0 ? null : line.Substring(colon + 1).Trim();
                if ("physical id" == key)
                    package = value;
                else if ("model name" == key)
                    name = value;
                else if (0 == line.Trim().Length && !packages.ContainsKey(package))
                    packages[package] = name;
            }
            return packages.Values.Select(model => new ManagementObject().Set("Name", model));
        }
    }
}
