// Stand-in for WMI's System.Management off Windows (Mono's throws NotImplementedException): the
// "SELECT * from Win32_Printer" query of SettingsS and SettingsForm answered from the printers that
// the print system knows (PrinterSettings.InstalledPrinters), with the properties they read.
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var list = new List<ManagementObject>();
            // Any WHERE clause is ignored and every installed printer is returned, where WMI
            // filters by the WQL query.
            if (query.IndexOf("Win32_Printer", StringComparison.OrdinalIgnoreCase) < 0)
                throw new ManagementException("Not supported off Windows: " + query);
            foreach (string name in PrinterSettings.InstalledPrinters)
                list.Add(new ManagementObject(new Dictionary<string, object> { { "Name", name } }));
            return new ManagementObjectCollection(list);
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator<ManagementObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object GetPropertyValue(string propertyName)
        {
            if (!properties.TryGetValue(propertyName, out object value))
                throw new ManagementException("Not found: " + propertyName);
            return value;
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }
}
