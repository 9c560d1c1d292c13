/*
 * Holds the shared state of a stair placed on a floor: center position, size, rotation angle, step
 * height and count, four face materials, a footprint polygon, a brush record, an optional floor
 * hole area and a handrail. The position, angle and size setters all go through
 * UpdateStairBaseInfo, which rebuilds the rotated footprint, lets subclasses refine it through
 * UpdatePoints, refreshes the hole layers from CalculateLines, resets the brush data and marks the
 * house singleton to be recreated. SerializeIn reads the required XML fields in a fixed order and
 * deletes the stair at the first one that fails, while materials and the hole stay optional.
 * DrawStairBase draws a rotated quad whose texture depends on selection, hover and validity, and
 * subclasses supply the points, lines, images and handrail.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Game.selroRex;
using MinoLix.Game.HouseManager;
using System.Xml;
using MinoLix.DataMgr;
using CSG_Mode = alteNex.selroRex.BrushType;

namespace MinoLix.Game.Stair
{
    public class StairBase:LogicObject
    {
        /// <summary>
        /// Only affects drawing while the stair is selected, choosing the hover image when true and
        /// the error image when false.
        /// </summary>
        protected bool m_isValid = true;        //是否处于合法状态
        /// <summary>
        /// SetSize keeps z unchanged, and InitBrushData copies z into the brush thickness.
        /// </summary>
        protected Vector3 m_vSize = Vector3.zero;/*x宽度，y长度，z座椅厚度*/

        protected Vector2 m_vPos = Vector2.zero;
        /// <summary>
        /// Footprint corners in floor coordinates after rotation. UpdateStairBaseInfo rebuilds them
        /// and HitTest2D tests against them, so they stay empty until the first rebuild.
        /// </summary>
        protected List<Vector2> m_vPoints = new List<Vector2>();
        protected float m_fAngle;
        protected float m_fStepHeight;
        protected int m_stepNum;
        protected Texture2D m_NormalImage = null;
        protected Texture2D m_HoverImage = null;
        protected Texture2D m_ErrorImage = null;
        /// <summary>
        /// The owning floor supplies the start height and floor height used by Get3DPos,
        /// InitStepHeight and GetHoleBrushData.
        /// </summary>
        public StairBase(Floor floor)
        {
            SetOwner(floor);
        }

        /// <summary>
        /// Copies geometry and step fields only; materials, stair type, brush data, hole area and
        /// handrail of the target are left as they were.
        /// </summary>
        public virtual void Copy(StairBase stair)
        {
            m_fAngle = stair.m_fAngle;
            m_isValid = stair.IsValid;
            m_vSize = stair.m_vSize;
            m_vPos = stair.m_vPos;
            // A new list, so later rebuilds of either stair's points do not change the other.
            m_vPoints = new List<Vector2>(stair.m_vPoints);
            m_fStepHeight = stair.m_fStepHeight;
            m_stepNum = stair.m_stepNum;

        }

        protected StairType m_StairType;
        protected BrushData m_BrushData;

        public StairType GetStairType()
        {
            return m_StairType;
        }

        public BrushData GetBrushData()
        {
            return m_BrushData;
        }

        protected EmMaterial m_TopMaterial = DefaultProperty.WALL_MATERIAL;

        protected EmMaterial m_FrontMaterial = DefaultProperty.WALL_MATERIAL;

        protected EmMaterial m_SideMaterial = DefaultProperty.WALL_MATERIAL;
        
        protected EmMaterial m_BottomMaterial = DefaultProperty.WALL_MATERIAL;



        public EmMaterial TopMaterial
        {
            get { return m_TopMaterial; }
        }

        public EmMaterial FrontMaterial
        {
            get { return m_FrontMaterial; }
        }
        
        public EmMaterial SideMaterial
        {
            get { return m_SideMaterial; }
        }

        public EmMaterial BottomMaterial
        {
            get { return m_BottomMaterial; }
        }

        /// <summary>
        /// Returns the hash of the material on the given face as a string, or an empty string for
        /// any flag that is not one of the four stair faces.
        /// </summary>
        public string GetMatHashCode(PolygonFlags flag)
        {
            switch (flag)
            {
                case PolygonFlags.Stair_Top:
                    return m_TopMaterial.GetHashCode().ToString();
                case PolygonFlags.Stair_Front:
                    return m_FrontMaterial.GetHashCode().ToString();
                case PolygonFlags.Stair_Side:
                    return m_SideMaterial.GetHashCode().ToString();
                case PolygonFlags.Stair_Bottom:
                    return m_BottomMaterial.GetHashCode().ToString();
                default:
                    return "";
            }
        }

        protected float GetStartHeight()
        {
            return GetOwner<Floor>().GetStartHeight();
        }

        /// <summary>
        /// Required fields are read in the order Location, Size, Angle, StepHeight, StepNum. On the
        /// first failure it logs, deletes the stair and returns false, and fields read before that
        /// point keep their new values. Footprint points are not rebuilt here.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            //location
            Vector3 vLocation = Vector3.zero;
            bool bSuccess = XmlWrapper.GetVector3(parent, "Location", out vLocation);
            if (!bSuccess)
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid location!");
                DeleteMe();
                return false;
            }

            // Only the 2D position is kept; Get3DPos rebuilds the height from the floor's start
            // height when writing out.
            m_vPos = CGMath.Vector3ToVector2(vLocation);

            Vector3 vSize = Vector3.one;
            bSuccess = XmlWrapper.GetVector3(parent, "Size", out vSize);
            if (!bSuccess)
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid size!");
                DeleteMe();
                return false;
            }
            m_vSize = vSize;

            float fAngle = 0;
            bSuccess = XmlWrapper.GetFloat(parent, "Angle", out fAngle);
            if (!bSuccess)
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid angle!");
                DeleteMe();
                return false;
            }
            m_fAngle = fAngle;

            float fStepHeight;
            bSuccess = XmlWrapper.GetFloat(parent, "StepHeight", out fStepHeight);
            if (!bSuccess)
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid StepHeight!");
                DeleteMe();
                return false;
            }

            m_fStepHeight = fStepHeight;

            int stepNum;
            bSuccess = XmlWrapper.GetInt(parent, "StepNum", out stepNum);
            if (!bSuccess)
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid StepNum!");
                DeleteMe();
                return false;
            }

            m_stepNum = stepNum;

            //materials
            EmMaterial matRead;


            // Each material is optional; a missing one keeps the wall default or whatever value
            // was already set.
            if (XmlWrapper.GetMaterial(parent, "TopMaterial", out matRead))
            {
                m_TopMaterial = matRead;
            }

            if (XmlWrapper.GetMaterial(parent, "FrontMaterial", out matRead))
            {
                m_FrontMaterial = matRead;
            }

            if (XmlWrapper.GetMaterial(parent, "SideMaterial", out matRead))
            {
                m_SideMaterial = matRead;
            }


            if (XmlWrapper.GetMaterial(parent, "BottomMaterial", out matRead))
            {
                m_BottomMaterial = matRead;
            }

            // A hole that fails to load is deleted, but the stair itself still loads and returns
            // true.
            XmlNode holeNode = parent.SelectSingleNode("FloorHole");
            if (holeNode != null)
            {
                Floor floor = GetOwner<Floor>();
                m_FloorHoleArea = new FloorHoleArea(this);
                if (!m_FloorHoleArea.SerializeIn(doc, holeNode))
                {
                    DeleteHoleArea();
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the same element names that SerializeIn reads. The hole is written from the
        /// field, so serializing never creates a hole area through the lazy property.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            //Location
            XmlWrapper.CreateVector3Node(doc, parent, "Location", Get3DPos());
            //size
            XmlWrapper.CreateVector3Node(doc, parent, "Size", m_vSize);
            //angle
            XmlWrapper.CreateNode(doc, parent, "Angle", m_fAngle.ToString());

            XmlWrapper.CreateNode(doc, parent, "StepHeight", m_fStepHeight.ToString());
            XmlWrapper.CreateNode(doc, parent, "StepNum", m_stepNum.ToString());
            XmlWrapper.CreateMaterialNode(doc, parent, "TopMaterial", m_TopMaterial);
            XmlWrapper.CreateMaterialNode(doc, parent, "FrontMaterial", m_FrontMaterial);
            XmlWrapper.CreateMaterialNode(doc, parent, "SideMaterial", m_SideMaterial);
            XmlWrapper.CreateMaterialNode(doc, parent, "BottomMaterial", m_BottomMaterial);
            if (m_FloorHoleArea != null)
            {
                XmlNode holeNode = doc.CreateNode(XmlNodeType.Element, "FloorHole", null);
                parent.AppendChild(holeNode);
                m_FloorHoleArea.SerializeOut(doc, holeNode);
            }

        }

        /// <summary>
        /// MarkRecreate is only requested when brush data exists, which happens after the first
        /// UpdateStairBaseInfo; the handrail and hole are then torn down.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();
            if (m_BrushData != null)
            {
                TSingleton<House>.Instance().MarkRecreate();
            }
            if (Handrail != null)
            {
                Handrail.Destroy();
            }
            DeleteHoleArea();
        }

        /// <summary>
        /// The base version only asks for a house rebuild; subclasses override it.
        /// </summary>
        public virtual void InitStepNumber()
        {
            TSingleton<House>.Instance().MarkRecreate();
        }

        /// <summary>
        /// Splits the floor height evenly over the steps: a floor 3.0 high with 15 steps gives 0.2.
        /// With zero steps the float division yields infinity instead of throwing.
        /// </summary>
        public virtual void InitStepHeight()
        {
            Floor floor = GetOwner<Floor>();
            m_fStepHeight = floor.GetHeight() / m_stepNum;
            Notify(new StepHeightChanged());
        }

        #region State
        public bool IsValid
        {
            get { return m_isValid; }
            set { m_isValid = value; }
        }
        #endregion


        /// <summary>
        /// Works only after UpdateStairBaseInfo has filled m_vPoints.
        /// </summary>
        public virtual bool HitTest2D(Vector2 vPos)
        {
            if (CGMath.IsPointInPolygonByScanline(vPos, m_vPoints))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The data must be a HitPolygonInfo naming one of the four stair faces; other flags are
        /// ignored. No rebuild or notification follows the change.
        /// </summary>
        public override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            HitPolygonInfo data_struct = data as HitPolygonInfo;
            if (data_struct == null)
            {
                Debug.LogError("Stair HitPolygonInfo is null, change material failed");
                return;
            }
            switch (data_struct.PolyFlag)
            {
                case PolygonFlags.Stair_Top:
                    m_TopMaterial = mat;
                    break;
                case PolygonFlags.Stair_Front:
                    m_FrontMaterial = mat;
                    break;
                case PolygonFlags.Stair_Side:
                    m_SideMaterial = mat;
                    break;
                case PolygonFlags.Stair_Bottom:
                    m_BottomMaterial = mat;
                    break;
            }
        }

        public virtual void BuildHandrail(StairBrush brush) { }

        #region Position
        //center point
        public Vector2 Get2DPos()
        {
            return m_vPos;
        }

        public Vector3 Get3DPos()
        {
            return CGMath.Vector2ToVector3(m_vPos, GetStartHeight());
        }
        /// <summary>
        /// Triggers a full rebuild including the hole layers, but unlike SetAngle sends no property
        /// notification.
        /// </summary>
        public void SetvPos(Vector2 vPos)
        {
            m_vPos = vPos;
            UpdateStairBaseInfo(true);
        }
        #endregion

        #region Angle
        public float GetAngle()
        {
            return m_fAngle;
        }
        public void SetAngle(float fValue)
        {
            m_fAngle = fValue;
            UpdateStairBaseInfo(true);
            Notify(new StairPropertyChanged());
        }
        #endregion

        #region Size
        public virtual Vector2 GetSize()
        {
            return new Vector2(m_vSize.x, m_vSize.y);
        }
        /// <summary>
        /// Replaces width and length, keeps z, then rebuilds.
        /// </summary>
        public virtual void SetSize(Vector2 vRect)
        {
            m_vSize = new Vector3(vRect.x, vRect.y, m_vSize.z);
            UpdateStairBaseInfo(true);
        }

        public float GetStepHeight()
        {
            return m_fStepHeight;
        }

        /// <summary>
        /// Sets only the field, with no rebuild or StepHeightChanged notification, unlike
        /// InitStepHeight.
        /// </summary>
        public void SetStepHeight(float fValue)
        {
            m_fStepHeight = fValue;
        }

        public int GetStepNum()
        {
            return m_stepNum;
        }

        #endregion

        #region material image
        public virtual Texture2D GetNormalImage()
        {
            return m_NormalImage;
        }

        public virtual Texture2D GetHoverImage()
        {
            return m_HoverImage;
        }

        public virtual Texture2D GetErrorImage()
        {
            return m_ErrorImage;
        }

        /// <summary>
        /// Used by DrawStairBase when drawing in virtual mode; the base has no image.
        /// </summary>
        public virtual Texture2D GetVirtualImage()
        {
            return null;
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Produces edge midpoints rather than corners, in the order head, tail, left, right, then
        /// rotates them around vCenter. For size (2,4) before rotation they are (0,-2), (0,2),
        /// (-1,0), (1,0).
        /// </summary>
        protected List<Vector2> GetQuad2DSize(Vector2 vSize, Vector2 vCenter, float angle)
        {
            List<Vector2> result = new List<Vector2>();
            Vector2 vHead = new Vector2(0, -0.5f);
            Vector2 vTail = new Vector2(0, 0.5f);
            Vector2 vLeft = new Vector2(-0.5f, 0);
            Vector2 vRight = new Vector2(0.5f, 0);

            result.Add(vHead * vSize.y);
            result.Add(vTail * vSize.y);
            result.Add(vLeft * vSize.x);
            result.Add(vRight * vSize.x);
            return CGMath.RotateVectors(result, vCenter, angle);
        }

        /// <summary>
        /// Axis-aligned corners with no rotation, in the order top-left, bottom-left, bottom-right,
        /// top-right. For size (2,4) and center (1,1) they are (0,3), (0,-1), (2,-1), (2,3).
        /// </summary>
        protected List<Vector2> GetTexturePoints(Vector2 vSize, Vector2 vCenter)
        {
            Vector2 halfSize = new Vector2(0.5f, 0.5f) * vSize;
            List<Vector2> results = new List<Vector2>();
            Vector2 topleft = new Vector2(-halfSize.x, halfSize.y);
            Vector2 leftbottom = new Vector2(-halfSize.x, -halfSize.y);
            Vector2 bottomright = new Vector2(halfSize.x, -halfSize.y);
            Vector2 righttop = new Vector2(halfSize.x, halfSize.y);

            results.Add(topleft + vCenter);
            results.Add(leftbottom + vCenter);
            results.Add(bottomright + vCenter);
            results.Add(righttop + vCenter);
            return results;
        }

        /// <summary>
        /// The midpoints are built around the origin, and Quad2D receives the stair position
        /// separately.
        /// </summary>
        public virtual void DrawStairBase(Quad2D.DelTransform delMeterToScreen, bool bVirtual = false)
        {
            List<Vector2> quad = GetQuad2DSize(GetSize(), Vector2.zero, m_fAngle);
            Quad2D quad2D = new Quad2D(m_vPos, quad[0], quad[1], quad[2], quad[3]);

            List<Vector2> vertics;
            List<Vector2> uvs;
            quad2D.GetRenderData(out vertics, out uvs, delMeterToScreen);

            // Texture priority is virtual image first. A stair selected through StairOperation or
            // IsSelected gets hover or error depending on IsValid, and any other stair gets hover
            // only when the 2D view's hover object is this stair. An invalid stair therefore shows
            // its error image only while selected.
            Texture2D quad_texture = null;
            if (bVirtual)
            {
                quad_texture = GetVirtualImage();
            }
            else if (this == TSingleton<StairOperation>.Instance().GetSelectedStair() || IsSelected)
            {
                quad_texture = IsValid ? GetHoverImage() : GetErrorImage();
            }
            else
            {
                quad_texture = ((TSingleton<UIController>.Instance().GetView<Draw2D.Draw2DView>().Draw2DModel.HoverObj as StairBase) == this) ? GetHoverImage() : GetNormalImage();
            }
            GLDraw.DrawQuad2D(vertics, uvs, quad_texture);
        }

        /// <summary>
        /// Hook run right after the base rectangle is built and before the hole layers are
        /// refreshed; empty here.
        /// </summary>
        protected virtual void UpdatePoints()
        {

        }

        #endregion

        #region Calculating

        /// <summary>
        /// Builds a rectangle around m_vPos with x extent from m_vSize.x and y extent from
        /// m_vSize.y, then rotates it around m_vPos. At position (0,0) with size (2,4) the corners
        /// before rotation are (-1,-2), (-1,2), (1,2), (1,-2).
        /// </summary>
        public void UpdateStairBaseInfo(bool bUpdateHole = true)
        {
            float halfLength = m_vSize.x / 2;
            float halfWidth = m_vSize.y / 2;

            m_vPoints.Clear();
            m_vPoints.Add(m_vPos + new Vector2(-halfLength, -halfWidth));
            m_vPoints.Add(m_vPos + new Vector2(-halfLength, halfWidth));
            m_vPoints.Add(m_vPos + new Vector2(halfLength, halfWidth));
            m_vPoints.Add(m_vPos + new Vector2(halfLength, -halfWidth));
            m_vPoints = CGMath.RotateVectors(m_vPoints, m_vPos, m_fAngle);

            // Subclass points must be final before CalculateLines runs for the hole layers.
            UpdatePoints();
            // The hole refresh goes through the lazy FloorHoleArea property, so passing true also
            // creates a hole area when none exists.
            if (bUpdateHole)
            {
                UpdateFloorHoleAreaLayer();
            }
            InitBrushData();
            TSingleton<House>.Instance().MarkRecreate();
            // The handrail is only flagged here and rebuilt later by whoever checks NeedRecreate.
            if (Handrail != null)
            {
                Handrail.NeedRecreate = true;
            }
        }
        #endregion

        #region Brush Create
        /// <summary>
        /// The brush is created once with name, owner and stair flag. Every call resets its
        /// material to the wall default, its thickness to m_vSize.z and its CSG mode to ADD, so the
        /// face materials never reach it.
        /// </summary>
        protected virtual void InitBrushData()
        {
            if (m_BrushData == null)
            {
                m_BrushData = new BrushData();
                m_BrushData.name = GetName();
                m_BrushData.m_objOwner = this;
                m_BrushData.m_eFlag = BrushFlag.Stair;
            }
            m_BrushData.m_Material = DefaultProperty.WALL_MATERIAL;
            m_BrushData.m_fThickness = m_vSize.z;
            m_BrushData.m_eCsgMode = CSG_Mode.ADD;
        }
        #endregion
        protected FloorHoleArea m_FloorHoleArea = null;

        /// <summary>
        /// Creates and layers a hole area on first access, so reading this never returns null.
        /// </summary>
        public FloorHoleArea FloorHoleArea
        {
            get
            {
                if (m_FloorHoleArea == null)
                {
                    InitFloorHoleArea();
                }
                return m_FloorHoleArea;
            }
        }

        /// <summary>
        /// The limit is the top of the owning floor: start height 3 and floor height 3 give 6.
        /// Calling this creates a hole area if none exists.
        /// </summary>
        public BrushData GetHoleBrushData()
        {

            Floor floor = GetOwner<Floor>();
            float limitHeight = floor.GetStartHeight() + floor.GetHeight();
            return FloorHoleArea.CreateBrushData(limitHeight);
        }

        /// <summary>
        /// The field is assigned before the layer update, so the property access inside it finds a
        /// value and does not call back into this method.
        /// </summary>
        protected void InitFloorHoleArea()
        {
            m_FloorHoleArea = new MinoLix.Game.HouseManager.FloorHoleArea(this);
            UpdateFloorHoleAreaLayer();
        }

        protected void UpdateFloorHoleAreaLayer()
        {
            List<List<Vector2>> layers = CalculateLines();
            FloorHoleArea.InitLayer(layers);
        }

        /// <summary>
        /// Replaces the reference without deleting the previous hole area.
        /// </summary>
        public void SetFloorHoleArea(FloorHoleArea area)
        {
            m_FloorHoleArea = area;
        }

        /// <summary>
        /// Clears the field after deletion, so the next read of FloorHoleArea creates a fresh one.
        /// </summary>
        public void DeleteHoleArea()
        {
            if (m_FloorHoleArea != null)
            {
                m_FloorHoleArea.DeleteMe();
                m_FloorHoleArea = null;
            }
        }

        StairHandrail m_Handrail = null;
        public StairHandrail Handrail
        {
            get { return m_Handrail; }
            set { m_Handrail = value; }
        }

        /// <summary>
        /// Returns the live list, so changes made by callers affect hit testing until the next
        /// rebuild.
        /// </summary>
        public List<Vector2> StairBasePoints
        {
            get
            {
                return m_vPoints;
            }
        }

        /// <summary>
        /// The base returns no lines, so the hole layers start empty unless a subclass overrides
        /// this.
        /// </summary>
        protected virtual List<List<Vector2>> CalculateLines()
        {
            return new List<List<Vector2>>();
        }
    }
}
