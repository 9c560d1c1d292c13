/*
 * Keeps one IConfig per path or key and hands the same instance back on later requests. Create
 * builds a config of the requested type on first use and caches it (the file-path form only when
 * loading or creating the file succeeds). Get only looks up, and Remove or RemoveAll call Destroy
 * on each config before dropping it from the cache.
 */
using UnityEngine;
using MinoLix.Core.IO;
using System.Collections.Generic;

namespace MinoLix.Core.Config
{
    /// <summary>
    /// 配置器管理工厂
    /// </summary>
    public class ConfigFactory : TSingleton<ConfigFactory>
    {
        /// <summary>
        /// Keys are compared as exact strings, so "a/b.ini" and "a\b.ini" are separate entries.
        /// </summary>
        private Dictionary<string, IConfig> configs { get; } = new Dictionary<string, IConfig>();

        public IConfig Create<T>(string filepath)
        where T : IConfig, new()
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return null;
            }
            IConfig value;
            // A cached entry is returned whatever T is, so asking for another type under the same
            // path gives back the first instance.
            if (configs.TryGetValue(filepath, out value))
            {
                return value;
            }
            value = new T();
            // If loading fails and no file exists, an empty config is saved to create the file and
            // is kept. An existing file that cannot be loaded, or a failed save, returns null and
            // caches nothing.
            if (value.Load(filepath) || (!System.IO.File.Exists(filepath) && value.Save(filepath)))
            {
                configs[filepath] = value as IConfig;
                return value;
            }
            return null;
        }

        public IConfig Create<T>(string keypath, StreamProxy reader)
        where T : IConfig, new()
        {
            if (string.IsNullOrEmpty(keypath))
            {
                return null;
            }
            IConfig value;
            if (configs.TryGetValue(keypath, out value))
            {
                return value;
            }
            value = new T();
            // The load result is ignored, so the config is cached even when the reader was
            // unreadable. The reader is not closed here and stays owned by the caller.
            value.Load(reader);
            configs[keypath] = value as IConfig;
            return value;
        }

        public IConfig Get(string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return null;
            }
            IConfig value = null;
            configs.TryGetValue(filepath, out value);
            return value;
        }

        public void Remove(string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return;
            }
            IConfig value;
            if (configs.TryGetValue(filepath, out value))
            {
                // Destroy runs before the entry leaves the cache.
                value.Destroy();
                configs.Remove(filepath);
            }
        }

        public void RemoveAll()
        {
            foreach (KeyValuePair<string, IConfig> pair in configs)
            {
                pair.Value.Destroy();
            }
            configs.Clear();
        }
    }
}
