/*
 * Parses the file once in the constructor into case-insensitive dictionaries of sections and keys
 * with trimmed values. ReadString and ReadInt only look values up and return the caller's default
 * for anything absent. A missing file yields no sections, so every read returns its default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MinoLix.MessageBox
{
    /// <summary>
    /// An INI file read once: "[section]" lines, "key=value" lines, ";" or "#" comments. Names are
    /// matched without case, as Windows does.
    /// </summary>
    public class IniFile
    {
        private Dictionary<string, Dictionary<string, string>> m_Sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            Dictionary<string, string> section = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    // A repeated section header reopens the same dictionary, so its keys merge
                    // with the earlier ones.
                    if (!m_Sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        m_Sections.Add(name, section);
                    }
                    continue;
                }
                int split = line.IndexOf('=');
                // Keys before the first header are dropped, and so are "=x" and lines without '='.
                // Only the first '=' splits, so "a=b=c" gives key a with value "b=c". A repeated
                // key keeps its last value, and trailing "; note" text stays part of the value.
                if (section != null && split > 0)
                {
                    section[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            Dictionary<string, string> values;
            string value;
            if (section != null && key != null && m_Sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public int ReadInt(string section, string key, int defaultValue)
        {
            int value;
            // The Integer style allows surrounding spaces and a sign but no decimals, so "12.5" or
            // a missing key returns defaultValue.
            return int.TryParse(ReadString(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
