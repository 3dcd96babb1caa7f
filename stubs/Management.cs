// Stand-in for System.Management (WMI), which Mono does not implement. It answers the printer
// query "SELECT * from Win32_Printer WHERE Name LIKE '...'" from CUPS: DeviceID is the queue name,
// PortName the device URI (lpstat -v), DriverName the printer-make-and-model (lpoptions -p).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;

        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        /// <summary>
        /// Real System.Management runs any WQL query. This stub accepts only this one Win32_Printer
        /// Name LIKE form and throws ManagementException for any other query. It also fills only
        /// DeviceID, PortName and DriverName, so reading any other Win32_Printer property throws.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            var match = Regex.Match(query, @"^SELECT \* from Win32_Printer WHERE Name LIKE '((?:[^'\\]|\\.)*)'$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new ManagementException("Nicht unterstützte Abfrage: " + query);
            }
            // WQL literal: backslash escapes; LIKE: % any run, _ one character.
            string pattern = Regex.Replace(match.Groups[1].Value, @"\\(.)", "$1");
            // Real WQL LIKE also supports [ ] character sets. This stub escapes brackets and
            // matches them as literal characters.
            var like = new Regex("^" + string.Concat(Array.ConvertAll(pattern.ToCharArray(),
                c => c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString()))) + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            var result = new List<ManagementObject>();
            foreach (Match device in Regex.Matches(Run("lpstat", "-v"), @"^device for (.+?): (.*)$", RegexOptions.Multiline))
            {
                string name = device.Groups[1].Value;
                if (!like.IsMatch(name))
                {
                    continue;
                }
                var model = Regex.Match(Run("lpoptions", "-p \"" + name + "\""), @"printer-make-and-model='?((?:[^'\\]|\\.)*)'?");
                var properties = new PropertyDataCollection();
                properties.Add("DeviceID", name);
                properties.Add("PortName", device.Groups[2].Value.Trim());
                properties.Add("DriverName", Regex.Replace(model.Groups[1].Value, @"\\(.)", "$1"));
                result.Add(new ManagementObject(properties));
            }
            return new ManagementObjectCollection(result);
        }

        private static string Run(string command, string arguments)
        {
            var info = new ProcessStartInfo(command, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["LC_ALL"] = "C";
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new ManagementException(command + " " + arguments + ": " + process.StandardError.ReadToEnd());
                }
                return output;
            }
        }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator() => objects.GetEnumerator();

        public void Dispose() { }
    }

    public class ManagementObject
    {
        internal ManagementObject(PropertyDataCollection properties)
        {
            Properties = properties;
        }

        public PropertyDataCollection Properties { get; }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> data = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        internal void Add(string name, object value) => data[name] = new PropertyData(value);

        public PropertyData this[string name]
        {
            get
            {
                if (!data.TryGetValue(name, out var value))
                {
                    throw new ManagementException("Nicht gefunden: " + name);
                }
                return value;
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }
}
