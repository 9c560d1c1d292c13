/*
 * A spiral stair that sets the stele flag and a fixed 1.3 by 1.3 footprint as tall as its floor,
 * and returns its own four textures. It optionally saves and loads an attached Column as a child
 * node, making the stair its owner after loading.
 */
namespace MinoLix.Game.Stair
{
    using UnityEngine;
    using System.Xml;
    using MinoLix.DataMgr;
    using MinoLix.Game.selroRex;
    using MinoLix;
    using MinoLix.Game.HouseManager;

    public class SteleSpiStair : StairSpiralBase
    {
        public Column AttachColumn { get; set; }

        public SteleSpiStair(Floor floor)
            : base(floor)
        {
            // The fields are set before InitStepNumber, because that call reads the angles, marks
            // the House for recreation and notifies. InitStepHeight then runs a second time after
            // it.
            m_bStele = true;
            m_StairType = StairType.SteleSpiStair;
            m_vSize = new Vector3(1.3f, 1.3f, floor.GetHeight());
            m_fRadius = 0.05f;
            InitStepNumber();
            InitStepHeight();
        }

        public override Texture2D GetNormalImage()
        {
            return DefaultProperty.NORMAL_STELESPISTAIR_TEXTURE;
        }

        public override Texture2D GetHoverImage()
        {
            return DefaultProperty.HOVER_STELESPISTAIR_TEXTURE;
        }

        public override Texture2D GetErrorImage()
        {
            return DefaultProperty.ERROR_STELESPISTAIR_TEXTURE;
        }

        public override Texture2D GetVirtualImage()
        {
            return DefaultProperty.VIRTUAL_STELESPISTAIR_TEXTURE;
        }

        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            if (!base.SerializeIn(doc, parent))
            {
                return false;
            }
            // The column is optional. When the node is present, a new Column is loaded and owned
            // by this stair, and the base info is then rebuilt without the flag used by the
            // setters.
            if (parent.SelectSingleNode("AttachColumn") != null)
            {
                XmlNode node = parent.SelectSingleNode("AttachColumn");
                AttachColumn = new Column();
                AttachColumn.SerializeIn(doc, node);
                AttachColumn.SetOwner(this);
            }
            UpdateStairBaseInfo(false);
            return true;
        }
        /// <summary>
        /// Save to Xml
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            base.SerializeOut(doc, parent);
            // A null column writes no node, which matches the optional read in SerializeIn.
            if (AttachColumn != null)
            {
                XmlNode node = XmlWrapper.CreateSubNode(doc, parent, "AttachColumn");
                AttachColumn.SerializeOut(doc, node);
            }
        }
    }
}
