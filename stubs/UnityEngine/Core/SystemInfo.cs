// Engine stand-in: UnityEngine.SystemInfo from what .NET knows of the machine; no graphics device.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        public static string deviceModel
        {
            // Gives the OS architecture name here; Unity gives the device's model.
            get { return RuntimeInformation.OSArchitecture.ToString(); }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static int processorFrequency
        {
            // Always 0 here; Unity reports the processor frequency in MHz.
            get { return 0; }
        }

        public static string processorType
        {
            get { return RuntimeInformation.ProcessArchitecture.ToString(); }
        }

        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "NULL 1.0 [1.0]"; }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }

        public static bool supportsImageEffects
        {
            get { return false; }
        }
    }
}
