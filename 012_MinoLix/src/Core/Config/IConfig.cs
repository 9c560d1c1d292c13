/*
 * Serves as the base for a configuration made of named sections, each a ConfigContent. Subclasses
 * supply Load and Save for a file path or a StreamProxy, and fill or read the sections through
 * datas, NewContent and the indexer.
 */
using System.Collections.Generic;
using MinoLix.Core.IO;

namespace MinoLix.Core.Config
{
    public abstract class IConfig
    {
        protected string filepath { get; private set; }

        /// <summary>
        /// Maps section name to section contents. Names are compared exactly, case included.
        /// </summary>
        protected Dictionary<string, ConfigContent> datas { get; } = new Dictionary<string, ConfigContent>();

        /// <summary>
        /// ConfigFactory calls this when it drops a config; the base version does nothing.
        /// </summary>
        internal virtual void Destroy()
        { }

        public ConfigContent this[string contentName]
        {
            get
            {
                if (string.IsNullOrEmpty(contentName))
                {
                    return null;
                }
                ConfigContent content;
                this.datas.TryGetValue(contentName, out content);
                return content;
            }
        }

        /// <summary>
        /// Works as get-or-create. A known name returns the existing section, so repeated headers
        /// in a file merge into one section. A null or empty name returns null and adds nothing.
        /// </summary>
        public ConfigContent NewContent(string contentName)
        {
            ConfigContent content = this[contentName];
            if (content == null && !string.IsNullOrEmpty(contentName))
            {
                this.datas.Add(contentName, new ConfigContent());
                return this.datas[contentName];
            }
            return content;
        }

        public void RemoveContent(string contentName)
        {
            if (string.IsNullOrEmpty(contentName))
            {
                return;
            }
            this.datas.Remove(contentName);
        }

        /// <summary>
        /// Makes a deep copy: this config's sections are cleared and each source section is copied
        /// into a new ConfigContent, so later edits to either config stay separate.
        /// </summary>
        public void Copy(IConfig config)
        {
            this.datas.Clear();
            foreach (KeyValuePair<string, ConfigContent> pair in config.datas)
            {
                this.datas[pair.Key] = new ConfigContent();
                this.datas[pair.Key].Copy(pair.Value);
            }
        }

        public abstract bool Load(string filepath);

        public abstract bool Load(StreamProxy reader);

        public abstract bool Save(string filepath);

        public abstract bool Save(StreamProxy writer);
    }
}
