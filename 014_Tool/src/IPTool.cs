/*
 * Resolves addresses through DNS. LocalIP looks up the machine's own host name, while the two host
 * methods pick the first IPv4 or IPv6 address a name resolves to. Each one catches lookup errors,
 * logs them and returns null.
 */
using System;
using System.Net;

namespace Tool
{
    public static class IPTool
    {
        public static string LocalIP
        {
            get
            {
                try
                {
                    string IP_addr = string.Empty;
                    string hostname = Dns.GetHostName();
                    IPAddress[] ipAdressList = Dns.GetHostEntry(hostname).AddressList;
                    foreach (IPAddress IPA in ipAdressList)
                    {
                        // Address families are compared by name, and "InterNetwork" is the IPv4
                        // family.
                        if (IPA.AddressFamily.ToString() == "InterNetwork")
                        {
                            IP_addr = IPA.ToString();
                        }
                    }
                    return IP_addr;
                }
                catch (Exception excep)
                {
                    string message = string.Format("[IPTool] ex : {0}", excep.ToString());
                    Logger.Error(message, false);
                    return null;
                }
            }
        }

        public static string GetIPV4ByHost(string host)
        {
            try
            {
                string result = null;
                IPAddress[] address = Dns.GetHostAddresses(host);
                // Unlike LocalIP, this loop stops at the first IPv4 address and returns null when
                // there is none.
                for (int i = 0; i < address.Length; i++)
                {
                    if (address[i].AddressFamily.ToString() == "InterNetwork")
                    {
                        result = address[i].ToString();
                        break;
                    }
                }
                return result;
            }
            catch (Exception excep)
            {
                string message = string.Format("[IPTool] [GetIPV4ByHost] Host : {0} ex : {1}", host, excep.ToString());
                Logger.Error(message, false);
                return null;
            }
        }

        public static string GetIPV6ByHost(string host)
        {
            try
            {
                string result = null;
                IPAddress[] address = Dns.GetHostAddresses(host);
                for (int i = 0; i < address.Length; i++)
                {
                    // Null comes back both when the host has no IPv6 address and when resolution
                    // fails, so callers can't tell the two cases apart.
                    if (address[i].AddressFamily.ToString() == "InterNetworkV6")
                    {
                        result = address[i].ToString();
                        break;
                    }
                }
                return result;
            }
            catch (Exception excep)
            {
                string message = string.Format("[IPTool] [GetIPV4ByHost] Host : {0} ex : {1}", host, excep.ToString());
                Logger.Error(message, false);
                return null;
            }
        }
    }
}
