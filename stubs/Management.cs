// Stand-in for System.Management off Windows, where there is no WMI service: the instances come from the text file
// named by the environment variable WMI_REPOSITORY. A line "[ClassName]" starts an instance of that class; each
// following "Name=Value" line is one of its properties, a uint when the value is digits only, else a string.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.Management
{
    public sealed class ManagementClass : IDisposable
    {
        private readonly string className;

        /// <summary>
        /// The whole path is taken as the class name and compared verbatim to the bracketed names
        /// in the file. System.Management instead parses a path into namespace and class, so a path
        /// carrying a namespace prefix matches nothing here.
        /// </summary>
        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> instances = new List<ManagementObject>();
            string repository = Environment.GetEnvironmentVariable("WMI_REPOSITORY");

            if (!File.Exists(repository))
                return new ManagementObjectCollection(instances);

            ManagementObject current = null;

            foreach (string line in File.ReadAllLines(repository))
            {
                int separator = line.IndexOf('=');

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2) == className ? new ManagementObject() : null;

                    if (current != null)
                        instances.Add(current);
                }
                else if (current != null && separator > 0)
                {
                    string text = line.Substring(separator + 1);
                    uint number;
                    object value = uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out number)
                        ? (object)number
                        : text;
                    current.Properties.Add(new PropertyData { Name = line.Remove(separator), Value = value });
                }
            }

            return new ManagementObjectCollection(instances);
        }

        // The instances are plain objects here: there is nothing to release.
        public void Dispose()
        {
        }
    }

    public sealed class ManagementObjectCollection : IDisposable
    {
        private readonly List<ManagementObject> instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            this.instances = instances;
        }

        public int Count
        {
            get { return instances.Count; }
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(instances);
        }

        public void Dispose()
        {
        }

        public sealed class ManagementObjectEnumerator : IDisposable
        {
            private readonly List<ManagementObject> instances;
            private int index = -1;

            internal ManagementObjectEnumerator(List<ManagementObject> instances)
            {
                this.instances = instances;
            }

            public ManagementObject Current
            {
                get { return instances[index]; }
            }

            public bool MoveNext()
            {
                index++;
                return index < instances.Count;
            }

            public void Reset()
            {
                index = -1;
            }

            public void Dispose()
            {
            }
        }
    }

    public sealed class ManagementObject
    {
        public readonly List<PropertyData> Properties = new List<PropertyData>();

        /// <summary>
        /// An unknown property name gives null in this stub, unlike System.Management, which throws
        /// a ManagementException.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                PropertyData property = Properties.Find(p => p.Name == propertyName);
                return property == null ? null : property.Value;
            }
        }
    }

    public sealed class PropertyData
    {
        public string Name;
        public object Value;
    }
}
