// Stand-in for the Unity engine: UnityEngine.SystemInfo, read from the machine this runs on. There is no graphics device.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Unlike Unity, the identifier is a random GUID kept in DeviceId.txt under
                // Application.DataFolder. If that file is missing or blank after trimming, a new
                // GUID is made and written back, so each call then returns the same value until
                // the file changes.
                var path = Path.Combine(Application.DataFolder, "DeviceId.txt");
                if (File.Exists(path))
                {
                    var stored = File.ReadAllText(path).Trim();
                    if (stored.Length > 0)
                        return stored;
                }
                var id = Guid.NewGuid().ToString("N");
                File.WriteAllText(path, id);
                return id;
            }
        }

        public static string deviceModel
        {
            get
            {
                var model = ReadFirstLine("/sys/class/dmi/id/product_name");
                return string.IsNullOrWhiteSpace(model) ? RuntimeInformation.OSArchitecture + " PC" : model.Trim();
            }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string processorType
        {
            get
            {
                if (File.Exists("/proc/cpuinfo"))
                {
                    var line = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name", StringComparison.Ordinal));
                    if (line != null)
                        return line.Substring(line.IndexOf(':') + 1).Trim();
                }
                return RuntimeInformation.ProcessArchitecture.ToString();
            }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static string graphicsDeviceName
        {
            get { return "None"; }
        }

        public static int graphicsDeviceID
        {
            get { return 0; }
        }

        public static int graphicsDeviceVendorID
        {
            get { return 0; }
        }

        private static string ReadFirstLine(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadLines(path).FirstOrDefault() : null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
