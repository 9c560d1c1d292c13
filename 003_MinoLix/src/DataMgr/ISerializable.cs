/*
 * Contract to write an object to an XML node and read it back; reading reports success.
 */
using System.Xml;

namespace MinoLix.DataMgr
{
    public interface ISerializable
    {
        void SerializeOut(XmlDocument doc, XmlNode parent);
        bool SerializeIn(XmlDocument doc, XmlNode parent);
    }
}
