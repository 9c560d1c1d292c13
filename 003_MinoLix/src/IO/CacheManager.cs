/*
 * Least-recently-used byte cache. The linked list orders entries from most recent at the front to
 * least recent at the back, the dictionary finds each entry's node by path, and m_lSize sums the
 * held byte lengths. Adding or reading moves an entry to the front, and Trim evicts from the back
 * until the total fits. Trim calling RemoveCache inside the same lock works because C# locks are
 * re-entrant.
 */
using System.Collections.Generic;

namespace MinoLix.Core.IO
{
    /// <summary>
    /// File contents kept in memory by path; past MaxCacheSize_MB the least recently used go first.
    /// </summary>
    public class CacheManager : TSingleton<CacheManager>
    {
        private LinkedList<KeyValuePair<string, byte[]>> m_Entries = new LinkedList<KeyValuePair<string, byte[]>>();
        private Dictionary<string, LinkedListNode<KeyValuePair<string, byte[]>>> m_Index = new Dictionary<string, LinkedListNode<KeyValuePair<string, byte[]>>>();
        private long m_lSize;
        private long m_lMaxSize = 100L * 1024 * 1024;

        public int MaxCacheSize_MB
        {
            set
            {
                lock (this)
                {
                    // The conversion is done in long, so 100 gives 104,857,600 bytes without int
                    // overflow. Lowering the limit evicts entries at once.
                    m_lMaxSize = (long)value * 1024 * 1024;
                    Trim();
                }
            }
        }

        public void AddCache(string strPath, byte[] data)
        {
            lock (this)
            {
                // Dropping an existing entry first keeps m_lSize from counting the same path
                // twice.
                RemoveCache(strPath);
                m_Index[strPath] = m_Entries.AddFirst(new KeyValuePair<string, byte[]>(strPath, data));
                m_lSize += data.Length;
                // An entry larger than the whole limit is evicted right away, so GetCache then
                // returns null for it.
                Trim();
            }
        }

        public byte[] GetCache(string strPath)
        {
            lock (this)
            {
                LinkedListNode<KeyValuePair<string, byte[]>> node;
                if (!m_Index.TryGetValue(strPath, out node))
                {
                    return null;
                }
                m_Entries.Remove(node);
                m_Entries.AddFirst(node);
                return node.Value.Value;
            }
        }

        public void RemoveCache(string strPath)
        {
            lock (this)
            {
                LinkedListNode<KeyValuePair<string, byte[]>> node;
                if (m_Index.TryGetValue(strPath, out node))
                {
                    m_Entries.Remove(node);
                    m_Index.Remove(strPath);
                    m_lSize -= node.Value.Value.Length;
                }
            }
        }

        private void Trim()
        {
            while (m_lSize > m_lMaxSize && m_Entries.Count > 0)
            {
                RemoveCache(m_Entries.Last.Value.Key);
            }
        }
    }
}
