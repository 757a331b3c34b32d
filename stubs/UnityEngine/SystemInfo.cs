// Stand-in for the Unity engine: SystemInfo, read from the machine that runs the game. There is
// no graphics device here.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public static class SystemInfo
    {
        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        // A hex digest of the machine id (or, without one, of the machine name): the same on
        // every run on this machine.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = ReadFirstLine("/etc/machine-id") ?? Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }

        public static string deviceModel
        {
            get { return ReadFirstLine("/sys/class/dmi/id/product_name") ?? RuntimeInformation.OSArchitecture.ToString(); }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }

        // In megabytes.
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        static string ReadFirstLine(string path)
        {
            try
            {
                string line = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
                return line.Length > 0 ? line : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
