using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace MinoLix.Win32
{
    public static class MachineMac
    {
        /// <summary>
        /// The MAC addresses (12 hex digits) of the working network cards, loopback excepted; the
        /// machine's name when there is none, so the list is never empty.
        /// </summary>
        public static List<string> GetMacByNetworkInterface()
        {
            List<string> macs = new List<string>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback || nic.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }
                string mac = nic.GetPhysicalAddress().ToString();
                if (mac.Length > 0 && mac.Trim('0').Length > 0)
                {
                    macs.Add(mac);
                }
            }
            if (macs.Count == 0)
            {
                macs.Add(System.Environment.MachineName);
            }
            return macs;
        }
    }
}
