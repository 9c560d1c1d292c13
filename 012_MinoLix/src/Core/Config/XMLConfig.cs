/*
 * Reads and writes configuration as XML with a root element, one child element per section, and
 * inside each section either plain text values or elements whose Item children form a string
 * array. Load parses a stream into a cached XmlDocument and fills sections through NewContent, the
 * indexer and SetValue. Save rebuilds the root's children from datas, section by section. Save
 * writes plain pairs as text nodes and arrayPairs as Item lists, which is the same layout Load
 * reads. The document lives across calls, is created lazily, and is dropped to null whenever a
 * load fails.
 */
using MinoLix.Core.IO;
using System;
using System.Collections.Generic;
using System.Text;
using MinoLix.Core.Xml;
using MinoLix.DataMgr;
using System.Xml;

namespace MinoLix.Core.Config
{
    public class XMLConfig : IConfig
    {
        /// <summary>
        /// Null until GetDocument first runs; reset to null after a failed load so the next call
        /// starts from a new empty document.
        /// </summary>
        XmlDocument document { get; set; }

        /// <summary>
        /// Hands back the cached document and its root, creating an empty document with a root node
        /// on first use.
        /// </summary>
        XmlDocument GetDocument(out XmlNode rootNode)
        {
            if (document == null)
            {
                document = XmlWrapper.NewDocument(out rootNode);
            }
            else
            {
                rootNode = XmlWrapper.GetRootNode(document);
            }

            return document;
        }

        public override bool Load(string filepath)
        {
            using (FileReader reader = new FileReader(filepath, false))
            {
                return Load(reader);
            }
        }

        public override bool Load(StreamProxy reader)
        {
            if (reader == null || !reader.readable) return false;

            XmlNode root = null;
            XmlDocument xmldoc = GetDocument(out root);
            // Clears whatever a previous Load or Save left in the shared document before parsing
            // the new stream.
            xmldoc.RemoveAll();

            try
            {
                xmldoc.Load(reader.reader);

                root = XmlWrapper.GetRootNode(xmldoc);
                if (root == null)
                {
                    document = null;
                    StaticLogger.Error("[XmlConfig.Load] invalid xml format : no root node.");
                    return false;
                }

                foreach (XmlNode node in root.ChildNodes)
                {
                    ConfigContent content = NewContent(node.Name);
                    // Sections for which NewContent returns null are skipped along with all their
                    // children.
                    if (content == null) continue;

                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        // A child with no Item children is stored as its text; for example,
                        // <Size>3</Size> gives "3", while
                        // <Names><Item>a</Item><Item>b</Item></Names> gives the array ["a","b"].
                        XmlNodeList nodes = childNode.SelectNodes("Item");
                        if (nodes.Count < 1)
                        {
                            content[childNode.Name] = childNode.InnerText;
                            continue;
                        }

                        List<string> texts = new List<string>();
                        foreach (XmlNode arrNode in nodes)
                        {
                            texts.Add(arrNode.InnerText);
                        }

                        content.SetValue(childNode.Name, texts.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                StaticLogger.Error("[XmlConfig.Load] " + e);

                document = null;
                return false;
            }

            return true;
        }

        public override bool Save(string filepath)
        {
            using (FileWriter writer = new FileWriter(filepath, Encoding.UTF8, false))
            {
                return Save(writer);
            }
        }

        public override bool Save(StreamProxy writer)
        {
            if (writer == null || !writer.writable) return false;

            XmlNode root = null;
            XmlDocument xmldoc = GetDocument(out root);
            // A document without a root node cannot be saved, so the call reports false.
            if (xmldoc == null || root == null) return false;

            // Removing the old children first makes the output hold only the current datas, not
            // entries left from the last load.
            root.RemoveAll();

            foreach (var data in datas)
            {
                XmlNode node = XmlWrapper.CreateSubNode(xmldoc, root, data.Key);
                foreach (var pair in data.Value.pairs)
                {
                    XmlWrapper.CreateNode(xmldoc, node, pair.Key, pair.Value);
                }

                foreach (var pair in data.Value.arrayPairs)
                {
                    XmlNode childNode = XmlWrapper.CreateSubNode(xmldoc, node, pair.Key);

                    foreach (var text in pair.Value)
                    {
                        XmlWrapper.CreateNode(xmldoc, childNode, "Item", text);
                    }
                }
            }

            // Exceptions from XmlDocument.Save are not caught here and reach the caller instead of
            // turning into false.
            xmldoc.Save(writer.writer);
            return true;
        }
    }
}
