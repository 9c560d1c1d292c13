/*
 * Loads one XML settings file into a two-level map of segment name to key to text value, and keeps
 * the parsed XmlDocument so edits can be written back. Reads go only through the in-memory map.
 * UpdateValue and AddSegmentItem change both the map and the document and then save to the same
 * path, while RemoveSegmentItem changes both without saving. The typed getters fetch a string with
 * GetValue and parse it, returning false and a default when the segment or key is absent or the
 * text does not parse.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;


namespace MinoLix.Manager.ConfigMgr {
    class ConfigFile {
        /// <summary>
        /// Filled by the constructor from Root's children: each child element is a segment, its
        /// child elements are keys, and each key's InnerText is its value.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> m_DicContant = new Dictionary<string, Dictionary<string, string>>();
        private XmlDocument m_xmlDocument = new XmlDocument();
        private string m_sFilePath = "";
        private string m_sExtension = ".xml";
        internal ConfigFile(string path) {
            m_sFilePath =MinoLix.Core.IO.PathHelper.GetStreamAssetPath("Config/" + path + m_sExtension);
            try {
                // A null resolver stops the document from fetching external resources such as DTDs
                // while loading.
                m_xmlDocument.XmlResolver = null;
                m_xmlDocument.Load(m_sFilePath);
                XmlNode xml = m_xmlDocument.SelectSingleNode("Root");
                if (xml != null) {
                    XmlNodeList selectNodes = xml.ChildNodes;
                    for (int i = 0; i < selectNodes.Count; i++) {
                        Dictionary<string, string> dicKeyValue = new Dictionary<string, string>();
                        string localName = selectNodes[i].LocalName;
                        XmlNodeList childselect = selectNodes[i].ChildNodes;
                        for (int k = 0; k < childselect.Count; k++) {
                            string childKey =  childselect[k].LocalName;
                            string childValue = childselect[k].InnerText;
                            // A repeated key inside one segment keeps the last value read.
                            dicKeyValue[childKey] = childValue;
                        }

                        // A repeated segment name replaces the earlier segment's whole map.
                        m_DicContant[localName] = dicKeyValue;
                    }
                }
            }
            catch (XmlException e) {
                // Load fails before any segment is added, so the map stays empty and IsValid
                // returns false.
                Debug.LogError("Load XML Exception" + e.Message);
            }
            catch (System.IO.IOException e) {
                Debug.LogError("Load XML Exception" + e.Message);
            }

        }

        public bool IsValid() {
            // A file that loads but has no segments under Root also counts as invalid.
            return m_DicContant.Count > 0;
        }

        public void SaveFile() {
            m_xmlDocument.Save(m_sFilePath);
        }

        public void UpdateValue(string segmentName, string key, string value) {
            XmlNode xml = m_xmlDocument.SelectSingleNode("Root");
            if (xml != null) {
                    // Precondition: segmentName must be a loaded segment and the XML must hold
                    // segmentName/key under Root, otherwise the indexer or the null node throws.
                    // The map changes only an existing key, while the XML node is always written.
                    if (m_DicContant[segmentName].ContainsKey(key)) {
                        m_DicContant[segmentName][key] = value;
                    }
                    XmlNode valueXml = xml.SelectSingleNode(segmentName).SelectSingleNode(key);
                    valueXml.InnerText = value;
                // Each update writes the whole file back at once.
                SaveFile();
            }
        }

        /// <summary>
        /// Replacing an existing segment also replaces its XML node, so the saved file holds
        /// no duplicates.
        /// </summary>
        public void AddSegmentItem(string segmentName, Dictionary<string, string> dicKeyValue) {
            RemoveSegmentItem(segmentName);
            // The caller's dictionary is stored by reference, so later changes to it alter what
            // GetValue returns without touching the XML.
            m_DicContant[segmentName] = dicKeyValue;
            AddXMLSegmentItem(segmentName, dicKeyValue);
            SaveFile();
        }

        private void AddXMLSegmentItem(string segmentName, Dictionary<string, string> dicKeyValue) {
            XmlNode root = m_xmlDocument.SelectSingleNode("Root");
            XmlNode segment = DataMgr.XmlWrapper.CreateSubNode(m_xmlDocument, root, segmentName);
            foreach (var item in dicKeyValue.Keys) {
                DataMgr.XmlWrapper.CreateNode(m_xmlDocument, segment, item, dicKeyValue[item]);
            }
        }

        public void RemoveSegmentItem(string segmentName) {
            if (m_DicContant.ContainsKey(segmentName)) {
                m_DicContant.Remove(segmentName);
            }
            XmlNode root = m_xmlDocument.SelectSingleNode("Root");
            // Every Root child with this name is removed, not just the first. Nothing is saved
            // until a later SaveFile.
            XmlNodeList segmentList = root.SelectNodes(segmentName);
            for (int i = 0; i < segmentList.Count; i++) {
                root.RemoveChild(segmentList[i]);
            }
        }

        public Dictionary<string, string> GetKeyValues(string segmentName) {
            Dictionary<string, string> dicKeyValue = null;
            if (m_DicContant.ContainsKey(segmentName)) {
                // Returns the stored dictionary itself, so writes to it change later reads but not
                // the XML file. Returns null when the segment is absent.
                m_DicContant.TryGetValue(segmentName, out dicKeyValue);
            }
            return dicKeyValue;
        }

        public string GetValue(string segmentName, string keyName) {
            Dictionary<string, string> dicKeyValue = GetKeyValues(segmentName);
            string val = null;
            if (dicKeyValue != null && dicKeyValue.ContainsKey(keyName)) {
                dicKeyValue.TryGetValue(keyName, out val);
            }
            return val;
        }

        public bool GetIntValue(string segmentName, string keyName, out int result) {
            result = 0;
            // Missing or empty values, and text that int.TryParse rejects, return false with
            // result 0.
            string val = GetValue(segmentName, keyName);
            if (!string.IsNullOrEmpty(val) && int.TryParse(val, out result)) {
                return true;
            }
            return false;
        }

        public bool GetFloatValue(string segmentName, string keyName, out float result) {
            result = 0;
            string val = GetValue(segmentName, keyName);
            if (!string.IsNullOrEmpty(val) && float.TryParse(val, out result)) {
                return true;
            }
            return false;
        }

        public bool GetVector3(string segmentName, string keyName, out Vector3 result) {
            result = Vector3.zero;
            string val = GetValue(segmentName, keyName);
            if (!string.IsNullOrEmpty(val)) {
                // Expects exactly three comma-separated numbers: "1.5,0,-2" gives (1.5, 0, -2),
                // while "1,2" or "1,2,3,4" returns false.
                string[] vals = val.Split(',');
                if (vals.Length == 3) {
                    // When a component fails, the earlier ones are already set: "1,x,3" returns
                    // false with x already 1.
                    if (!GetFloat(vals[0], out result.x)) { return false; }
                    if (!GetFloat(vals[1], out result.y)) { return false; }
                    if (!GetFloat(vals[2], out result.z)) { return false; }
                    return true;
                }
                return false;
            }
            return false;
        }

        public bool GetRotation(string segmentName, string keyName, out Quaternion result) {
            result = Quaternion.identity;
            string val = GetValue(segmentName, keyName);
            if (!string.IsNullOrEmpty(val)) {
                string[] vals = val.Split(',');
                if (vals.Length == 4) {
                    // The four numbers fill x, y, z and w in that order and are not normalised.
                    if (!GetFloat(vals[0], out result.x)) { return false; }
                    if (!GetFloat(vals[1], out result.y)) { return false; }
                    if (!GetFloat(vals[2], out result.z)) { return false; }
                    if (!GetFloat(vals[3], out result.w)) { return false; }
                    return true;
                }
                return false;
            }
            return false;
        }


        public bool GetColor32(string segmentName, string keyName, out Color32 result) {
            result = new Color32();
            string val = GetValue(segmentName, keyName);
            if (!string.IsNullOrEmpty(val)) {
                string[] vals = val.Split(',');
                if (vals.Length == 4) {
                    // Each channel must parse as a byte from 0 to 255: "255,128,0,255" works, and
                    // "256,0,0,255" returns false.
                    if (!GetByte(vals[0], out result.r)) { return false; }
                    if (!GetByte(vals[1], out result.g)) { return false; }
                    if (!GetByte(vals[2], out result.b)) { return false; }
                    if (!GetByte(vals[3], out result.a)) { return false; }
                    return true;
                }
                return false;
            }
            return false;
        }

        public bool GetFloat(string val, out float result) {
            result = 0;
            if (!string.IsNullOrEmpty(val)) {
                // float.TryParse uses the current culture's number format.
                if (float.TryParse(val, out result)) {
                    return true;
                }
            }
            return false;
        }

        public bool GetInt(string val, out int result) {
            result = 0;
            if (!string.IsNullOrEmpty(val)) {
                if (int.TryParse(val, out result)) {
                    return true;
                }
            }
            return false;
        }

        public bool GetByte(string val, out byte result) {
            result = 0;
            if (!string.IsNullOrEmpty(val)) {
                if (byte.TryParse(val, out result)) {
                    return true;
                }
            }
            return false;
        }

    }

}
