/*
 * Holds one face's normal, material, end points and owning room, and reads or writes only the
 * normal and material as XML values.
 */
using UnityEngine;
using System.Xml;
using MinoLix.DataMgr;
using MinoLix.CPPOPERATIONLAYER;
namespace MinoLix.Game.HouseManager
{
    public class FaceInfo
    {
        public Vector3 m_vNormal = Vector3.zero;
        public Vector2 Start = Vector2.zero;
        public Vector2 End = Vector2.zero;
        public Room m_Owner;
        public EmMaterial m_Material;

        /// <summary>
        /// Start, End and m_Owner are neither read nor written, so they keep their current values
        /// after loading.
        /// </summary>
        public void SerializeIn(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.GetVector3(parent, "Normal", out m_vNormal);
            XmlWrapper.GetMaterial(parent, "Material", out m_Material);
        }

        public void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateVector3Node(doc, parent, "Normal", m_vNormal);
            XmlWrapper.CreateMaterialNode(doc, parent, "Material", m_Material);
        }
    }
}
