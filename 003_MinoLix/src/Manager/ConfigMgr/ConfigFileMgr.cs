/*
 * Holds the loaded ConfigFile objects by file name and forwards reads and edits to them. Init
 * loads a fixed set of four files. A file is cached only if it parsed with at least one segment,
 * so Init or AddConfigFile has to run before reading. Most forwarding methods log a warning and
 * return a default when the file name is not cached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Manager.ConfigMgr {
    class ConfigFileMgr : MinoLix.Core.TSingleton<ConfigFileMgr> {

        public void Init() {
            // URLconfig.InitInfo reads the URLConfig file, so this has to run before it.
            AddConfigFile("URLConfig");
            AddConfigFile("DefaultProperty");
            AddConfigFile("TipsConfig");
            AddConfigFile("StairParameter");
        }

        public void AddConfigFile(string fileName) {
            // A name already cached is not loaded again. A name that failed before is not cached,
            // so each call retries it.
            if (!m_ConfigFiles.ContainsKey(fileName)) {
                ConfigFile config = new ConfigFile(fileName);
                // Missing, unreadable or empty files are dropped here without a message of their
                // own; ConfigFile logs any loading error.
                if (config.IsValid()) {
                    m_ConfigFiles[fileName] = config;
                }
            }
        }

        public void AddSegmentKeyValue(string fileName, string segmentName, Dictionary<string, string> dicKeyValue) {
            if (m_ConfigFiles.ContainsKey(fileName)) {
                // Replaces any same-named segment and saves the file immediately.
                m_ConfigFiles[fileName].AddSegmentItem(segmentName, dicKeyValue);
            } else {
                Debug.LogWarning(fileName + "配置文件不存在~");
            }
        }

        /// <summary>
        /// An unknown file name is ignored without a warning, unlike the other forwarders.
        /// </summary>
        public void UpdateValue(string fileName, string segmentName, string key, string value) {
            if (m_ConfigFiles.ContainsKey(fileName)) {
                m_ConfigFiles[fileName].UpdateValue(segmentName, key, value);
            }
        }

        public void RemoveSegment(string fileName, string segmentName) {
            if (m_ConfigFiles.ContainsKey(fileName)) {
                m_ConfigFiles[fileName].RemoveSegmentItem(segmentName);
            } else {
                Debug.LogWarning(fileName + "配置文件不存在~");
            }
        }

        public string GetValue(string fileName, string segmentName, string keyName) {
            if (m_ConfigFiles.ContainsKey(fileName)) {
                return m_ConfigFiles[fileName].GetValue(segmentName, keyName);
            } else {
                Debug.LogWarning(fileName + "配置文件不存在~");
                // A missing file yields an empty string, but a missing segment or key yields null
                // from ConfigFile.GetValue, so string.IsNullOrEmpty covers both cases.
                return "";
            }
        }

        public Dictionary<string, string> GetValues(string fileName, string segmentName) {
            if (m_ConfigFiles.ContainsKey(fileName)) {
               // The returned dictionary is the one ConfigFile stores, not a copy.
               return m_ConfigFiles[fileName].GetKeyValues(segmentName);
            } else {
                Debug.LogWarning(fileName + "配置文件不存在~");
            }
            return null;
        }

        public bool GetIntValue(string fileName, string segmentName, string keyName, out int result) {
            result = 0;
            if (m_ConfigFiles.ContainsKey(fileName)) {
                // result is 0 whenever false is returned, whether the file, the key or the parse
                // failed.
                if (m_ConfigFiles[fileName].GetIntValue(segmentName, keyName, out result)) {
                    return true;
                }
            } else {
                Debug.LogWarning(fileName + "配置文件不存在~");
            }
            return false;
        }

        public bool GetFloatValue(string fileName, string segmentName, string keyName, out float result) {
            result = 0;
            if (m_ConfigFiles.ContainsKey(fileName)) {
                if( m_ConfigFiles[fileName].GetFloatValue(segmentName, keyName, out result)) {
                    return true;
                }
            } else {
                Debug.LogWarning(fileName + "配置文件不存在~");
            }
            return false;
        }

        public bool GetVector3(string fileName, string segmentName, string keyName, out Vector3 result) {
            result = Vector3.zero;
            if (m_ConfigFiles.ContainsKey(fileName)) {
                // On failure result keeps whatever ConfigFile.GetVector3 set, which can include
                // components parsed before a bad one.
                if (m_ConfigFiles[fileName].GetVector3(segmentName, keyName, out result)) {
                    return true;
                }
            } else {
                Debug.LogWarning(fileName + "配置文件不存在~");
            }
            return false;
        }

        public bool GetRotation(string fileName, string segmentName, string keyName, out Quaternion result) {
            result = Quaternion.identity;
            if (m_ConfigFiles.ContainsKey(fileName)) {
                if (m_ConfigFiles[fileName].GetRotation(segmentName, keyName, out result)) {
                    return true;
                }
            } else {
                Debug.LogWarning(fileName + "配置文件不存在~");
            }
            return false;
        }

        public bool GetColor32(string fileName, string segmentName, string keyName, out Color32 result) {
            result = new Color32();
            if (m_ConfigFiles.ContainsKey(fileName)) {
                if (m_ConfigFiles[fileName].GetColor32(segmentName, keyName, out result)) {
                    return true;
                }
            } else {
                Debug.LogWarning(fileName + "配置文件不存在~");
            }
            return false;
        }

        private void Save(string fileName) {
            if (m_ConfigFiles.ContainsKey(fileName)) {
                m_ConfigFiles[fileName].SaveFile();
            } else {
                Debug.LogWarning(fileName + "配置文件不存在~");
            }
        }

        /// <summary>
        /// Keyed by the name passed to AddConfigFile, without the folder or the .xml extension.
        /// </summary>
        private Dictionary<string, ConfigFile> m_ConfigFiles = new Dictionary<string, ConfigFile>();
        
    }
}
