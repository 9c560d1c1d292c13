/*
 * Models a rectangular flue standing on a floor: a 2D centre, a size (width, depth, height), a
 * rotation angle and a list of per-face materials that are matched by face normal. Every change to
 * position, size or angle goes through UpdateFlueInfo, which rebuilds the rotated four-corner
 * outline, refreshes the additive BrushData and asks the House to regenerate geometry. SerializeIn
 * reads the Location, Size and Angle nodes and an optional Faces node, and SerializeOut writes the
 * same node names. SetSize and SetAngle notify observers with FluePropertyChanged, but SetvPos
 * does not.
 */
using UnityEngine;
using MinoLix.DataMgr;
using alteNex.selroRex;
using MinoLix.Game.HouseManager;
using System.Collections.Generic;
using System.Xml;
using System.Linq;


namespace MinoLix.Game
{
    /// <summary>
    /// 屋顶火箭筒
    /// </summary>
    public class FluePropertyChanged : ObservedEvent
    {

    }
    /// <summary>
    /// The owning Floor must be set before any position or brush update, because start height and
    /// wall height are read from it through GetOwner&lt;Floor&gt;().
    /// </summary>
    public class Flue : LogicObject
    {
        protected BrushData m_BrushData;
        protected EmMaterial m_Material = DefaultProperty.WALL_MATERIAL;
        /// <summary>
        /// x is the width and y is the depth in the floor plane; z is the height, which
        /// InitBrushData resets to the floor height minus 0.003.
        /// </summary>
        private Vector3 m_vSize = Vector3.zero;
        private Vector2 m_vPos = Vector2.zero;
        private float m_fAngle = 0f;

        /// <summary>
        /// Only UpdateFlueInfo fills this, so a flue that has only been constructed has no outline
        /// until SetvPos, SetSize, SetAngle or SerializeIn runs.
        /// </summary>
        private List<Vector2> m_vPoints = new List<Vector2>();

        /// <summary>
        /// Starts true; the IsValid property reads and writes this flag directly, and FlueOperation
        /// sets it from its overlap check while dragging.
        /// </summary>
        private bool m_isInvalid = true;
        /// <summary>
        /// Faces are identified by normal rather than by index; see GetFaceInfo.
        /// </summary>
        protected List<FaceInfo> m_Faces = new List<FaceInfo>();

        public Flue(Floor floor)
        {
            SetOwner(floor);
            // Default footprint is 0.5 by 0.5, with the height taken from the floor.
            m_vSize = new Vector3(0.5f, 0.5f, floor.GetHeight());
        }

        public float GetStartHeight()
        {
            return GetOwner<Floor>().GetStartHeight();
        }

        public List<Vector2> FluePoints
        {
            get { return m_vPoints; }
        }

        /// <summary>
        /// The face is appended, so the returned index is the old count; adding a third face
        /// returns 2.
        /// </summary>
        public int AddFace(Vector3 vNormal)
        {
            var info = new FaceInfo();
            info.m_vNormal = vNormal;
            info.m_Material = DefaultProperty.WALL_MATERIAL;
            m_Faces.Add(info);
            return m_Faces.Count - 1;
        }

        #region 序列化
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            Vector3 v3Pos = Vector3.zero;

            // Each required field that fails to read logs a warning, deletes the flue and returns
            // false; fields read before the failure are already overwritten.
            bool bOk = XmlWrapper.GetVector3(parent, "Location", out v3Pos);
            if (!bOk)
            {
                Debug.LogWarning("Flue.SerializeIn] Invalid location!");
                DeleteMe();
                return false;
            }
            // Only the 2D projection of Location is kept; height always comes from the floor.
            m_vPos = CGMath.Vector3ToVector2(v3Pos);

            Vector3 v3Size = Vector3.one;
            bOk = XmlWrapper.GetVector3(parent, "Size", out v3Size);
            if (!bOk)
            {
                Debug.LogWarning("[Flue.SerializeIn] Invalid size!");
                DeleteMe();
                return false;
            }
            m_vSize = v3Size;

            float angle = 0f;
            bOk = XmlWrapper.GetFloat(parent, "Angle", out angle);
            if (!bOk)
            {
                Debug.LogWarning("[Flue.SerializeIn] Invalid angle!");
                DeleteMe();
                return false;
            }
            m_fAngle = angle;

            XmlNode faceNode = parent.SelectSingleNode("Faces");
            if (faceNode != null)
            {
                // 读取面信息
                XmlNodeList faceNodeList = faceNode.SelectNodes("Face");
                if (faceNodeList != null)
                {
                    // Faces are replaced only when a Faces node holding a Face list exists;
                    // otherwise the current faces stay.
                    m_Faces.Clear();
                    foreach (XmlNode item in faceNodeList)
                    {
                        FaceInfo info = new FaceInfo();
                        info.SerializeIn(doc, item);
                        m_Faces.Add(info);
                    }
                }
            }

            // Rebuild the outline and brush once all fields are loaded.
            UpdateFlueInfo();
            return true;
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName.ToString());
            // Written as the 2D position lifted to the floor start height; SerializeIn reduces it
            // back to 2D.
            XmlWrapper.CreateVector3Node(doc, parent, "Location", Get3DPos());
            XmlWrapper.CreateVector3Node(doc, parent, "Size", m_vSize);
            XmlWrapper.CreateNode(doc, parent, "Angle", m_fAngle.ToString());

            // 存储面材质
            var facesNode = XmlWrapper.CreateSubNode(doc, parent, "Faces");
            for (int i = 0; i < m_Faces.Count; i++)
            {
                var subfaceNode = XmlWrapper.CreateSubNode(doc, facesNode, "Face");
                m_Faces[i].SerializeOut(doc, subfaceNode);
            }
        }

        #endregion

        public override void DeleteMe()
        {
            base.DeleteMe();
            // The brush exists only after UpdateFlueInfo has run, so only flues that have
            // contributed geometry trigger a rebuild when deleted.
            if (m_BrushData != null) // 添加过的构件
            {
                House.Instance().MarkRecreate();
            }
        }

        #region getter/setter
        public bool IsValid
        {
            set { m_isInvalid = value; }
            get { return m_isInvalid; }
        }
        public BrushData GetBrushData()
        {
            return m_BrushData;
        }

        /// <summary>
        /// Tests against the rotated outline, so hits follow the angle.
        /// </summary>
        public bool HitTest2D(Vector2 vPos)
        {
            if (CGMath.IsPointInPolygonByScanline(vPos, m_vPoints))
            {
                return true;
            }
            return false;
        }

        public FaceInfo GetFaceInfo(Vector3 vNormal)
        {
            // A face matches when the normals differ by less than 0.001; the first match is
            // returned, or null when none match.
            var result = m_Faces.Where(info => CGMath.IsZeroVector(vNormal - info.m_vNormal, 0.001f)).ToList();

            if (result != null && result.Count > 0)
                return result[0];

            return null;
        }

        public List<FaceInfo> GetAllFaces()
        {
            // The list itself is a copy, so adding or removing entries does not affect the flue,
            // but edits to a returned FaceInfo do.
            return new List<FaceInfo>(m_Faces);
        }

        public override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            // Only a HitPolygonInfo is accepted; if no face has the hit normal, the material stays
            // unchanged.
            HitPolygonInfo info = data as HitPolygonInfo;
            if (info == null)
            {
                Debug.LogError("[Flue] change material failed! data isn't HitPolygonInfo");
                return;
            }

            // 按照法线来求，防止出现意外情况(索引太大导致string:substr失效,导致crash现象)
            Vector3 vNomral = info.Normal;
            FaceInfo faceInfo = this.GetFaceInfo(vNomral);
            if (faceInfo != null)
            {
                faceInfo.m_Material = mat;
            }
        }
        #endregion
        public Vector2 Get2DPos()
        {
            return m_vPos;
        }

        public Vector3 Get3DPos()
        {
            return CGMath.Vector2ToVector3(m_vPos, GetStartHeight());
        }

        public void SetvPos(Vector2 vPos)
        {
            m_vPos = vPos;
            UpdateFlueInfo();
        }

        public void SetSize(Vector2 vRect)
        {
            // Only the footprint changes; the height z is kept.
            m_vSize = new Vector3(vRect.x, vRect.y, m_vSize.z);
            UpdateFlueInfo();
            Notify(new FluePropertyChanged());
        }

        public void SetAngle(float angle)
        {
            m_fAngle = angle;
            UpdateFlueInfo();
            Notify(new FluePropertyChanged());
        }

        public float GetAngle()
        {
            return m_fAngle;
        }

        public Vector2 GetSize()
        {
            return new Vector2(m_vSize.x, m_vSize.y);
        }

        /// <summary>
        /// flue的属性发生变化后，需要更新
        /// </summary>
        public void UpdateFlueInfo()
        {
            // Example: position (1,2) and size 0.5 by 0.5 give the corners (0.75,2.25),
            // (0.75,1.75), (1.25,1.75) and (1.25,2.25), which are then rotated about the centre by
            // m_fAngle.
            float halfWidth = m_vSize.x / 2f;
            float halfDepth = m_vSize.y / 2f;

            m_vPoints.Clear();
            m_vPoints.Add(m_vPos + new Vector2(-halfWidth, halfDepth));
            m_vPoints.Add(m_vPos + new Vector2(-halfWidth, -halfDepth));
            m_vPoints.Add(m_vPos + new Vector2(halfWidth, -halfDepth));
            m_vPoints.Add(m_vPos + new Vector2(halfWidth, halfDepth));
            m_vPoints = CGMath.RotateVectors(m_vPoints, m_vPos, m_fAngle);

            InitBrushData();

            // 重生成间接墙体结构
            House.Instance().MarkRecreate();
        }

        #region Tools
        /// <summary>
        /// The brush object is created once and reused; its points, material, thickness and mode
        /// are refreshed on every call.
        /// </summary>
        private void InitBrushData()
        {
            if (m_BrushData == null)
            {
                m_BrushData = new BrushData();
                m_BrushData.name = "csg_" + GetName();
                m_BrushData.m_objOwner = this;
                m_BrushData.m_eFlag = BrushFlag.Flue;
            }

            m_BrushData.m_FacePoints.Clear();

            for (int i = 0; i < m_vPoints.Count; i++)
            {
                // Corners are raised 0.004 above the floor start height.
                m_BrushData.m_FacePoints.Add(CGMath.Vector2ToVector3(m_vPoints[i], this.GetStartHeight() + 0.004f));
            }
            m_BrushData.m_Material = m_Material == null ? DefaultProperty.WALL_MATERIAL : m_Material;

            // 重置高度
            Floor floor = GetOwner<Floor>();
            if (floor != null)
            {
                // For example, a floor 3.0 high gives a thickness of 2.997; this overrides any
                // height set by the constructor or read from XML.
                m_vSize.z = floor.GetHeight() - 0.003f;
            }
            m_BrushData.m_fThickness = m_vSize.z;

            // The brush is always added to the solid, never subtracted.
            m_BrushData.m_eCsgMode = BrushType.Addition;
        }
        #endregion
    }
}
