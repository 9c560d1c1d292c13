using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MinoLix.Core.IO
{
    /// <summary>
    /// Shown texts by key, from the "key=value" lines of Config/Localization.txt in the streaming
    /// assets; a key with no text is shown as it is.
    /// </summary>
    public static class Localization
    {
        private static Dictionary<string, string> s_Texts;

        public static string Get(string key)
        {
            if (s_Texts == null)
            {
                s_Texts = Load(Path.Combine(Application.streamingAssetsPath, "Config", "Localization.txt"));
            }
            string text;
            return key != null && s_Texts.TryGetValue(key, out text) ? text : key;
        }

        private static Dictionary<string, string> Load(string path)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            if (!File.Exists(path))
            {
                return texts;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            return texts;
        }
    }
}
