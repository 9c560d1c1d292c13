/*
 * Reads and writes configuration as INI-style text. A [name] line opens a section, a key = value
 * line sets a scalar, and each +key = value line appends one element to a list. Loading walks the
 * StreamProxy line by line, collecting list elements in a temporary map per section and committing
 * them when the next header or the end of input arrives. Saving writes every section in the same
 * syntax, scalars first and list elements after.
 */
using UnityEngine;
using MinoLix.Core.IO;
using System.Collections.Generic;
using System;

namespace MinoLix.Core.Config
{
    public class INIConfig : IConfig
    {
        /// <summary>
        /// A file that cannot be opened leaves the FileReader unreadable, so the stream overload
        /// returns false; the using block closes the file either way.
        /// </summary>
        public override bool Load(string filepath)
        {
            using (FileReader reader = new FileReader(filepath))
            {
                return Load(reader);
            }
        }

        /// <summary>
        /// Commits the collected '+' lines as arrays, each replacing any array already stored under
        /// that key. It then nulls the caller's map through ref, so the next section starts empty.
        /// </summary>
        void SetArray(ConfigContent content, ref Dictionary<string, List<string>> arrays)
        {
            if (content == null || arrays == null)
            {
                return;
            }
            foreach (KeyValuePair<string, List<string>> pair in arrays)
            {
                content.SetValue(pair.Key, pair.Value.ToArray());
            }
            arrays = null;
        }

        public override bool Load(StreamProxy reader)
        {
            if (reader == null || !reader.readable)
            {
                return false;
            }
            ConfigContent content = null;
            string value = null;
            string key = null;
            string valueTemp = null;
            Dictionary<string, List<string>> arrayValue = null;
            while (true)
            {
                value = reader.ReadLine();
                if (value == null)
                {
                    SetArray(content, ref arrayValue);
                    break;
                }
                // Each line is trimmed, and everything from the first '#' on is dropped, including
                // a '#' inside a value: "name = a#b" becomes "name = a".
                value = value.TrimStart().TrimEnd();
                int commentIndex = value.IndexOf('#');
                if (commentIndex >= 0)
                {
                    value = value.Substring(0, commentIndex).TrimEnd();
                }
                if (value.Length == 0)
                {
                    continue;
                }
                // A header first commits the previous section's lists. The bracketed name is
                // trimmed, so "[ Player ]" opens or reopens "Player".
                if (value.StartsWith("[") && value.EndsWith("]"))
                {
                    SetArray(content, ref arrayValue);
                    content = NewContent(value.Substring(1, value.Length - 2).TrimStart().TrimEnd());
                }
                else if (content != null)
                {
                    // Key lines before the first header are skipped without a message. The '='
                    // needs at least one character before it and one after, so "=x" and "k=" are
                    // logged as errors and skipped.
                    int find = value.IndexOf('=');
                    if (find > 0 && find < value.Length - 1)
                    {
                        if (value.StartsWith("+"))
                        {
                            // For "+tags = a", find is 6, so the key is the five characters after
                            // '+', trimmed to "tags", and "a" is appended to its list. A bare
                            // "+=x" yields an empty key, which SetArray later drops.
                            key = value.Substring(1, find - 1).TrimStart().TrimEnd();
                            valueTemp = value.Substring(find + 1).TrimStart().TrimEnd();
                            if (arrayValue != null)
                            {
                                List<string> values;
                                if (arrayValue.TryGetValue(key, out values))
                                {
                                    values.Add(valueTemp);
                                }
                                else
                                {
                                    arrayValue.Add(key, new List<string>() { valueTemp });
                                }
                            }
                            else
                            {
                                arrayValue = new Dictionary<string, List<string>>();
                                arrayValue.Add(key, new List<string>() { valueTemp });
                            }
                        }
                        else
                        {
                            key = value.Substring(0, find).TrimStart().TrimEnd();
                            valueTemp = value.Substring(find + 1).TrimStart().TrimEnd();
                            // A repeated scalar key keeps its last value.
                            content[key] = valueTemp;
                        }
                    }
                    else
                    {
                        StaticLogger.Error("[INIConfig] wrong content: " + value);
                    }
                }
            }
            // Returns true once the input ends, even if some lines were rejected.
            return true;
        }

        public override bool Save(string filepath)
        {
            // Writes UTF-8 and overwrites any existing file.
            using (FileWriter writer = new FileWriter(filepath, System.Text.Encoding.UTF8))
            {
                return Save(writer);
            }
        }

        public override bool Save(StreamProxy writer)
        {
            if (writer == null || !writer.writable)
            {
                return false;
            }
            // Each section becomes a [name] line, then "key = value" lines, then one "+key =
            // value" line per array element, then a blank line, all with CRLF endings. Sections
            // and keys follow dictionary enumeration order.
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (KeyValuePair<string, ConfigContent> contents in datas)
            {
                builder.AppendFormat("[{0}]\r\n", contents.Key);
                foreach (KeyValuePair<string, string> pair in contents.Value.pairs)
                {
                    builder.AppendFormat("{0} = {1}\r\n", pair.Key, pair.Value);
                }
                foreach (KeyValuePair<string, string[]> pair in contents.Value.arrayPairs)
                {
                    foreach (string value in pair.Value)
                    {
                        builder.AppendFormat("+{0} = {1}\r\n", pair.Key, value);
                    }
                }
                builder.Append("\r\n");
            }
            // The whole text goes out in one Write; it reaches the file when the writer is flushed
            // or closed.
            writer.Write(builder.ToString());
            return true;
        }
    }
}
