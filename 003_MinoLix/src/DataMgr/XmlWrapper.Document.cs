using System.Xml;

namespace MinoLix.DataMgr
{
    /// <summary>
    /// The members of XmlWrapper that need nothing of the game model, so that the settings files
    /// can be read and written on their own.
    /// </summary>
    internal partial class XmlWrapper
    {
        private const string RootName = "Config";

        /// <summary>
        /// The element has no namespace. Setting InnerText escapes markup characters in value.
        /// </summary>
        public static void CreateNode(XmlDocument xmlDoc, XmlNode parentNode, string name, string value)
        {
            XmlNode createNode = xmlDoc.CreateNode(XmlNodeType.Element, name, null);
            createNode.InnerText = value;
            parentNode.AppendChild(createNode);
        }
        /// <summary>
        /// Returns the new element so callers can append components to it.
        /// </summary>
        public static XmlNode CreateSubNode(XmlDocument xmlDoc, XmlNode parentNode, string name)
        {
            XmlNode createNode = xmlDoc.CreateNode(XmlNodeType.Element, name, null);
            parentNode.AppendChild(createNode);
            return createNode;
        }

        public static XmlDocument NewDocument(out XmlNode rootNode)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null));
            rootNode = xmlDoc.CreateElement(RootName);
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
