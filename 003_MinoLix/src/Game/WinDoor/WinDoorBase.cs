/*
 * Represents a window or door that sits in a wall: it keeps its 3D object, its 2D drag data and
 * its owning wall in step, and builds the subtractive brush that cuts its opening into the wall.
 * The Drag2DInfo stored as spawn user data is the source of truth; InitBelongInfo copies its
 * position and scale into the spawn info, and InitPosition, InitRotation and InitScale then push
 * those onto the GameObject. UpdateWithDragInfo moves the item to another wall when the drag info
 * names a different segment, re-runs Init, and notifies listeners. Most changes end by marking the
 * house for recreation so the wall geometry is rebuilt with the new hole. Serialization reads and
 * writes XML; on load a missing required field deletes the item and returns false.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;

using alteNex.selroRex;

using MinoLix;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.DataMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Main;

using MinoLix.CPPOPERATIONLAYER;
using MinoLix.DatabaseTableObj;

namespace MinoLix.Game.WinDoor
{
    [SelectionAttribute(SelectMask.WinDoor)]
    public class WinDoorBase : Spawn3D, MinoLix.Draggable2DItem
    {
        /// <summary>
        /// Which scale axis QuickRotateforSingleDoor mirrors next; it alternates between the two
        /// values.
        /// </summary>
        public enum RotateAroundState
        {
            State_X,
            State_Z,
        }
        /// <summary>
        /// Returns the hole material's GetHashCode as a decimal string, so two items can be
        /// compared by material identity.
        /// </summary>
        public string GetWallHoleMatHashCode()
        {
            return m_WallHoleMaterial.GetHashCode().ToString();
        }

        public string GetWallHoleBottomMatHashCode()
        {
            return m_WallHoleBottomMaterial.GetHashCode().ToString();
        }
        #region Accessor

        /// <summary>
        /// Asset-bundle resource record; SerializeIn replaces it with a new instance on every load,
        /// and SerializeOut prefers its Guid over the drag info's.
        /// </summary>
        public Resource Resource
        {
            get { return m_Resource; }
            set { m_Resource = value; }
        }

        /// <summary>
        /// Fraction of the attached segment's length from its start to the item, as computed in
        /// InitBelongInfo.
        /// </summary>
        public float GetRatio()
        {
            return m_fRatio;
        }

        public void SetRatio(float val)
        {
            m_fRatio = val;
        }

        public void SetRotateAroundState(RotateAroundState state)
        {
            m_eRotState = state;
        }

        public RotateAroundState GetRotateAroundState()
        {
            return m_eRotState;
        }

        #endregion

        /// <summary>
        /// The root object goes on the SkirtingLineCheck layer, while OnMeshInited puts the mesh
        /// parts on WinDoor, so checks can target either. The item registers with its wall's floor
        /// here, and OnLoadFailure removes it again.
        /// </summary>
        public override void OnInstantiated()
        {
            base.OnInstantiated();


            if (m_GameObject != null)
            {
                m_GameObject.layer = LayerMask.NameToLayer("SkirtingLineCheck");
            }

            Wall pTargetWall = LogicObject.Cast<Wall>(m_Owner);
            if (pTargetWall != null)
            {
                pTargetWall.GetOwner<Floor>().AddWinDoor(this);
            }

            UpdateWithDragInfo();
        }

        /// <summary>
        /// Only the direct children of the mesh root get the WinDoor layer; the root itself gets it
        /// only when it has no children, and deeper descendants keep their own layers.
        /// </summary>
        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);

            Transform targetTransform = m_MeshRoot.transform;

            if (targetTransform.childCount > 0)
            {
                for (int nIndex = 0; nIndex < targetTransform.childCount; nIndex++)
                {
                    targetTransform.GetChild(nIndex).gameObject.layer = LayerMask.NameToLayer("WinDoor");
                }
            }
            else
            {
                m_MeshRoot.layer = LayerMask.NameToLayer("WinDoor");
            }

            // Shadows are switched off only when the shadow manager hides window and door shadows;
            // otherwise the base class setting is left as it is.
            if (!TSingleton<ShadowManager>.Instance().IsShowShadow(ShadowType.WinDoor))
            {
                EnableShadow(false);
                UpdateShadow();
            }

            // This repeats Init's belong-info and transform steps, but it does not mark the house
            // for recreation.
            Drag2DInfo dragInfo = GetDragInfo();
            InitBelongInfo(dragInfo);
            if (m_GameObject != null)
            {
                InitPosition();
                InitRotation();
                InitScale();
            }
        }

        /// <summary>
        /// Undoes the AddWinDoor registration made in OnInstantiated, so the floor does not keep an
        /// item whose model never loaded.
        /// </summary>
        public override void OnLoadFailure()
        {
            base.OnLoadFailure();

            Wall pTargetWall = LogicObject.Cast<Wall>(m_Owner);
            if (pTargetWall != null)
            {
                pTargetWall.GetOwner<Floor>().RemoveWinDoor(this);
            }
        }

        public virtual void QuickRotate() { }

        public virtual bool IsRotatable()
        {
            return m_bRotatable;
        }

        /// <summary>
        /// The new scale is copied back into the drag info so that the 2D drawing and the 3D object
        /// agree, and UpdateWithDragInfo then re-applies it and notifies listeners.
        /// </summary>
        protected override void OnScaleChanged()
        {
            base.OnScaleChanged();

            Drag2DInfo dragInfo = GetDragInfo();
            if (dragInfo != null)
            {
                dragInfo.m_vScale = m_SpawnInfo.GetScale();
                dragInfo.UpdateDrawData();
                UpdateWithDragInfo();
            }
        }

        /// <summary>
        /// Mirrors X first, then Z, then X again, and so on. Starting from scale (1,1,1) in
        /// State_X, four calls give (-1,1,1), (-1,1,-1), (1,1,-1) and back to (1,1,1).
        /// </summary>
        protected void QuickRotateforSingleDoor()
        {
            if (m_eRotState == RotateAroundState.State_X)
            {
                Vector3 v = m_SpawnInfo.GetScale();
                v.x *= -1f;
                SetScale(v);
                m_eRotState = RotateAroundState.State_Z;
            }
            else if (RotateAroundState.State_Z == m_eRotState)
            {
                Vector3 v = m_SpawnInfo.GetScale();
                v.z *= -1f;
                SetScale(v);
                m_eRotState = RotateAroundState.State_X;
            }
        }

        /// <summary>
        /// Mirrors only Z, so two calls restore the original scale.
        /// </summary>
        protected void QuickRotateForDoubleDoor()
        {
            Vector3 v = m_SpawnInfo.GetScale();
            v.z *= -1f;
            SetScale(v);
        }

        /// <summary>
        /// The value is a height above the floor's start height, not a world height. For example,
        /// floor start 3.0 and value 0.9 put the item at world y 3.9. The drag info is updated even
        /// when the item has no wall, but the position is only moved when a wall is present.
        /// </summary>
        public void SetGroundHeight(float fValue)
        {
            GetDragInfo().SetBaseHeight(fValue);
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall != null)
            {
                Floor floor = wall.GetOwner<Floor>();
                Vector3 vPosition =
                    CGMath.Vector2ToVector3(GetDragInfo().GetvPos(),
                                            floor.GetStartHeight() + fValue);
                m_SpawnInfo.SetPosition(vPosition);
                InitPosition();
            }
            // Listeners are notified and the house is rebuilt in every case, so the hole follows
            // the new height.
            Notify(new Draggable2DItemDragged());
            TSingleton<House>.Instance().MarkRecreate();
        }

        /// <summary>
        /// 墙宽度修改之后修改与墙的关联
        /// </summary>
        public void UpdateWallData()
        {
            // Does nothing when the owner is not a wall.
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall != null)
            {
                Init(wall);
            }
        }

        /// <summary>
        /// Returns null when the spawn user data is missing or is not a Drag2DInfo; most callers
        /// here use the result without checking.
        /// </summary>
        public virtual Drag2DInfo GetDragInfo()
        {
            return m_SpawnInfo.GetUserData() as Drag2DInfo;
        }

        /// <summary>
        /// Expects the drag info to be present; only the owner is checked for null.
        /// </summary>
        public virtual void UpdateWithDragInfo()
        {
            Drag2DInfo info = GetDragInfo();
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall == null)
            {
                return;
            }

            Floor floor = wall.GetOwner<Floor>();
            // If the drag info now points at a different segment, the owner becomes the floor's
            // wall for that segment before the transforms are recomputed. The owner is read again
            // because the floor may not return a wall.
            if (info.AttachedSeg != null && info.AttachedSeg != wall.Segment)
            {
                SetOwner(floor.GetWall(info.AttachedSeg));
                wall = LogicObject.Cast<Wall>(m_Owner);
            }

            if (wall != null)
            {
                Init(wall);
            }

            // Only single doors get their door type recomputed after a move.
            if (info.m_eType == DragType.SingleDoor)
            {
                TSingleton<WinDoorOperation>.Instance().UpdateSingleDoorType(this);
            }

            Notify(new Draggable2DItemDragged());
        }

        /// <summary>
        /// A rebuild is needed only when a hole brush was ever created, because only then did the
        /// house geometry include this item's opening.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();

            if (m_WallHole != null)
            {
                TSingleton<House>.Instance().MarkRecreate();
            }
            TSingleton<CeilingLineOperation>.Instance().MarkDirty();//删除窗户之后需要更新吊顶线
        }

        /// <summary>
        /// Recomputes the belong info and transforms from the drag info, then marks the house for
        /// recreation so the hole is rebuilt.
        /// </summary>
        protected virtual void Init(Wall wall)
        {
            Drag2DInfo info = GetDragInfo();
            InitBelongInfo(info);
            if (m_GameObject != null)
            {
                InitPosition();
                InitRotation();
                InitScale();
            }

            TSingleton<House>.Instance().MarkRecreate();
        }

        /// <summary>
        /// Builds a quad on one face of the wall, centred on the item, and extrudes it through the
        /// wall as a subtractive brush. The result is null, with an error logged, when the owner is
        /// not a wall or the drag info is missing. The GameObject must exist, because its position
        /// anchors the quad.
        /// </summary>
        public BrushData CreateWallHoleBrushData()
        {
            Wall pTargetWall = LogicObject.Cast<Wall>(m_Owner);
            if (pTargetWall == null)
            {
                Debug.LogError(string.Format("WinDoorBase InitWallHole: {0} m_Owner as wall == null", GetName()));
                return null;
            }

            Drag2DInfo dragInfo = GetDragInfo();
            if (dragInfo == null)
            {
                Debug.LogError(string.Format("WinDoorBase InitWallHole: {0} draginfo == null", GetName()));
                return null;
            }

            Floor pFloor = pTargetWall.GetOwner<Floor>();

            float fHalfWidth = dragInfo.GetWidth() * 0.5f;
            // The margin lets the cut go slightly past both faces of the wall. Curved walls get
            // 20% of the item's X size, because a flat quad has to clear the curve; straight walls
            // get 0.01.
            float fDelta = pTargetWall.IsCircleCurve() ? dragInfo.m_vSize.x * 0.2f : 0.01f;
            float fBaseHeight = pFloor.GetStartHeight() + dragInfo.GetBaseHeight();

            // Curved walls measure from the start point stored in the drag info, and straight
            // walls from the segment's start point.
            Vector2 startPoint;
            if (pTargetWall.IsCircleCurve())
            {
                startPoint = dragInfo.m_StartPoint;
            }
            else
            {
                startPoint = pFloor.OpLayer.GetSegmentStartPoint(pTargetWall.Segment);
            }

            Vector3 start = CGMath.Vector2ToVector3(startPoint, fBaseHeight);
            // The perpendicular of the item normal is the direction along the wall, and the half
            // width is measured along it. StartPos projects the object's position onto the line
            // through the start point in that direction and lifts it 0.001.
            Vector3 normal = CGMath.Vector2ToVector3((-CGMath.VectorNormal(dragInfo.m_DragItemNormal)), 0f);
            Vector3 StartPos = CGMath.ProjectPointToLine(start, normal, m_GameObject.transform.position) + Vector3.up * 0.001f;
            Vector3 hDir = normal * fHalfWidth;
            // The quad is pushed along the item normal by half the wall thickness plus the margin.
            // For a straight wall of thickness 0.24, that is 0.12 + 0.01 = 0.13. A width of 0.9
            // gives a half width of 0.45 on each side of StartPos.
            Vector3 vDepth = CGMath.Vector2ToVector3(dragInfo.m_DragItemNormal, 0) * (pTargetWall.Thickness * 0.5f + fDelta);
            Vector3 height = Vector3.up * dragInfo.GetHeight();

            // p1 and p2 are the bottom corners and p3 and p4 the top corners. The face list p1,
            // p3, p4, p2 walks around the rectangle.
            Vector3 p1 = StartPos - hDir + vDepth;
            Vector3 p2 = StartPos + hDir + vDepth;
            Vector3 p3 = p1 + height;
            Vector3 p4 = p2 + height;

            // The brush is created once and then reused; later calls refresh only its material,
            // thickness and points.
            if (m_WallHole == null)
            {
                m_WallHole = new BrushData();

                m_WallHole.m_eCsgMode = BrushType.Subtractive;
                m_WallHole.m_Material = DefaultProperty.WALL_MATERIAL;
                m_WallHole.name = "hole_" + m_GameObject.name;
                m_WallHole.m_objOwner = this;
                m_WallHole.m_eFlag = BrushFlag.WallHole;
            }

            m_WallHole.m_Material = m_WallHoleMaterial;
            // The thickness is negative: wall thickness plus twice the margin. In the 0.24 example
            // that is -0.26, which matches the quad's 0.13 offset on each side of the centre line.
            m_WallHole.m_fThickness = -pTargetWall.Thickness - fDelta * 2;
            m_WallHole.m_FacePoints = new List<Vector3>
            {
                p1,
                p3,
                p4,
                p2
            };

            return m_WallHole;
        }

        public BrushData GetBrushData()
        {
            return m_WallHole;
        }

        /// <summary>
        /// Stores the end points of the attached segment, writes the drag position and scale into
        /// the spawn info, and derives the ratio. The owner must be a wall that has a floor.
        /// </summary>
        protected virtual void InitBelongInfo(Drag2DInfo info)
        {
            if (info != null)
            {
                Floor pFloor = this.GetOwner<Wall>().GetOwner<Floor>();
                if (info.AttachedSeg != null)
                {
                    m_vBelongStart = pFloor.OpLayer.GetSegmentStartPoint(info.AttachedSeg);
                    m_vBelongEnd = pFloor.OpLayer.GetSegmentEndPoint(info.AttachedSeg);
                }
                else
                {
                    m_vBelongStart = Vector2.zero;
                    m_vBelongEnd = Vector2.zero;
                }

                // The drag position is 2D; its height comes from the floor start plus the base
                // height.
                Vector3 vPosition = CGMath.Vector2ToVector3(info.GetvPos(),
                                                            pFloor.GetStartHeight() + info.GetBaseHeight());
                m_SpawnInfo.SetPosition(vPosition);
                m_SpawnInfo.SetScale(info.GetScale());

                // For example, start (0,0), end (4,0) and position (1,0) give a ratio of 1 / 4 =
                // 0.25.
                m_fRatio = Vector2.Distance(info.GetvPos(), m_vBelongStart) / Vector2.Distance(m_vBelongStart, m_vBelongEnd);
            }
            else
            {
                m_vBelongStart = Vector2.zero;
                m_vBelongEnd = Vector2.zero;
            }
        }

        /// <summary>
        /// Same position step as SetGroundHeight, but it keeps the current base height and sends no
        /// notification.
        /// </summary>
        public void UpdatePosition()
        {
            Drag2DInfo info = GetDragInfo();
            Floor floor = this.GetOwner<Wall>().GetOwner<Floor>();

            Vector3 vPosition = CGMath.Vector2ToVector3(info.GetvPos(), floor.GetStartHeight() + info.GetBaseHeight());
            m_SpawnInfo.SetPosition(vPosition);
            InitPosition();
        }

        /// <summary>
        /// Translate with a null relativeTo moves in world space, so the object ends exactly at the
        /// spawn position, whatever its rotation.
        /// </summary>
        protected virtual void InitPosition()
        {
            m_GameObject.transform.Translate(m_SpawnInfo.GetPosition() - m_GameObject.transform.position, null);
        }

        /// <summary>
        /// Looking at a point one unit along the item normal points the object's forward axis along
        /// that normal. The resulting rotation is stored back into the spawn info.
        /// </summary>
        protected virtual void InitRotation()
        {
            Vector3 pos = CGMath.Vector2ToVector3(GetDragInfo().m_DragItemNormal, 0f) + m_GameObject.transform.position;
            m_GameObject.transform.LookAt(pos);
            m_SpawnInfo.SetRotation(m_GameObject.transform.rotation);
        }

        /// <summary>
        /// Negative components set by the quick-rotate methods reach the object here as mirroring.
        /// </summary>
        protected virtual void InitScale()
        {
            m_GameObject.transform.localScale = m_SpawnInfo.GetScale();
        }

        public Vector2 GetBelongStart()
        {
            return m_vBelongStart;
        }

        public Vector2 GetBelongEnd()
        {
            return m_vBelongEnd;
        }

        /// <summary>
        /// An empty material is rejected with a warning. Without hit-polygon data the change goes
        /// to the base class. With it, the polygon flag decides whether the hole side or the hole
        /// bottom material is replaced, and any other flag changes nothing.
        /// </summary>
        public override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            if (mat.IsEmpty())
            {
                Debug.LogWarning("[WindoorBase] change material failed");
                return;
            }

            HitPolygonInfo info = data as HitPolygonInfo;
            if (info == null)
            {
                base.ChangeMaterialPure(mat, data);
                return;
            }

            switch (info.PolyFlag)
            {
                case MinoLix.Game.selroRex.PolygonFlags.WinDoorHole:
                    {
                        m_WallHoleMaterial = mat;
                    }
                    break;
                case MinoLix.Game.selroRex.PolygonFlags.WinDoorHole_Bottom:
                    {
                        m_WallHoleBottomMaterial = mat;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Casts two rays from 75% of the item's scaled height, forward and back along the item
        /// normal, against the outer-check layers. A missed ray leaves its hit's collider null, so
        /// it fails every layer test below. The owner wall's related ring count decides which rules
        /// apply.
        /// </summary>
        public bool IsFacingOuter(out Vector3 vDirToOuter, out bool isOutWall, out bool isDouble)
        {
            vDirToOuter = Vector3.zero;
            isOutWall = false;
            isDouble = false;

            Wall ownerWall = m_Owner as Wall;
            if (ownerWall == null) return false;

            Vector3 dragDir = CGMath.Vector2ToVector3(GetDragInfo().m_DragItemNormal, 0);
            Vector3 vPosition = GetPosition();
            SpawnInfo info = GetSpawnInfo();
            float fWinDoorHeight = info.GetSize().y * info.GetScale().y;
            vPosition.y += fWinDoorHeight * 0.75f;

            Ray rayForward = new Ray(vPosition, dragDir);
            Ray rayBack = new Ray(vPosition, -dragDir);

            RaycastHit hitInfo;
            Physics.Raycast(rayForward, out hitInfo, 10000f, HitCheck.OuterWinDoorCheckedLayers);
            RaycastHit hitInfoBack;
            Physics.Raycast(rayBack, out hitInfoBack, 10000f, HitCheck.OuterWinDoorCheckedLayers);

            int count = ownerWall.GetReleatedRingsCount();

            // With fewer than two related rings the wall is treated as an outer wall, and the
            // direction is the item normal. isDouble is set when one ray hits Boundary and the
            // other hits BSP, in either order. The result is true only for exactly one ring; with
            // zero rings it is false, even though isOutWall is true.
            if (count < 2)
            {
                vDirToOuter = CGMath.Vector2ToVector3(GetDragInfo().m_DragItemNormal, 0);
                isOutWall = true;
                if (hitInfo.collider != null && hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("Boundary")
                    && hitInfoBack.collider != null && hitInfoBack.collider.gameObject.layer == LayerMask.NameToLayer("BSP"))
                {
                    isDouble = true;
                }
                else if (hitInfo.collider != null && hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("BSP")
                    && hitInfoBack.collider != null && hitInfoBack.collider.gameObject.layer == LayerMask.NameToLayer("Boundary"))
                {
                    isDouble = true;
                }

                return count == 1;
            }
            else
            {
                // Both rays ending in BSP means the item is enclosed on both sides, so it does not
                // face outside.
                if (hitInfo.collider != null && hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("BSP")
                    && hitInfoBack.collider != null && hitInfoBack.collider.gameObject.layer == LayerMask.NameToLayer("BSP"))
                {
                    vDirToOuter = Vector3.zero;
                    return false;
                }

                float distForward = 0;
                bool isForwardOut = false;
                if (hitInfo.collider != null && hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("Boundary"))
                {
                    distForward = Vector3.Distance(vPosition, hitInfo.point);
                    // A Boundary hit counts only within 7 units.
                    if (distForward < 7.0f)
                    {
                        isForwardOut = true;
                        vDirToOuter = dragDir;
                    }
                }

                bool isBackOut = false;
                if (hitInfoBack.collider != null && hitInfoBack.collider.gameObject.layer == LayerMask.NameToLayer("Boundary"))
                {
                    float distBack = Vector3.Distance(vPosition, hitInfoBack.point);
                    if (distBack < 7.0f)
                    {
                        isBackOut = true;
                        // When both sides qualify, the back direction wins only if it is strictly
                        // nearer. For example, forward 5 and back 3 pick -dragDir; a tie keeps the
                        // forward direction.
                        if (isForwardOut)
                        {
                            if (distBack < distForward)
                            {
                                vDirToOuter = -dragDir;
                            }
                        }
                        else
                        {
                            vDirToOuter = -dragDir;
                        }
                    }
                }

                return isForwardOut || isBackOut;
            }
        }

        /// <summary>
        /// True when the owner wall has fewer than two related rings, the same test IsFacingOuter
        /// uses to choose its outer-wall rules.
        /// </summary>
        public bool IsEntryDoor()
        {
            Wall ownerWall = m_Owner as Wall;
            if (ownerWall == null) return false;

            int count = ownerWall.GetReleatedRingsCount();

            if (count < 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks every room that owns the wall's segment and returns true on the first exact,
        /// ordinal match with either of the two literal room names.
        /// </summary>
        public bool IsKitchenOrBathroom()
        {
            Wall ownerWall = m_Owner as Wall;
            if (ownerWall == null) return false;

            List<Room> rooms = ownerWall.GetOwner<Floor>().GetOwnerRooms(ownerWall.Segment);
            for (int i = 0; i < rooms.Count; ++i)
            {
                string roomName = rooms[i].RoomName;
                if (roomName.Equals("厨房") || roomName.Equals("卫生间"))
                {
                    return true;
                }
            }
            return false;
        }

        #region Serialize

        /// <summary>
        /// Reads XML in a fixed order: segment, Location, Rotation, Scale, optional Normal,
        /// optional CurverStartPoint, then the Resource node with Name and Size. A missing required
        /// value deletes the item and returns false. The drag info must already be in the spawn
        /// user data.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            Drag2DInfo info = GetDragInfo();
            m_Resource = new Resource();

            if (info == null)
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] No drag window&door info found!");
                DeleteMe();
                return false;
            }

            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
            CppSegment seg = SerializeInSegment(floor, parent);
            if (seg == null)
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] segment not found!");
                DeleteMe();
                return false;
            }
            Wall wall = floor.GetWall(seg);
            SetOwner(wall);

            Vector3 vLocation = Vector3.zero;
            if (!XmlWrapper.GetVector3(parent, "Location", out vLocation))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid location!");
                DeleteMe();
                return false;
            }
            // Location is stored as a world position, so the floor start height is subtracted to
            // get the base height above the floor.
            info.m_fBaseHeight = vLocation.y - floor.GetStartHeight();

            Quaternion rota = Quaternion.identity;
            if (!XmlWrapper.GetRotation(parent, "Rotation", out rota))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid rotation!");
                DeleteMe();
                return false;
            }

            Vector3 scale = Vector3.one;
            if (!XmlWrapper.GetVector3(parent, "Scale", out scale))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid scale!");
                DeleteMe();
                return false;
            }
            info.m_vScale = scale;

            // A missing normal, or one within 0.001 of zero, falls back to the negated wall
            // normal.
            Vector2 v;
            if (XmlWrapper.GetVector2(parent, "Normal", out v))
            {
                if (!CGMath.IsZeroVector2(v, 0.001f))
                {
                    info.m_DragItemNormal = v;
                }
                else
                {
                    info.m_DragItemNormal = -wall.GetNormal();
                }
            }
            else
            {
                info.m_DragItemNormal = -wall.GetNormal();
            }

            Vector2 curverStartPoint = Vector2.zero;
            if (XmlWrapper.GetVector2(parent, "CurverStartPoint", out curverStartPoint))
            {
                info.m_StartPoint = curverStartPoint;
            }

            XmlNode resNode = parent.SelectSingleNode("Resource");
            if (resNode == null)
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Resource node not found!");
                DeleteMe();
                return false;
            }

            info.m_strResPath = XmlWrapper.GetNodeValue(resNode, "Name");

            if (string.IsNullOrEmpty(info.m_strResPath))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid resource name found!");
                DeleteMe();
                return false;
            }

            if (!XmlWrapper.GetVector3(resNode, "Size", out info.m_vSize))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid size!");
                DeleteMe();
                return false;
            }

            // An empty AssetID means the model is loaded from a local path.
            bool isAssetBundle = false;
            string strID = XmlWrapper.GetNodeValue(resNode, "AssetID");
            if (string.IsNullOrEmpty(strID))
            {
                isAssetBundle = false;

                // The path is trimmed to start at the last WinDoor folder. For example,
                // "Assets/Res/WinDoor/door01.prefab" has that folder at index 11 of its directory
                // name, which leaves "WinDoor/door01.prefab". An index of 0 is already trimmed,
                // and -1 means no match, so neither changes the path.
                var idx = Path.GetDirectoryName(info.m_strResPath).LastIndexOf("WinDoor");
                if (idx > 0)
                {
                    info.m_strResPath = info.m_strResPath.Substring(idx);
                }
            }
            else
            {
                isAssetBundle = true;
                m_Resource.Guid = strID;
                m_Resource.X = info.m_vSize.x;
                m_Resource.Y = info.m_vSize.y;
                m_Resource.Z = info.m_vSize.z;

                info.m_resGuid = strID;
            }

            MaterialSerializeIn(resNode);

            m_SpawnInfo.SetSize(info.m_vSize);
            // The transform is applied directly from the file before UpdateWithDragInfo re-derives
            // it from the drag info.
            m_SpawnInfo.SetLocationInfo(vLocation, rota, scale);

            m_GameObject.transform.position = vLocation;
            m_GameObject.transform.localRotation = rota;
            m_GameObject.transform.localScale = scale;

            // Binds the drag info to the segment at the loaded 2D position, so UpdateWithDragInfo
            // sees the right segment and owner.
            info.SetSegmentAndPos(floor.OpLayer, seg, CGMath.Vector3ToVector2(vLocation));
            UpdateWithDragInfo();

            GetSpawnInfo().SetUserData(info);

            // Asset-bundle items start a placeholder and an async load from the resource record;
            // local items replace their model from the streaming-assets path.
            if (isAssetBundle)
            {
                StartLoading(info.m_vSize, m_SpawnInfo.GetPlaceType());
                TSingleton<SpawnManager>.Instance().StartToInitModelAsync(this, m_Resource, info);
            }
            else
            {
                var path = PathHelper.GetStreamAssetPath(info.m_strResPath);
                TSingleton<SpawnManager>.Instance().ReplaceModel(this, path, info.m_vSize, info);
            }

            // The hole materials are optional; when they are absent, the current materials are
            // kept.
            EmMaterial windowHoleMat = null;
            XmlWrapper.GetMaterial(parent, "WallHoleMaterial", out windowHoleMat);
            if (windowHoleMat != null)
            {
                m_WallHoleMaterial = windowHoleMat;
            }
            EmMaterial windowHoleBottomMatrial = null;
            XmlWrapper.GetMaterial(parent, "WallHoleBottomMaterial", out windowHoleBottomMatrial);
            if (windowHoleBottomMatrial != null)
            {
                m_WallHoleBottomMaterial = windowHoleBottomMatrial;
            }

            return true;
        }

        /// <summary>
        /// Follows the same steps and failure handling as SerializeIn. The difference is that the
        /// floor comes from the caller instead of the current floor, and no model load or
        /// StartLoading is started.
        /// </summary>
        public bool SerializeInForSmartHome(XmlDocument doc, XmlNode parent, Floor floor)
        {
            Drag2DInfo info = GetDragInfo();
            m_Resource = new Resource();

            if (info == null)
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] No drag window&door info found!");
                DeleteMe();
                return false;
            }

            CppSegment seg = SerializeInSegment(floor, parent);
            if (seg == null)
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] segment not found!");
                DeleteMe();
                return false;
            }
            Wall wall = floor.GetWall(seg);
            SetOwner(wall);

            Vector3 vLocation = Vector3.zero;
            if (!XmlWrapper.GetVector3(parent, "Location", out vLocation))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid location!");
                DeleteMe();
                return false;
            }
            info.m_fBaseHeight = vLocation.y - floor.GetStartHeight();

            Quaternion rota = Quaternion.identity;
            if (!XmlWrapper.GetRotation(parent, "Rotation", out rota))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid rotation!");
                DeleteMe();
                return false;
            }

            Vector3 scale = Vector3.one;
            if (!XmlWrapper.GetVector3(parent, "Scale", out scale))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid scale!");
                DeleteMe();
                return false;
            }
            info.m_vScale = scale;

            Vector2 v;
            if (XmlWrapper.GetVector2(parent, "Normal", out v))
            {
                if (!CGMath.IsZeroVector2(v, 0.001f))
                {
                    info.m_DragItemNormal = v;
                }
                else
                {
                    info.m_DragItemNormal = -wall.GetNormal();
                }
            }
            else
            {
                info.m_DragItemNormal = -wall.GetNormal();
            }

            Vector2 curverStartPoint = Vector2.zero;
            if (XmlWrapper.GetVector2(parent, "CurverStartPoint", out curverStartPoint))
            {
                info.m_StartPoint = curverStartPoint;
            }

            XmlNode resNode = parent.SelectSingleNode("Resource");
            if (resNode == null)
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Resource node not found!");
                DeleteMe();
                return false;
            }

            info.m_strResPath = XmlWrapper.GetNodeValue(resNode, "Name");

            if (string.IsNullOrEmpty(info.m_strResPath))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid resource name found!");
                DeleteMe();
                return false;
            }

            if (!XmlWrapper.GetVector3(resNode, "Size", out info.m_vSize))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid size!");
                DeleteMe();
                return false;
            }

            string strID = XmlWrapper.GetNodeValue(resNode, "AssetID");
            if (string.IsNullOrEmpty(strID))
            {
                var idx = Path.GetDirectoryName(info.m_strResPath).LastIndexOf("WinDoor");
                if (idx > 0)
                {
                    info.m_strResPath = info.m_strResPath.Substring(idx);
                }
            }
            else
            {
                m_Resource.Guid = strID;
                m_Resource.X = info.m_vSize.x;
                m_Resource.Y = info.m_vSize.y;
                m_Resource.Z = info.m_vSize.z;

                info.m_resGuid = strID;
            }

            MaterialSerializeIn(resNode);

            m_SpawnInfo.SetSize(info.m_vSize);
            m_SpawnInfo.SetLocationInfo(vLocation, rota, scale);

            m_GameObject.transform.position = vLocation;
            m_GameObject.transform.localRotation = rota;
            m_GameObject.transform.localScale = scale;

            info.SetSegmentAndPos(floor.OpLayer, seg, CGMath.Vector3ToVector2(vLocation));
            UpdateWithDragInfo();

            GetSpawnInfo().SetUserData(info);

            EmMaterial windowHoleMat = null;
            XmlWrapper.GetMaterial(parent, "WallHoleMaterial", out windowHoleMat);
            if (windowHoleMat != null)
            {
                m_WallHoleMaterial = windowHoleMat;
            }
            EmMaterial windowHoleBottomMatrial = null;
            XmlWrapper.GetMaterial(parent, "WallHoleBottomMaterial", out windowHoleBottomMatrial);
            if (windowHoleBottomMatrial != null)
            {
                m_WallHoleBottomMaterial = windowHoleBottomMatrial;
            }

            return true;
        }

        /// <summary>
        /// New-layer files give a segment id. Older files give start and end indices under RP,
        /// which the floor converts to a segment; int.Parse throws if those values are not
        /// integers.
        /// </summary>
        protected CppSegment SerializeInSegment(Floor floor, XmlNode parent)
        {
            CppSegment seg = null;

            if (TSingleton<House>.Instance().IsNewLayerVersion())
            {
                int nSegmentId;
                XmlWrapper.GetInt(parent, "SegmentId", out nSegmentId);
                seg = floor.OpLayer.GetSegmentByID(nSegmentId);
            }
            else
            {
                XmlNode segmentNode = parent.SelectSingleNode("RP");
                string strStart = XmlWrapper.GetNodeValue(segmentNode, "Start");
                string strEnd = XmlWrapper.GetNodeValue(segmentNode, "End");
                seg = floor.ConvertToNewSegment(int.Parse(strStart), int.Parse(strEnd));
            }

            return seg;
        }

        /// <summary>
        /// Writes only the SegmentId form, never the RP form, and writes every field that
        /// SerializeIn reads. The owner must be a wall and the drag info must be present.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            Drag2DInfo info = GetDragInfo();

            XmlWrapper.CreateAttribute(doc, parent, "type", info.m_eType.ToString());
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName.ToString());

            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            XmlWrapper.CreateNode(doc, parent, "SegmentId", wall.Segment.GetID().ToString());
            XmlWrapper.CreateVector3Node(doc, parent, "Location", m_SpawnInfo.GetPosition());
            XmlWrapper.CreateRotationNode(doc, parent, "Rotation", m_SpawnInfo.GetRotation());
            XmlWrapper.CreateVector3Node(doc, parent, "Scale", m_SpawnInfo.GetScale());

            XmlWrapper.CreateVector2Node(doc, parent, "Normal", info.m_DragItemNormal);
            XmlWrapper.CreateVector2Node(doc, parent, "CurverStartPoint", info.m_StartPoint);

            XmlNode resNode = XmlWrapper.CreateSubNode(doc, parent, "Resource");
            // The resource record's Guid replaces the drag info's whenever the record exists.
            string strGuid = info.m_resGuid;
            if (m_Resource != null)
            {
                strGuid = m_Resource.Guid;
            }

            XmlWrapper.CreateNode(doc, resNode, "AssetID", strGuid);
            XmlWrapper.CreateNode(doc, resNode, "Name", info.m_strResPath);
            XmlWrapper.CreateVector3Node(doc, resNode, "Size", m_SpawnInfo.GetSize());

            base.MaterialSerializeOut(doc, resNode);

            XmlWrapper.CreateNode(doc, parent, "Business", "");

            // The hole materials become child elements whose names match those SerializeIn reads
            // back.
            XmlNode winDoorHoleMaterialNode = doc.CreateNode(XmlNodeType.Element, "WallHoleMaterial", null);
            parent.AppendChild(winDoorHoleMaterialNode);
            m_WallHoleMaterial.SerializeOut(doc, winDoorHoleMaterialNode);

            XmlNode winDoorBottomHoleMaterialNode = doc.CreateNode(XmlNodeType.Element, "WallHoleBottomMaterial", null);
            parent.AppendChild(winDoorBottomHoleMaterialNode);
            m_WallHoleBottomMaterial.SerializeOut(doc, winDoorBottomHoleMaterialNode);
        }

        #endregion

        public override void SetOwner(MinoLix.LogicObject Owner)
        {
            base.SetOwner(Owner);
        }

        /// <summary>
        /// End points of the attached segment in 2D; both are zero when no segment is attached.
        /// They are the base of m_fRatio.
        /// </summary>
        protected Vector2 m_vBelongStart = Vector2.zero;
        protected Vector2 m_vBelongEnd = Vector2.zero;
        /// <summary>
        /// Created on the first CreateWallHoleBrushData call; DeleteMe uses its presence to decide
        /// whether the house needs rebuilding.
        /// </summary>
        protected BrushData m_WallHole;
        /// <summary>
        /// Returned by IsRotatable; false unless a subclass sets it.
        /// </summary>
        protected bool m_bRotatable;
        /// <summary>
        /// Defaults to State_X, the first enum value, so the first single-door quick rotate mirrors
        /// X.
        /// </summary>
        protected RotateAroundState m_eRotState;

        protected float m_fRatio;

        /// <summary>
        /// Both start as the default wall material, and ChangeMaterialPure or SerializeIn replaces
        /// them.
        /// </summary>
        protected EmMaterial m_WallHoleMaterial = DefaultProperty.WALL_MATERIAL;
        protected EmMaterial m_WallHoleBottomMaterial = DefaultProperty.WALL_MATERIAL;
        protected List<FaceInfo> m_Faces = new List<FaceInfo>();

        protected MinoLix.DatabaseTableObj.Resource m_Resource;
    }
}
