/*
 * A column object keeps a separate material for its top, side and bottom faces, plus brush data
 * that points back to the column. Callers pass a polygon flag to pick a face: ChangeMaterialPure
 * sets that face's material, GetMatHashCode reads it back as a hash string, and SerializeOut and
 * SerializeIn write and read all three faces as named XML nodes.
 */
using MinoLix.Game.selroRex;
using System.Xml;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// 独立元素，顶面，侧面，底面
    /// </summary>
    public class Column : LogicObject
    {
        /// <summary>
        /// Built once by InitBrushData and owned by this column through m_objOwner.
        /// </summary>
        protected BrushData m_BrushData;
        /// <summary>
        /// Each face starts as the wall material until it is changed or loaded from XML.
        /// </summary>
        protected EmMaterial m_TopMaterial     = DefaultProperty.WALL_MATERIAL;
        protected EmMaterial m_SideMaterial    = DefaultProperty.WALL_MATERIAL;
        protected EmMaterial m_BottomMaterial  = DefaultProperty.WALL_MATERIAL;
        protected Vector2    m_vSize = Vector2.zero;                                //Column size
        protected Vector2    m_vPos  = Vector2.zero;

        public Column() : base()
        {
            // InitBrushData is virtual, so a subclass override builds the brush data in its place.
            InitBrushData();
        }

        public BrushData GetBrushData()
        {
            return m_BrushData;
        }

        /*****************************************************
        * function : 获取材质的hash码
        * input    :
        * output   : NULL
        * comment  :
        ******************************************************/
        public string GetMatHashCode(PolygonFlags flag)
        {
            // Any flag other than the three column-face flags falls to the default branch and
            // reads no material.
            switch (flag)
            {
                case PolygonFlags.Column_Top:
                    return m_TopMaterial.GetHashCode().ToString();
                case PolygonFlags.Column_Side:
                    return m_SideMaterial.GetHashCode().ToString();
                case PolygonFlags.Column_Bottom:
                    return m_BottomMaterial.GetHashCode().ToString();
                default:
                    return "";
            }
        }

        protected virtual void InitBrushData()
        {
            // The null check keeps an existing brush instance, so a repeat call only resets its
            // material.
            if (m_BrushData == null)
            {
                m_BrushData                   = new BrushData();
                m_BrushData.name              = "Column";
                m_BrushData.m_objOwner        = this;
                m_BrushData.m_eFlag           = BrushFlag.Column;
            }
            m_BrushData.m_Material = DefaultProperty.WALL_MATERIAL;
        }

        public override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            // Data that is null or not a HitPolygonInfo logs an error and returns with no material
            // changed.
            HitPolygonInfo hitInfo = data as HitPolygonInfo;
            if (hitInfo == null)
            {
                Debug.LogError("FloorHole HitPolygonInfo is null, change material failed");
                return;
            }        

            // Polygon flags other than the three column faces match no case, so nothing changes.
            switch (hitInfo.PolyFlag)
            {
                case PolygonFlags.Column_Top:
                    m_TopMaterial = mat;
                    break;
                case PolygonFlags.Column_Side:
                    m_SideMaterial = mat;
                    break;
                case PolygonFlags.Column_Bottom:
                    m_BottomMaterial = mat;
                    break;
            }
        }
        /*****************************************************
        * function : 
        * input    : 
        * output   : true表示成功
        * comment  :
        ******************************************************/
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // A face whose node is missing or unreadable keeps its current material, and the
            // method returns true in every case.
            EmMaterial mat;
            if (DataMgr.XmlWrapper.GetMaterial(parent, "TopMaterial", out mat))
            {
                m_TopMaterial = mat;
            }
            if (DataMgr.XmlWrapper.GetMaterial(parent, "SideMaterial", out mat))
            {
                m_SideMaterial = mat;
            }
            if (DataMgr.XmlWrapper.GetMaterial(parent, "BottomMaterial", out mat))
            {
                m_BottomMaterial = mat;
            }

            return true;
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            // These node names match the ones SerializeIn reads, so writing and then reading
            // brings back all three faces.
            DataMgr.XmlWrapper.CreateMaterialNode(doc, parent, "TopMaterial", m_TopMaterial);
            DataMgr.XmlWrapper.CreateMaterialNode(doc, parent, "SideMaterial", m_SideMaterial);
            DataMgr.XmlWrapper.CreateMaterialNode(doc, parent, "BottomMaterial", m_BottomMaterial);
        }
    }
}
