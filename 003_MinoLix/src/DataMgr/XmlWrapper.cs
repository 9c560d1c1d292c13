/*
 * Builds and reads XML config documents that store compound values (vectors, rotations, colours,
 * materials) as an element with one child element per component. Create* methods append children
 * under a parent and return the new element so callers can nest further. Get* methods find
 * children with SelectSingleNode and report success as a bool, with the parsed value in an out
 * parameter. Readers stop at the first missing or unparsable component, so a false return can
 * leave a partially filled value. NewDocument starts a document with an XML declaration and a
 * Config root, which GetRootNode returns.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;
using MinoLix.Game;

namespace MinoLix.DataMgr
{
    internal class XmlWrapper
    {
        public static void CreateNode(XmlDocument xmlDoc, XmlNode parentNode, string name, string value)
        {
            // The text is stored verbatim, so numeric values must already be formatted by the
            // caller, as the Create*Node helpers do with the invariant culture.
            XmlNode createNode = xmlDoc.CreateNode(XmlNodeType.Element, name, null);
            createNode.InnerText = value;
            parentNode.AppendChild(createNode);
        }
        public static string GetNodeValue(XmlNode parentNode, string name)
        {
            // The name is evaluated as an XPath expression relative to parentNode, and only the
            // first match is used. A missing child and an empty element both yield an empty
            // string.
            XmlNode selectedNode = parentNode.SelectSingleNode(name);
            if (selectedNode == null)
                return "";
            return selectedNode.InnerText;
        }

        public static bool GetFloat(XmlNode parentNode, string name, out float fValue)
        {
            fValue = 0;
            string strValue = GetNodeValue(parentNode, name);
            if (string.IsNullOrEmpty(strValue))
                return false;

            // Parsing uses the invariant culture, the same one the Create*Node methods use when
            // formatting numbers, and falls back to the current culture for text written with it.
            bool bRet = float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue)
                || float.TryParse(strValue, out fValue);
            // Text such as NaN parses successfully, so it is rejected here; fValue still holds NaN
            // when this returns false.
            if (float.IsNaN(fValue))
                bRet = false;
            return bRet;
        }

        public static bool GetInt(XmlNode parentNode, string name, out int nValue)
        {
            nValue = 0;
            string strValue = GetNodeValue(parentNode, name);
            if (string.IsNullOrEmpty(strValue))
            {
                UnityEngine.Debug.LogWarning("[XmlWrapper.GetInt] Invalid int node : " + name);
                return false;
            }

            // Parsing uses the current culture and integer style, so text such as 12.0 fails and
            // nValue becomes 0.
            return int.TryParse(strValue, out nValue);
        }
        public static bool GetByte(XmlNode parentNode, string name, out byte byValue)
        {
            byValue = 0;
            string strValue = GetNodeValue(parentNode, name);
            if (string.IsNullOrEmpty(strValue))
            {
                UnityEngine.Debug.LogWarning("[XmlWrapper.GetInt] Invalid int node : " + name);
                return false;
            }

            // Values outside 0–255, e.g. 256 or -1, fail to parse and leave byValue at 0.
            return byte.TryParse(strValue, out byValue);
        }
        /// <summary>
        /// Reads the x and y children directly from pointNode, unlike the overload below, which
        /// first selects a named child element.
        /// </summary>
        public static bool GetVector2(XmlNode pointNode, out Vector2 vOut)
        {
            vOut = Vector3.zero;

            if (!GetFloat(pointNode, "x", out vOut.x))
                return false;

            if (!GetFloat(pointNode, "y", out vOut.y))
                return false;

            return true;
        }
        public static bool GetVector2(XmlNode parentNode, string name, out Vector2 vOut)
        {
            vOut = Vector2.zero;

            XmlNode posNode = parentNode.SelectSingleNode(name);
            if (posNode == null)
                return false;

            if (!GetFloat(posNode, "x", out vOut.x))
                return false;

            if (!GetFloat(posNode, "y", out vOut.y))
                return false;

            return true;
        }
        public static bool GetVector3(XmlNode parentNode, string name, out Vector3 vOut)
        {
            vOut = Vector3.zero;

            XmlNode posNode = parentNode.SelectSingleNode(name);
            if (posNode == null)
                return false;

            if (!GetFloat(posNode, "x", out vOut.x))
                return false;

            if (!GetFloat(posNode, "y", out vOut.y))
                return false;

            if (!GetFloat(posNode, "z", out vOut.z))
                return false;

            return true;
        }
        public static bool GetRotation(XmlNode parentNode, string name, out Quaternion qOut)
        {
            // Defaults to identity, so on an early return the unread components keep identity
            // values (w stays 1). Components are used as stored, with no normalisation.
            qOut = Quaternion.identity;

            XmlNode rotNode = parentNode.SelectSingleNode(name);
            if (rotNode == null)
            {
                UnityEngine.Debug.LogWarning("[XmlWrapper.GetRotation] Empty Rotation Node : " + name);
                return false;
            }

            if (!GetFloat(rotNode, "x", out qOut.x))
                return false;

            if (!GetFloat(rotNode, "y", out qOut.y))
                return false;

            if (!GetFloat(rotNode, "z", out qOut.z))
                return false;

            if (!GetFloat(rotNode, "w", out qOut.w))
                return false;

            return true;
        }
        public static bool GetMaterial(XmlNode parentNode, string name, out EmMaterial material)
        {
            material = null;
            XmlNode matNode = parentNode.SelectSingleNode(name);
            if (matNode == null)
                return false;

            material = new EmMaterial();
            // The material reads its content from matNode. On a false return, material is still
            // the new non-null instance.
            return material.SerializeIn(parentNode.OwnerDocument, matNode);
        }
        public static bool GetColor(XmlNode parentNode, string name, out Color32 color)
        {
            color = new Color32();

            XmlNode colorNode = parentNode.SelectSingleNode(name);
            if (colorNode == null)
            {
                UnityEngine.Debug.LogWarning("[XmlWrapper.GetColor] Empty Color Node : " + name);
                return false;
            }

            if (!GetByte(colorNode, "r", out color.r))
                return false;

            if (!GetByte(colorNode, "g", out color.g))
                return false;

            if (!GetByte(colorNode, "b", out color.b))
                return false;

            if (!GetByte(colorNode, "a", out color.a))
                return false;

            return true;
        }

        public static XmlNode CreateSubNode(XmlDocument xmlDoc, XmlNode parentNode, string name)
        {
            XmlNode createNode = xmlDoc.CreateNode(XmlNodeType.Element, name, null);
            parentNode.AppendChild(createNode);
            return createNode;
        }
        public static void CreateAttribute(XmlDocument doc, XmlNode node, string key, string value)
        {
            XmlAttribute attr = doc.CreateAttribute(key);
            attr.Value = value;
            // An existing attribute with the same name is removed and the new one added in its
            // place, so calling this again for a key overwrites it.
            node.Attributes.Append(attr);
        }
        public static string GetAttribute(XmlNode node, string key)
        {
            // A missing attribute makes the indexer return null, and the resulting exception is
            // caught, so an absent attribute and an empty value both give an empty string.
            try
            {
                return node.Attributes[key].Value;
            }
            catch
            {
                return "";
            }
        }

        public static XmlNode CreateVector2Node(XmlDocument xmlDoc, XmlNode parentNode, string name, Vector2 vPos)
        {
            XmlNode posNode = CreateSubNode(xmlDoc, parentNode, name);
            // "f4" rounds to four decimals with a dot separator, e.g. 1.23456 becomes "1.2346", so
            // vectors lose precision beyond that on a round trip.
            CreateNode(xmlDoc, posNode, "x", vPos.x.ToString("f4", CultureInfo.InvariantCulture));
            CreateNode(xmlDoc, posNode, "y", vPos.y.ToString("f4", CultureInfo.InvariantCulture));
            return posNode;
        }
        public static XmlNode CreateVector3Node(XmlDocument xmlDoc, XmlNode parentNode, string name, Vector3 vPos)
        {
            XmlNode posNode = CreateSubNode(xmlDoc, parentNode, name);
            CreateNode(xmlDoc, posNode, "x", vPos.x.ToString("f4", CultureInfo.InvariantCulture));
            CreateNode(xmlDoc, posNode, "y", vPos.y.ToString("f4", CultureInfo.InvariantCulture));
            CreateNode(xmlDoc, posNode, "z", vPos.z.ToString("f4", CultureInfo.InvariantCulture));
            return posNode;
        }
        /// <summary>
        /// Unlike the vector writers, rotation components use the default float format instead of
        /// four fixed decimals.
        /// </summary>
        public static XmlNode CreateRotationNode(XmlDocument xmlDoc, XmlNode parentNode, string name, Quaternion qRot)
        {
            XmlNode rotNode = CreateSubNode(xmlDoc, parentNode, name);
            CreateNode(xmlDoc, rotNode, "x", qRot.x.ToString(CultureInfo.InvariantCulture));
            CreateNode(xmlDoc, rotNode, "y", qRot.y.ToString(CultureInfo.InvariantCulture));
            CreateNode(xmlDoc, rotNode, "z", qRot.z.ToString(CultureInfo.InvariantCulture));
            CreateNode(xmlDoc, rotNode, "w", qRot.w.ToString(CultureInfo.InvariantCulture));
            return rotNode;
        }
        public static XmlNode CreateMaterialNode(XmlDocument xmlDoc, XmlNode parentNode, string name, EmMaterial material)
        {
            XmlNode matNode = xmlDoc.CreateNode(XmlNodeType.Element, name, null);
            // The element is attached before SerializeOut runs, so the material writes into a node
            // already in the tree.
            parentNode.AppendChild(matNode);
            material.SerializeOut(xmlDoc, matNode);
            return matNode;
        }
        public static XmlNode CreateColorNode(XmlDocument xmlDoc, XmlNode parentNode, string name, Color32 color)
        {
            XmlNode colorNode = CreateSubNode(xmlDoc, parentNode, name);
            // Bytes are written as plain integers 0–255, which GetByte reads back.
            CreateNode(xmlDoc, colorNode, "r", color.r.ToString());
            CreateNode(xmlDoc, colorNode, "g", color.g.ToString());
            CreateNode(xmlDoc, colorNode, "b", color.b.ToString());
            CreateNode(xmlDoc, colorNode, "a", color.a.ToString());
            return colorNode;
        }

        public static XmlDocument NewDocument(out XmlNode rootNode)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The declaration is appended first so that it precedes the Config root element.
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null));
            rootNode = xmlDoc.CreateElement("Config");
            xmlDoc.AppendChild(rootNode);
            return xmlDoc;
        }

        /// <summary>
        /// Null when the document has no root element.
        /// </summary>
        public static XmlNode GetRootNode(XmlDocument xmlDoc)
        {
            return xmlDoc.DocumentElement;
        }
    }
}
