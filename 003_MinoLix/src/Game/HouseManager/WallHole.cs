/*
 * Places a wall hole or column from its Drag2DInfo and keeps the house geometry in step with it.
 * UpdateWithDragInfo is the shared path: it hands the item to the dragged-to segment's wall,
 * records the segment ends and ratio, and positions and orients the game object. It then requests
 * a house rebuild and notifies listeners. CreateBrushData turns the current size, depth and face
 * into an additive or subtractive box for that rebuild. The setters for scale, base height, face
 * and convexity all end in the same rebuild request, and SerializeIn reads both the old and the
 * new segment formats before running the same update.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MinoLix.Core;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.DataMgr;
using MinoLix.Game.selroRex;
using MinoLix.Game.WinDoor;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// A hole cut into one face of a wall, or (convex) a column standing out of that face. It has
    /// no model: the house rebuild takes its brush. Its drag info keeps its place on the wall's
    /// segment; the face it sits on is the one GetNormal points out of.
    /// </summary>
    public class WallHole : Spawn3D, Draggable2DItem
    {
        /// <summary>
        /// Registers with the floor of its owning wall before the first update. Without a wall
        /// owner, registration is skipped and the update returns early.
        /// </summary>
        public override void OnInstantiated()
        {
            base.OnInstantiated();
            if (m_GameObject != null)
            {
                m_GameObject.layer = LayerMask.NameToLayer("SkirtingLineCheck");
            }

            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall != null)
            {
                wall.GetOwner<Floor>().AddWallHole(this);
            }

            UpdateWithDragInfo();
        }

        public Drag2DInfo GetDragInfo()
        {
            // Null when the spawn info carries no user data, or user data of another type.
            return m_SpawnInfo.GetUserData() as Drag2DInfo;
        }

        public void UpdateWithDragInfo()
        {
            Drag2DInfo info = GetDragInfo();
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            // Without drag info or a wall owner, nothing moves and no rebuild is requested.
            if (info == null || wall == null)
            {
                return;
            }

            // A drag onto another segment hands the hole to that segment's wall.
            if (info.AttachedSeg != null && info.AttachedSeg != wall.Segment)
            {
                // If the floor has no wall for the new segment, the owner stays the same, while
                // InitBelongInfo below still reads that segment's ends.
                Wall newWall = wall.GetOwner<Floor>().GetWall(info.AttachedSeg);
                if (newWall != null)
                {
                    SetOwner(newWall);
                }
            }

            // Runs after the owner change, so the floor and start height it uses come from the new
            // wall.
            InitBelongInfo(info);
            if (m_GameObject != null)
            {
                m_GameObject.transform.position = m_SpawnInfo.GetPosition();
                // Looking along the drag normal points the object's forward into the wall. The
                // resulting rotation is stored back so that the spawn info and the game object
                // agree.
                m_GameObject.transform.LookAt(m_SpawnInfo.GetPosition() + CGMath.Vector2ToVector3(info.m_DragItemNormal, 0f));
                m_GameObject.transform.localScale = Vector3.one;
                m_SpawnInfo.SetRotation(m_GameObject.transform.rotation);
            }
            // A rebuild is requested on every update, even when nothing changed.
            TSingleton<House>.Instance().MarkRecreate();
            Notify(new Draggable2DItemDragged());
        }

        /// <summary>
        /// Records the segment ends and the ratio along them, which let the floor keep the hole at
        /// its place when the wall moves (Floor.UpdateValidWinDoor).
        /// </summary>
        protected void InitBelongInfo(Drag2DInfo info)
        {
            // Needs a Wall owner that belongs to a Floor.
            Wall wall = GetOwner<Wall>();
            Floor floor = wall.GetOwner<Floor>();
            if (info.AttachedSeg != null)
            {
                m_vBelongStart = floor.OpLayer.GetSegmentStartPoint(info.AttachedSeg);
                m_vBelongEnd = floor.OpLayer.GetSegmentEndPoint(info.AttachedSeg);
            }
            else
            {
                m_vBelongStart = Vector2.zero;
                m_vBelongEnd = Vector2.zero;
            }

            // Position and scale go to the spawn info first, so UpdateWithDragInfo can place the
            // game object from it.
            m_SpawnInfo.SetPosition(info.Get3DPosition(floor.GetStartHeight()));
            m_SpawnInfo.SetScale(info.GetScale());
            float fLength = Vector2.Distance(m_vBelongStart, m_vBelongEnd);
            // Straight distance from the start over the segment length: start (0,0), end (4,0) and
            // a hole at (1,0) give 0.25. A missing or zero-length segment gives 0.
            m_fRatio = fLength > 0f ? Vector2.Distance(info.GetvPos(), m_vBelongStart) / fLength : 0f;
        }

        public float GetRatio()
        {
            return m_fRatio;
        }

        public void SetRatio(float val)
        {
            // Only stores the value; nothing is re-placed until the drag info is applied again.
            m_fRatio = val;
        }

        public Vector2 GetBelongStart()
        {
            return m_vBelongStart;
        }

        public Vector2 GetBelongEnd()
        {
            return m_vBelongEnd;
        }

        public bool IsConvex()
        {
            return m_bConvex;
        }

        public void SetConvex(bool bConvex)
        {
            // An unchanged value returns early, so no rebuild or change notice is sent.
            if (m_bConvex == bConvex)
            {
                return;
            }
            m_bConvex = bConvex;
            TSingleton<House>.Instance().MarkRecreate();
            Notify(new WallHoleConvexChanged());
        }

        /// <summary>
        /// Outward normal of the wall face the hole opens on (the item's drag normal points into
        /// the wall from there).
        /// </summary>
        public Vector2 GetNormal()
        {
            // Requires drag info. A drag normal of (0,-1) gives an outward normal of (0,1).
            return -GetDragInfo().m_DragItemNormal;
        }

        public float GetBaseHeight()
        {
            return GetDragInfo().GetBaseHeight();
        }

        public void SetDragInfoScale(Vector3 vScale)
        {
            GetDragInfo().SetScale(vScale);
            // Both setters go through UpdateResize, so the change reaches the game object and the
            // rebuild.
            UpdateResize();
        }

        public void SetDragInfoBaseHeight(float fHeight)
        {
            GetDragInfo().SetBaseHeight(fHeight);
            UpdateResize();
        }

        /// <summary>
        /// Applies a changed position, size or base height of the drag info.
        /// </summary>
        public void UpdateResize()
        {
            // Draw data is refreshed before the re-place, which reads position and scale from the
            // drag info.
            GetDragInfo().UpdateDrawData();
            UpdateWithDragInfo();
        }

        /// <summary>
        /// Moves the hole to the other face of its wall.
        /// </summary>
        public void Rotate()
        {
            Drag2DInfo info = GetDragInfo();
            // The normal and IsReverseSegNormal flip together, so calling Rotate twice returns the
            // hole to its first face.
            info.m_DragItemNormal = -info.m_DragItemNormal;
            info.IsReverseSegNormal = !info.IsReverseSegNormal;
            UpdateResize();
        }

        /// <summary>
        /// Corners of the hole's footprint: the two on the wall face, then the two at its depth
        /// (inside the wall for a hole, outside it for a column).
        /// </summary>
        public List<Vector2> GetBottomPoints()
        {
            Drag2DInfo info = GetDragInfo();
            Wall wall = GetOwner<Wall>();
            Vector2 vNormal = GetNormal();
            Vector2 vAlong = CGMath.VectorNormal(vNormal) * (info.GetWidth() * 0.5f);
            Vector2 vFace = info.GetvPos() + vNormal * (wall.Thickness * 0.5f);
            // With thickness 0.2, depth 0.05 and width 1, vFace lies 0.1 out from the drag
            // position and the corners sit 0.5 to either side. A hole's far corners end 0.05 from
            // the drag position, and a column's end 0.15 from it.
            Vector2 vDepth = vNormal * (m_bConvex ? GetDepth() : -GetDepth());
            return new List<Vector2>
            {
                vFace - vAlong,
                vFace + vAlong,
                vFace + vAlong + vDepth,
                vFace - vAlong + vDepth
            };
        }

        public BrushData GetBrushData()
        {
            // Returns the brush built last, creating it on first use; later changes reach it when
            // CreateBrushData runs again.
            return m_BrushData ?? CreateBrushData();
        }

        /// <summary>
        /// A hole subtracts a box reaching its depth into the wall from the face; a column adds one
        /// standing its depth out of it. Both overlap the face by a small margin so the boolean
        /// never meets a zero-thickness contact.
        /// </summary>
        public BrushData CreateBrushData()
        {
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            Drag2DInfo info = GetDragInfo();
            if (wall == null || info == null)
            {
                // Logs the problem and returns null, leaving any existing brush as it was.
                Debug.LogError(string.Format("WallHole CreateBrushData: {0} has no wall or drag info", GetName()));
                return null;
            }

            const float fMargin = 0.01f;
            Floor floor = wall.GetOwner<Floor>();
            // vIn points into the wall, vHalf spans half the width, and vHeight spans the full
            // height.
            Vector3 vIn = CGMath.Vector2ToVector3(info.m_DragItemNormal, 0f);
            Vector3 vHalf = CGMath.Vector2ToVector3(-CGMath.VectorNormal(info.m_DragItemNormal), 0f) * (info.GetWidth() * 0.5f);
            Vector3 vHeight = Vector3.up * info.GetHeight();
            Vector3 vBase = info.Get3DPosition(floor.GetStartHeight());
            float fDepth = GetDepth();

            // With the corners wound as below, a positive thickness extrudes along vIn.
            float fFace = wall.Thickness * 0.5f + (m_bConvex ? -fMargin : fMargin);
            // With thickness 0.2 and depth 0.05, a hole starts 0.11 out, just past the face at
            // 0.1, and extrudes 0.06 inward to end 0.05 inside the face. A column starts 0.09 out
            // and extrudes 0.06 outward to end 0.05 beyond the face.
            Vector3 vCenter = vBase - vIn * fFace;
            Vector3 p1 = vCenter - vHalf;
            Vector3 p2 = vCenter + vHalf;

            // The brush object is reused across rebuilds, so owner and flag are set once and
            // everything else is overwritten.
            if (m_BrushData == null)
            {
                m_BrushData = new BrushData();
                m_BrushData.m_objOwner = this;
                m_BrushData.m_eFlag = BrushFlag.WallHole;
            }
            m_BrushData.name = "hole_" + GetName();
            m_BrushData.m_Material = m_WallHoleMaterial;
            m_BrushData.m_eCsgMode = m_bConvex ? alteNex.selroRex.BrushType.Additive : alteNex.selroRex.BrushType.Subtractive;
            m_BrushData.m_fThickness = m_bConvex ? -(fDepth + fMargin) : fDepth + fMargin;
            m_BrushData.m_FacePoints = new List<Vector3> { p1, p1 + vHeight, p2 + vHeight, p2 };
            return m_BrushData;
        }

        public string GetWallHoleMatHashCode()
        {
            // Identifies the material by its hash code, as text.
            return m_WallHoleMaterial.GetHashCode().ToString();
        }

        public string GetWallHoleBottomMatHashCode()
        {
            return m_WallHoleBottomMaterial.GetHashCode().ToString();
        }

        public override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            HitPolygonInfo info = data as HitPolygonInfo;
            if (mat == null || mat.IsEmpty() || info == null)
            {
                return;
            }
            // Only the bottom and side polygon flags choose a slot. Any other flag changes no
            // material, but a rebuild is still requested.
            if (info.PolyFlag == PolygonFlags.WallHoleBottom)
            {
                m_WallHoleBottomMaterial = mat;
            }
            else if (info.PolyFlag == PolygonFlags.WallHoleSide)
            {
                m_WallHoleMaterial = mat;
            }
            TSingleton<House>.Instance().MarkRecreate();
        }

        public override void DeleteMe()
        {
            base.DeleteMe();
            // Rebuilds after deletion, so the wall loses the hole's cut or column.
            TSingleton<House>.Instance().MarkRecreate();
        }

        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            Drag2DInfo info = GetDragInfo();
            // The segment is looked up on the house's current floor, not on a floor taken from the
            // owner.
            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
            CppSegment seg = null;
            // New-layer data names the segment by id. Older data gives RP Start and End values,
            // which the floor converts to a segment.
            if (TSingleton<House>.Instance().IsNewLayerVersion())
            {
                int nSegmentId;
                if (XmlWrapper.GetInt(parent, "SegmentId", out nSegmentId))
                {
                    seg = floor.OpLayer.GetSegmentByID(nSegmentId);
                }
            }
            else
            {
                XmlNode rp = parent.SelectSingleNode("RP");
                int nStart, nEnd;
                if (rp != null && int.TryParse(XmlWrapper.GetNodeValue(rp, "Start"), out nStart)
                    && int.TryParse(XmlWrapper.GetNodeValue(rp, "End"), out nEnd))
                {
                    seg = floor.ConvertToNewSegment(nStart, nEnd);
                }
            }

            Wall wall = seg != null ? floor.GetWall(seg) : null;
            Vector3 vLocation, vScale, vSize;
            if (info == null || wall == null || !XmlWrapper.GetVector3(parent, "Location", out vLocation)
                || !XmlWrapper.GetVector3(parent, "Scale", out vScale))
            {
                Debug.LogWarning("[WallHole.SerializeIn] invalid wall hole");
                // A hole that can't be placed deletes itself and reports false.
                DeleteMe();
                return false;
            }
            SetOwner(wall);

            // Size is optional; without it, the drag info keeps its current size.
            if (XmlWrapper.GetVector3(parent, "Size", out vSize))
            {
                info.SetSize(vSize);
                m_SpawnInfo.SetSize(vSize);
            }
            info.m_vScale = vScale;
            // Location is the saved 3D position, so the base height is its y above the floor
            // start: y 3.9 on a floor starting at 3.0 gives 0.9.
            info.m_fBaseHeight = vLocation.y - floor.GetStartHeight();
            Vector2 vNormal;
            // A missing or near-zero normal falls back to the negated wall normal, so GetNormal
            // then equals the wall's own normal.
            info.m_DragItemNormal = XmlWrapper.GetVector2(parent, "Normal", out vNormal) && !CGMath.IsZeroVector2(vNormal, 0.001f)
                ? vNormal : -wall.GetNormal();
            bool bConvex;
            // A missing or unparseable Convex reads as a plain hole; the True and False that
            // bool.ToString writes parse back.
            m_bConvex = bool.TryParse(XmlWrapper.GetNodeValue(parent, "Convex"), out bConvex) && bConvex;

            EmMaterial mat;
            // Missing materials leave the field defaults in place.
            if (XmlWrapper.GetMaterial(parent, "WallHoleMaterial", out mat) && mat != null)
            {
                m_WallHoleMaterial = mat;
            }
            if (XmlWrapper.GetMaterial(parent, "WallHoleBottomMaterial", out mat) && mat != null)
            {
                m_WallHoleBottomMaterial = mat;
            }

            // Segment and position go onto the drag info before the shared update places the hole.
            info.SetSegmentAndPos(floor.OpLayer, seg, CGMath.Vector3ToVector2(vLocation));
            UpdateWithDragInfo();
            return true;
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            Drag2DInfo info = GetDragInfo();
            XmlWrapper.CreateAttribute(doc, parent, "type", info.m_eType.ToString());
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName);
            // Always writes the segment-id form that the new-layer branch of SerializeIn reads.
            XmlWrapper.CreateNode(doc, parent, "SegmentId", GetOwner<Wall>().Segment.GetID().ToString());
            // The spawn position includes height, from which SerializeIn derives the base height.
            XmlWrapper.CreateVector3Node(doc, parent, "Location", m_SpawnInfo.GetPosition());
            XmlWrapper.CreateVector3Node(doc, parent, "Scale", info.GetScale());
            XmlWrapper.CreateVector3Node(doc, parent, "Size", info.GetSize());
            XmlWrapper.CreateVector2Node(doc, parent, "Normal", info.m_DragItemNormal);
            XmlWrapper.CreateNode(doc, parent, "Convex", m_bConvex.ToString());

            XmlNode matNode = XmlWrapper.CreateSubNode(doc, parent, "WallHoleMaterial");
            m_WallHoleMaterial.SerializeOut(doc, matNode);
            XmlNode bottomNode = XmlWrapper.CreateSubNode(doc, parent, "WallHoleBottomMaterial");
            m_WallHoleBottomMaterial.SerializeOut(doc, bottomNode);
        }

        private float GetDepth()
        {
            // The stored thickness's sign is ignored; the direction comes from m_bConvex alone.
            return Mathf.Abs(GetDragInfo().GetWallHoleThick());
        }

        /// <summary>
        /// The cached brush that the rebuild reads, reused by CreateBrushData.
        /// </summary>
        protected BrushData m_BrushData;
        protected bool m_bConvex;
        /// <summary>
        /// Fraction along the owning segment from start to end, set by InitBelongInfo or SetRatio.
        /// </summary>
        protected float m_fRatio;
        protected Vector2 m_vBelongStart = Vector2.zero;
        protected Vector2 m_vBelongEnd = Vector2.zero;
        /// <summary>
        /// Side and bottom materials, both starting as the default wall material.
        /// </summary>
        protected EmMaterial m_WallHoleMaterial = DefaultProperty.WALL_MATERIAL;
        protected EmMaterial m_WallHoleBottomMaterial = DefaultProperty.WALL_MATERIAL;
    }
}
