/*
 * Maps a fixed set of standard HTTP header names to HeaderKey values by their position in a list.
 * Lookups compare exact strings, and any name not in the list maps to Invalid. A shared static
 * instance, s_HttpHeaders, gives access to the indexer without creating new objects.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MinoLix.Network{
    public class DefaultHttpHeader
    {
        public enum HeaderKey
        {
            Invalid = -1,
            Accept = 0,
            Connection,
            ContentLength,
            ContentType,
            Except,
            Date,
            Host,
            IfModifiedSince,
            Range,
            Referer,
            TransferEncoding,
            UserAgent
        }
        /// <summary>
        /// Position i in this list must match the HeaderKey value i, starting from Accept = 0, so
        /// adding a name here without the matching enum member shifts every later mapping.
        /// </summary>
        static List<string> Keys = new List<string>()
        {
            "Accept", "Connection", "Content-Length", "Content-Type", "Except", "Date", "Host",
            "If-Modified-Since", "Range", "Referer", "Transfer-Encoding", "User-Agent"
        };

        /// <summary>
        /// The match is case-sensitive, so "content-type" returns false.
        /// </summary>
        public static bool IsDefaultKey(string key)
        {
            return Keys.Contains(key);
        }

        /// <summary>
        /// This is a linear scan with ordinal equality. For example, "Host" sits at index 6 and
        /// yields HeaderKey.Host, while an unlisted or differently cased name falls through to
        /// Invalid.
        /// </summary>
        public HeaderKey this[string key]
        {
            get{
                for (int i = 0; i < Keys.Count; i++)
                {
                    if (Keys[i] == key)
                        return (HeaderKey)i;
                }
                return HeaderKey.Invalid;
            }
        }

        public static DefaultHttpHeader s_HttpHeaders = new DefaultHttpHeader();
    }
}
