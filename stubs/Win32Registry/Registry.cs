// Stand-in for Windows' registry: this desk has none, so each hive is a key with no subkeys and no values, and
// a look-up finds nothing, as on a Windows desk where what is looked for was never installed.
using System;
using System.Collections.Generic;

namespace Microsoft.Win32
{
    public static class Registry
    {
        public static readonly RegistryKey LocalMachine = new RegistryKey();
    }

    public sealed class RegistryKey
    {
        readonly Dictionary<string, RegistryKey> m_SubKeys = new Dictionary<string, RegistryKey>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // The key at a backslash-separated path below this one, or null where a part of it is missing.
        public RegistryKey OpenSubKey(string name, bool writable)
        {
            RegistryKey key = this;
            foreach (string part in name.Split('\\', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!key.m_SubKeys.TryGetValue(part, out key))
                    return null;
            }
            return key;
        }

        public object GetValue(string name)
        {
            object value;
            return m_Values.TryGetValue(name, out value) ? value : null;
        }
    }
}
