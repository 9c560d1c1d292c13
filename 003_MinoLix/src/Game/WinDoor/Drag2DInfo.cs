/*
 * Holds the 2D placement state of a door, window, wall hole or rail on a wall segment: centre
 * position, facing normal, a scale over a per-type base size, its textures and a draw quad. The
 * type constructor fills in per-type visuals, size, model path and base height. Placement then
 * goes through InitSegment, AttachSegment/AttachSegmentPure or SetSegmentAndPos, each ending in
 * UpdateDrawData, which rebuilds the quad with CaculateCorners and moves the two end handles.
 * Moving a handle and calling UpdatePoint feeds back into the centre and x scale. SetInvalidData
 * keeps a separate rejected position and quad, and m_bValid picks which pair the drawing getters
 * return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MinoLix.UI;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.Game.HouseManager;
using MinoLix.Core;

namespace MinoLix.Game.WinDoor
{
    /// <summary>
    /// Mutable end handle of a dragged item. Instances are reused by InitDragData, so anything
    /// holding a handle sees later moves.
    /// </summary>
    public class DraggalbeItemCorner
    {
        public DraggalbeItemCorner(Vector2 vPoint)
        {
            Point = vPoint;
        }

        public Vector2 Point { get; set; }

        /// <summary>
        /// Both operators work on the wrapped points and return a plain Vector2, so UpdatePoint can
        /// take (DragStart + DragEnd) * 0.5f as the midpoint.
        /// </summary>
        public static Vector2 operator -(DraggalbeItemCorner lhs, DraggalbeItemCorner rhs)
        {
            return lhs.Point - rhs.Point;
        }

        public static Vector2 operator +(DraggalbeItemCorner lhs, DraggalbeItemCorner rhs)
        {
            return lhs.Point + rhs.Point;
        }
    }

    
    public class Drag2DInfo
    {
        /// <summary>
        /// Indexed by the integer value of the DragType in GetWinDoorTypeName, so entries follow
        /// the enum's numeric order from SingleDoor to FrenchWindow.
        /// </summary>
        private static string[] s_WinDoorTypeName = { "单开门", "双开门", "移门", "普通窗", "飘窗", "落地窗"};
        /// <summary>
        /// Scale starts at one, so the width of a new item is its base size x. m_bValid stays false
        /// until a placement call sets it, and until then GetDrawQuad returns the invalid quad,
        /// which is null.
        /// </summary>
        public Drag2DInfo(DragType eType)
        {
            m_eType = eType;
            switch (m_eType)
            {
                case DragType.SingleDoor:
                    m_Image = DefaultProperty.NORMAL_SINGLE_DOOR_TEXTURE;
                    m_HoverImage = DefaultProperty.HOVER_SINGLE_DOOR_TEXTURE;
                    m_SelectedImage = DefaultProperty.SELECTED_SINGLE_DOOR_TEXTURE;
                    m_InvalidImage = DefaultProperty.ERROR_SINGLE_DOOR_TEXTURE;
                    m_vSize = DefaultProperty.SINGLE_DOOR_SIZE;
                    m_strResPath = DefaultProperty.SINGLE_DOOR_PATH;
                    m_fBaseHeight = 0;
                    break;
                case DragType.DoubleDoor:
                    m_Image = DefaultProperty.NORMAL_DOUBLE_DOOR_TEXTURE;
                    m_HoverImage = DefaultProperty.HOVER_DOUBLE_DOOR_TEXTURE;
                    m_SelectedImage = DefaultProperty.SELECTED_DOUBLE_DOOR_TEXTURE;
                    m_InvalidImage = DefaultProperty.ERROR_DOUBLE_DOOR_TEXTURE;
                    m_vSize = DefaultProperty.DOUBLE_DOOR_SIZE;
                    m_strResPath = DefaultProperty.DOUBLE_DOOR_PATH;
                    m_fBaseHeight = 0;
                    break;
                case DragType.MoveableDoor:
                    m_Image = DefaultProperty.NORMAL_MOVE_DOOR_TEXTURE;
                    m_HoverImage = DefaultProperty.HOVER_MOVE_DOOR_TEXTURE;
                    m_SelectedImage = DefaultProperty.SELECTED_MOVE_DOOR_TEXTURE;
                    m_InvalidImage = DefaultProperty.ERROR_MOVE_DOOR_TEXTURE;
                    m_vSize = DefaultProperty.MOVE_DOOR_SIZE0;
                    m_strResPath = DefaultProperty.MOVE_DOOR_PATH0;
                    m_fBaseHeight = 0;
                    break;
                case DragType.NormalWindow:
                    m_Image = DefaultProperty.NORMAL_WINDOW_TEXTURE;
                    m_HoverImage = DefaultProperty.HOVER_WINDOW_TEXTURE;
                    m_SelectedImage = DefaultProperty.SELECTED_WINDOW_TEXTURE;
                    m_InvalidImage = DefaultProperty.ERROR_WINDOW_TEXTURE;
                    m_vSize = DefaultProperty.WINDOW_SIZE;
                    m_strResPath = DefaultProperty.WINDOW_PATH;
                    m_fBaseHeight = 0.9f;
                    break;
                case DragType.BayWindow:
                    m_Image = DefaultProperty.NORMAL_BAY_WINDOW_TEXTURE;
                    m_HoverImage = DefaultProperty.HOVER_BAY_WINDOW_TEXTURE;
                    m_SelectedImage = DefaultProperty.SELECTED_BAY_WINDOW_TEXTURE;
                    m_InvalidImage = DefaultProperty.ERROR_BAY_WINDOW_TEXTURE;
                    m_vSize = DefaultProperty.BAY_WINDOW_SIZE0;
                    m_strResPath = DefaultProperty.BAY_WINDOW_PATH0;
                    m_fBaseHeight = 0.5f;
                    break;
                case DragType.FrenchWindow:
                    m_Image = DefaultProperty.NORMAL_FRENCH_WINDOW_TEXTURE;
                    m_HoverImage = DefaultProperty.HOVER_FRENCH_WINDOW_TEXTURE;
                    m_SelectedImage = DefaultProperty.SELECTED_FRENCH_WINDOW_TEXTURE;
                    m_InvalidImage = DefaultProperty.ERROR_FRENCH_WINDOW_TEXTURE;
                    m_vSize = DefaultProperty.FRENCH_WINDOW_SIZE;
                    m_strResPath = DefaultProperty.FRENCH_WINDOW_PATH;
                    m_fBaseHeight = 0f;
                    break;
                // A wall hole has no model path and a unit size, so its real extent comes only
                // from the scale set later.
                case DragType.WallHole:
                    m_Image = DefaultProperty.NORMAL_WALLHOLE_TEXTURE;
                    m_HoverImage = DefaultProperty.HOVER_WALLHOLE_TEXTURE;
                    // Wall holes and rails reuse the hover texture as the selected texture.
                    m_SelectedImage = DefaultProperty.HOVER_WALLHOLE_TEXTURE;
                    m_InvalidImage = DefaultProperty.ERROR_WALLHOLE_TEXTURE;
                    m_vSize = Vector3.one;
                    m_strResPath = null;
                    m_fBaseHeight = 0.5f;
                    break;  
                case DragType.Rail:
                    m_Image = DefaultProperty.NORMAL_RAILING_TEXTURE;
                    m_HoverImage = DefaultProperty.HOVER_RAILING_TEXTURE;
                    m_SelectedImage = DefaultProperty.HOVER_RAILING_TEXTURE;
                    m_InvalidImage = DefaultProperty.ERROR_RAILING_TEXTURE;
                    m_vSize = DefaultProperty.RAIL_SIZE;
                    m_strResPath = DefaultProperty.RAIL_PATH;
                    m_fBaseHeight = 0.15f;
                    break;
                default:
                    // Any other DragType is rejected, so only these eight types can be built.
                    throw new System.Exception("Invalid windoor type : " + eType.ToString());
            }
        }



        public Drag2DInfo(Drag2DInfo copy, bool bDeepCopy = true)
        {
            m_eType = copy.m_eType;
            m_Image = copy.m_Image;
            m_HoverImage = copy.m_HoverImage;
            m_SelectedImage = copy.m_SelectedImage;
            m_InvalidImage = copy.m_InvalidImage;
            m_vSize = copy.m_vSize;
            m_vScale = copy.m_vScale;
            m_bConvex = copy.m_bConvex;
            m_fBaseHeight = copy.m_fBaseHeight;
            m_strResPath = copy.m_strResPath;
            m_vPos = copy.m_vPos;
            AttachedSeg = copy.AttachedSeg;
            m_resGuid = copy.m_resGuid;
            m_upWallHeight = copy.m_upWallHeight;
            m_StartPoint = copy.m_StartPoint;
            m_DoorType = copy.m_DoorType;
            IsReverseSegNormal = copy.IsReverseSegNormal;
            // A shallow copy takes only the placement and model data. Its handles, draw quads and
            // validity stay at their defaults until the data is rebuilt. A deep copy gets its own
            // handle objects and quads, built from the source's positions, and resets the images
            // from the type.
            if (bDeepCopy)
            {
                DragStart = copy.DragStart != null ? new DraggalbeItemCorner(copy.DragStart.Point) : null;
                DragEnd = copy.DragEnd != null ? new DraggalbeItemCorner(copy.DragEnd.Point) : null;
                m_DragItemNormal = copy.m_DragItemNormal;
                m_bValid = copy.m_bValid;
                m_vInvalidPos = copy.m_vInvalidPos;
                m_bInvalidOnWall = copy.m_bInvalidOnWall;
                Vector2 vUp, vDown, vLeft, vRight;
                if (copy.m_DrawData != null)
                {
                    CaculateCorners(AttachedSeg, out vUp, out vDown, out vLeft, out vRight);
                    m_DrawData = new Quad2D(m_vPos, vUp, vDown, vLeft, vRight);
                }
                if (copy.m_InvalidDrawData != null)
                {
                    CaculateCorners(m_bInvalidOnWall ? AttachedSeg : null, out vUp, out vDown, out vLeft, out vRight);
                    m_InvalidDrawData = new Quad2D(m_vInvalidPos, vUp, vDown, vLeft, vRight);
                }
                // There is no default case, so a type not listed keeps the textures copied above.
                switch (m_eType)
                {
                    case DragType.SingleDoor:
                        m_Image = DefaultProperty.NORMAL_SINGLE_DOOR_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_SINGLE_DOOR_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_SINGLE_DOOR_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_SINGLE_DOOR_TEXTURE;
                        break;
                    case DragType.DoubleDoor:
                        m_Image = DefaultProperty.NORMAL_DOUBLE_DOOR_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_DOUBLE_DOOR_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_DOUBLE_DOOR_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_DOUBLE_DOOR_TEXTURE;
                        break;
                    case DragType.MoveableDoor:
                        m_Image = DefaultProperty.NORMAL_MOVE_DOOR_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_MOVE_DOOR_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_MOVE_DOOR_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_MOVE_DOOR_TEXTURE;
                        break;
                    case DragType.NormalWindow:
                        m_Image = DefaultProperty.NORMAL_WINDOW_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_WINDOW_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_WINDOW_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_WINDOW_TEXTURE;
                        break;
                    case DragType.BayWindow:
                        m_Image = DefaultProperty.NORMAL_BAY_WINDOW_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_BAY_WINDOW_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_BAY_WINDOW_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_BAY_WINDOW_TEXTURE;
                        break;
                    case DragType.FrenchWindow:
                        m_Image = DefaultProperty.NORMAL_FRENCH_WINDOW_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_FRENCH_WINDOW_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_FRENCH_WINDOW_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_FRENCH_WINDOW_TEXTURE;
                        break;
                    case DragType.WallHole:
                        m_Image = DefaultProperty.NORMAL_WALLHOLE_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_WALLHOLE_TEXTURE;
                        m_SelectedImage = DefaultProperty.HOVER_WALLHOLE_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_WALLHOLE_TEXTURE;
                        break;
                    case DragType.Rail:
                        m_Image = DefaultProperty.NORMAL_RAILING_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_RAILING_TEXTURE;
                        m_SelectedImage = DefaultProperty.HOVER_RAILING_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_RAILING_TEXTURE;
                        break;
                }
            }
        }

        /// <summary>
        /// Needs a non-null AttachedSeg. On a circular curve the normal points from the circle
        /// centre through the item's position. Otherwise it is the perpendicular of the
        /// first-to-last point direction of the segment, so the segment must return at least one
        /// point.
        /// </summary>
        public void UpdateNormal()
        {
            if (AttachedSeg is CppCircleCurve)
            {
                Vector2 vCenter = House.Instance().GetCurrentFloor().OpLayer.GetCircleCurveCenterPoint(AttachedSeg as CppCircleCurve);
                m_DragItemNormal = (m_vPos - vCenter).normalized;
            }
            else
            {
                List<Vector2> lsPoint = AttachedSeg.GetPoints();
                m_DragItemNormal = CGMath.VectorNormal(lsPoint[lsPoint.Count - 1] - lsPoint[0]);
            }
            
            // Replays the side chosen in InitSegment or SetSegmentAndPos, where the flag is set
            // when the item normal is opposite the segment normal.
            if(IsReverseSegNormal)
            {
                m_DragItemNormal = -m_DragItemNormal;
            }
        }
        // 在高清模式下面创建空的item
        public static LogicObject CreateEmpty(string type)
        {
            // The string is compared with each DragType name. An unmatched name returns null.
            LogicObject ret = null;
            if (type == DragType.SingleDoor.ToString())    
            {
                Drag2DInfo info = new Drag2DInfo(DragType.SingleDoor);
                ret = Spawn3D.Spawn<SingleDoor>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.DoubleDoor.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.DoubleDoor);
                ret = Spawn3D.Spawn<DoubleDoor>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.MoveableDoor.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.MoveableDoor);
                ret = Spawn3D.Spawn<MoveableDoor>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.NormalWindow.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.NormalWindow);
                ret = Spawn3D.Spawn<NormalWindow>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.BayWindow.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.BayWindow);
                ret = Spawn3D.Spawn<BayWindow>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.FrenchWindow.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.FrenchWindow);
                ret = Spawn3D.Spawn<FrenchWindow>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.WallHole.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.WallHole);
                // Wall holes are spawned with PlaceType.Floor and rails with PlaceType.HandRail,
                // unlike the doors and windows above.
                ret = Spawn3D.Spawn<WallHole>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.Floor);
            }
            else if (type == DragType.Rail.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.Rail);
                ret = Spawn3D.Spawn<Rail>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.HandRail);
            }
            return ret;
        }
        public CppSegment GetAttachSeg()
        {
            return AttachedSeg;
        }

        /// <summary>
        /// Takes the sign of the source x scale as mirroring and sets this x scale so the width
        /// matches the source in this item's own base size. For example, a source width of 1.8 with
        /// a negative x scale and m_vSize.x of 0.9 gives m_vScale.x = -2.
        /// </summary>
        public void Copy3DData(CppOperationLayer layer, Drag2DInfo copy)
        {
            float tmp = Mathf.Sign(copy.m_vScale.x);
            float width = copy.GetWidth();
            m_vScale.x = width / m_vSize.x * tmp;
            m_vScale.y = copy.m_vScale.y;
            m_vScale.z = copy.m_vScale.z;
            // AttachSegment returns early when the position and segment are already the same, in
            // which case the quad is not rebuilt here.
            AttachSegment(layer, copy.AttachedSeg, copy.m_vPos);
        }

        public Texture2D GetImage()
        {
            // The invalid texture is shown only for an invalid placement that is still on a wall.
            // An invalid placement off any wall draws the normal image.
            if (!m_bValid && m_bInvalidOnWall)
                return m_InvalidImage;
            else
                return m_Image;
        }

        public bool IsValid()
        {
            // An invalid placement counts as valid when it is not on a wall, matching the texture
            // choice in GetImage.
            return m_bValid || !m_bInvalidOnWall;
        }

        public bool IsDoor()
        {
            // Relies on the enum order: every type up to and including MoveableDoor is a door.
            return m_eType <= DragType.MoveableDoor;
        }

        public bool IsWindow()
        {
            // Windows are the types after MoveableDoor up to and including FrenchWindow in enum
            // order.
            return m_eType > DragType.MoveableDoor && m_eType <= DragType.FrenchWindow;
        }

        public Texture2D GetHoverImage()
        {
            return m_HoverImage;
        }

        public Texture2D GetSelectedImage()
        {
            return m_SelectedImage;
        }

        public Vector2 GetDrawPosition()
        {
            // Uses m_bValid alone, unlike IsValid, so an invalid item off a wall still draws at
            // its invalid position.
            if (!m_bValid)
                return m_vInvalidPos;
            else
              return  m_vPos ;
        }
        
        public float GetBaseHeight()
        {
            return m_fBaseHeight;
        }

        public Vector3 GetScale()
        {
            return m_vScale;
        }

        public void SetScale(Vector3 vScale)
        {
           m_vScale = vScale;
        }
        
        /// <summary>
        /// The x scale's sign carries mirroring, so width, height and thickness use the absolute
        /// value of scale times base size.
        /// </summary>
        public float GetWidth()
        {
            return Mathf.Abs(m_vScale.x*m_vSize.x);
        }

        public float GetHeight()
        {
            return Mathf.Abs(m_vScale.y*m_vSize.y);
        }

        public float GetThick()
        {
            return Mathf.Abs(m_vScale.z*m_vSize.z);
        }
        
        /// <summary>
        /// Keeps the sign of the z scale, unlike GetThick.
        /// </summary>
        public float GetWallHoleThick()
        {
            return m_vScale.z * m_vSize.z;
        }

        /// <summary>
        /// The height passed on is the caller's start height plus this type's base height. For
        /// example, a start of 3.0 with a normal window's 0.9 gives 3.9.
        /// </summary>
        public Vector3 Get3DPosition(float fStartHeight)
        {
            return  CGMath.Vector2ToVector3(m_vPos, fStartHeight + m_fBaseHeight);
        }

        public Vector3 GetSize()
        {
            return m_vSize;
        }

       public void SetSize(Vector3 vSize)
        {
            m_vSize = vSize;
        }  

        public void SetvPos(Vector2 vPos)
        {
            m_vPos = vPos;
        }

        public Vector2 GetvPos()
        {
            return m_vPos;
        }

        public void SetBaseHeight(float height)
        {
            // Rounds to four decimals through text formatting and parsing in the same culture, so
            // 0.123456 becomes 0.1235.
            height = float.Parse(height.ToString("f4"));
            m_fBaseHeight = height;
        }

        public Quad2D GetDrawQuad()
        {
            // Pairs with GetDrawPosition: an invalid item returns the quad built by
            // SetInvalidData.
            if (!m_bValid)
                return m_InvalidDrawData;
            else
                return m_DrawData;
        }


        /// <summary>
        /// Recomputes the corners from AttachedSeg and the current normal and scale, then updates
        /// the existing quad in place or creates it on first use.
        /// </summary>
        public void UpdateDrawData()
        {
            Vector2 vUp, vDown, vLeft, vRight;

            CaculateCorners(AttachedSeg, out vUp, out vDown, out vLeft, out vRight);

            if(m_DrawData!=null)
            {
                m_DrawData.UpdateVertices(m_vPos, vUp, vDown, vLeft, vRight);
            }
            else
            {
                m_DrawData=new Quad2D(m_vPos, vUp, vDown, vLeft, vRight);
            }

            // Update dragdata
            InitDragData(m_vPos, vRight.normalized);
        }

        public void AttachSegment(CppOperationLayer layer,CppSegment seg, Vector2 vPos)
        {
            // Skips all work when the item is within 0.01 of the same spot on the same segment.
            if (CGMath.IsSameVector(vPos, m_vPos,0.01f) && seg == AttachedSeg)
                return;

            AttachSegmentPure(seg, vPos);
        }

        /// <summary>
        /// Always marks the item valid. With a null segment the old normal is kept, and
        /// CaculateCorners falls back to fixed axes.
        /// </summary>
        public void AttachSegmentPure(CppSegment seg, Vector2 vPos)
        {
            AttachedSeg=seg;
            m_vPos = vPos;
            m_bValid = true;
            if (AttachedSeg != null)
            {
                UpdateNormal();
            }
            UpdateDrawData();
        }

        public void InitSegment(CppOperationLayer layer,CppSegment seg,Vector2 vPos)
        {
            if (CGMath.IsSameVector(vPos, m_vPos,0.01f) && seg == AttachedSeg)
                return;

            AttachedSeg = seg;
            m_vPos = vPos;
            m_bValid = true;
            if(AttachedSeg!=null)
            {
                // Unlike UpdateNormal, which derives the normal from segment points, this takes
                // the normal from the operation layer. For straight segments it is the negated
                // face-ring normal.
                if(AttachedSeg is CppCircleCurve)
                {
                    Vector2 vCenter = layer.GetCircleCurveCenterPoint(AttachedSeg as CppCircleCurve);
                    m_DragItemNormal = (m_vPos - vCenter).normalized;
                }
                else
                {
                    m_DragItemNormal = -layer.GetSegmentFaceRingNormal(AttachedSeg);
                    // The flag is true when the item normal is opposite the plain segment normal,
                    // with the sum within 0.001 of zero. UpdateNormal uses it later to keep the
                    // same side. On circular curves the flag is left unchanged.
                    IsReverseSegNormal = CGMath.IsZeroVector2(m_DragItemNormal + layer.GetSegmentNormal(AttachedSeg),0.001f);
                }
            }
            UpdateDrawData();
        }

        /// <summary>
        /// 通过Control点的时候还原设置的时候，设置normal，注意如果特殊的情况。直接处理把
        /// </summary>
        public void SetSegmentAndPos(CppOperationLayer layer, CppSegment seg, Vector2 vPos)
        {
            AttachedSeg = seg;
            m_vPos = vPos;
            m_bValid = true;
            if(!(seg is CppCircleCurve))
            {
                IsReverseSegNormal = CGMath.IsZeroVector2(m_DragItemNormal + layer.GetSegmentNormal(AttachedSeg), 0.001f);
            }
            UpdateDrawData();
        }

        /// <summary>
        /// A null segment means the rejected spot is off any wall, and its corners then use the
        /// fixed down and right axes.
        /// </summary>
        public void SetInvalidData(CppSegment seg,Vector2 vPos)
        {
            m_vInvalidPos = vPos;
            m_bInvalidOnWall = (seg != null);
            Vector2 vUp, vDown, vLeft, vRight;
            CaculateCorners(seg, out vUp, out vDown, out vLeft, out vRight);

            if(m_InvalidDrawData!=null)
            {
                
                m_InvalidDrawData.UpdateVertices(m_vInvalidPos, vUp, vDown, vLeft, vRight);
            }
            else
            {
                m_InvalidDrawData=new Quad2D(m_vInvalidPos, vUp, vDown, vLeft, vRight);
            }

            // The handles are re-centred on the last valid position m_vPos, not on the rejected
            // one, using the rejected quad's right direction.
            InitDragData(m_vPos, vRight.normalized);
            // The item is marked invalid last, so the getters switch to the invalid position and
            // quad from here on.
            m_bValid = false;
        }


        /// <summary>
        /// Returns four offsets for a quad. vDown and vUp lie along the normal on either side, and
        /// vLeft and vRight lie along the wall at half the width. Reads the current floor from the
        /// House singleton.
        /// </summary>
        private void CaculateCorners(CppSegment seg, out Vector2 vUp, out Vector2 vDown, out Vector2 vLeft, out Vector2 vRight)
        {
            Floor floor = House.Instance().GetCurrentFloor();
            CppOperationLayer opLayer = floor.OpLayer;

            float len1 = 0;
            float len2 = GetWidth();
            float halfWidth = len2 * 0.5f;
            Vector2 vDown2d = Vector2.down;
            Vector2 vRight2d = Vector2.right;

            if (seg == null)
            {
                // Off any wall, half the default wall thickness is used along screen-down, and the
                // width runs along screen-right.
                len1 = DefaultProperty.WALL_THICKNESS * 0.5f;
            }
            else
            {
                len1 = floor.GetSegmentExtent(seg) * 0.5f;
                // A negative z scale flips the item to the other face of the wall. The right axis
                // flips with the x sign times the z sign, so mirroring stays consistent on both
                // faces.
                vDown2d = m_DragItemNormal * Mathf.Sign(GetScale().z);
                vRight2d = CGMath.VectorNormal(vDown2d) * Mathf.Sign(GetScale().x)* Mathf.Sign(GetScale().z);
            }

            // The up reach defaults to half the wall extent. For a single door it is the width
            // minus that, for a double door half of that, and for a bay window the thickness minus
            // that. It is then raised to at least half the wall extent.
            float vUpLen = len1;
            if (m_eType == DragType.SingleDoor)
            {
                vUpLen = len2 - len1;
            }
            else if (m_eType == DragType.DoubleDoor)
            {
                vUpLen = (len2 - len1) * 0.5f;
            }
            else if (m_eType == DragType.BayWindow)
            {
                vUpLen = GetThick() - len1;
            }

            vUpLen = vUpLen < len1 ? len1: vUpLen;

            // Example: a single door 0.9 wide on a wall with extent 0.24 gives len1 = 0.12 and an
            // up reach of 0.78. vUp is the normal times 0.78, vDown is the normal times -0.12, and
            // vLeft and vRight are ±0.45 along the wall.
            vUp = vDown2d * vUpLen;
            vDown = -vDown2d * len1;
            vLeft = -vRight2d * halfWidth;
            vRight = vRight2d * halfWidth;
        }

        /// <summary>
        /// Updates existing handle objects in place when present, and creates them only on the
        /// first call.
        /// </summary>
        private void InitDragData(Vector2 vPos, Vector2 vDir)
        {
            float len = GetWidth() * 0.5f;

            if (DragStart != null)
            {
                DragStart.Point = vPos - vDir * len;
            }
            else
            {
                DragStart = new DraggalbeItemCorner(vPos - vDir * len);
            }

            if (DragEnd != null)
            {
                DragEnd.Point = vPos + vDir * len;
            }
            else
            {
                DragEnd = new DraggalbeItemCorner(vPos + vDir * len);
            }
        }

        /// <summary>
        /// Clears both flags, so GetImage, IsValid and the draw getters go back to the valid data.
        /// </summary>
        public void ResetValid()
        {
            m_bValid= true;
            m_bInvalidOnWall=false;
        }

        /// <summary>
        /// Inverse of InitDragData: the centre becomes the handle midpoint and the x scale becomes
        /// the handle distance over the base size x, keeping its sign. For example, handles at
        /// (0,0) and (1.8,0) with size x 0.9 and scale x -1 give centre (0.9,0) and scale x -2.
        /// </summary>
        public void UpdatePoint()
        {
            m_vPos = (DragStart + DragEnd) * 0.5f;
            float sign = Mathf.Sign(m_vScale.x);
            float scalex = Vector2.Distance(DragStart.Point, DragEnd.Point)/m_vSize.x*sign;
            m_vScale.x = scalex; 
            // UpdateDrawData then lays the handles out again along the recomputed right direction.
            UpdateDrawData();
        }

        /// <summary>
        /// Checks whether this item centred at vNewPos would collide with the other doors, windows,
        /// wall holes and rails on the same wall. A null wall always allows the move.
        /// </summary>
        public bool TestCanMove(Wall wall,Vector2 vNewPos)
        {
            if (wall == null)
                return true;
            
            List<WinDoorBase> lsWinDoors= wall.GetOwner<Floor>().GetWinDoors(wall);
            List<WallHole> lsWallHoles = wall.GetOwner<Floor>().GetWallHoles(wall);
            List<Rail> lsRails = wall.GetOwner<Floor>().GetRails(wall);
            
            List<Draggable2DItem> lsDragItem=new List<Draggable2DItem>();

            for (int i = 0; i < lsWinDoors.Count; i++)
            {
                lsDragItem.Add(lsWinDoors[i]);
            }

            for (int i = 0; i < lsWallHoles.Count; i++)
            {
                lsDragItem.Add(lsWallHoles[i]);
            }
            
            for (int i = 0; i < lsRails.Count; i++)
            {
                lsDragItem.Add(lsRails[i]);
            }

            // True condition
            if (lsDragItem.Count <1 || 
                (lsDragItem.Count == 1 && lsDragItem[0].GetDragInfo() == this))
                return true;

            // This item's span runs half its width either side of vNewPos along the wall
            // direction. Other items use their current centres along that same direction.
            float fLen = GetWidth()*0.5f;

            Vector2 vDir = wall.GetDir();
            Vector2 vOffset = vDir * fLen;
            Vector2 vS0 = vNewPos - vOffset;
            Vector2 vE0 = vNewPos + vOffset;

            for (int i = 0; i < lsDragItem.Count;i++)
            {
                if (lsDragItem[i].GetDragInfo() != this)
                {
                    Drag2DInfo info2 = lsDragItem[i].GetDragInfo();
                    vOffset = vDir * info2.GetWidth() * 0.5f;
                    Vector2 vS1 = info2.m_vPos - vOffset;
                    Vector2 vE1 = info2.m_vPos + vOffset;
                    float fCut;
                    // A move is rejected only when the overlap test succeeds and reports a cut
                    // below 0.001. Other overlap results allow the move.
                    if (CGMath.SegmentOverlapTest(vS0, vE0, vS1, vE1, out fCut))
                    {
                        if (fCut < 0.001f)
                            return false;
                    }
                }
            }
            return true;
        }

		public static string GetWinDoorTypeName(DragType eType)
		{
			// Returns an empty string for any type outside SingleDoor through FrenchWindow, so
			// wall holes and rails outside that range get no name here.
			if( eType < DragType.SingleDoor || eType > DragType.FrenchWindow )
			{
				return "";
			}
            int index = (int)eType;
			return s_WinDoorTypeName[index];
		}
        

        internal DragType m_eType;

        /// <summary>
        /// Centre of the item in floor-plan 2D coordinates. It is also the midpoint of DragStart
        /// and DragEnd after UpdatePoint.
        /// </summary>
        internal Vector2 m_vPos = Vector2.zero;

        /// <summary>
        /// Base model size per type. Width, height and thickness are this size times the absolute
        /// scale.
        /// </summary>
        internal Vector3 m_vSize = Vector3.zero;

        /// <summary>
        /// The sign of x marks mirroring, and the sign of z selects the wall face in
        /// CaculateCorners.
        /// </summary>
        internal Vector3 m_vScale = Vector3.one;

        internal Texture2D m_Image;

        internal Texture2D m_HoverImage;

        internal Texture2D m_SelectedImage;

        internal Texture2D m_InvalidImage;

        internal string m_strResPath = "";

        /// <summary>
        /// End handles along the wall, kept half a width either side of the centre by InitDragData.
        /// </summary>
        internal DraggalbeItemCorner DragStart;

        internal DraggalbeItemCorner DragEnd;

        internal CppSegment AttachedSeg = null;

        internal bool m_bConvex;

        /// <summary>
        /// Height of the item above the start height passed to Get3DPosition.
        /// </summary>
        internal float m_fBaseHeight;

        internal Quad2D m_DrawData;

        /// <summary>
        /// Unit direction the item faces on its segment. It is set by UpdateNormal or InitSegment
        /// and scaled by the z sign in CaculateCorners.
        /// </summary>
        internal Vector2 m_DragItemNormal = Vector2.zero;

        internal string m_resGuid;
        internal float m_upWallHeight;
        
        /// <summary>
        /// True when the item normal is opposite the segment normal on straight segments.
        /// UpdateNormal negates its result when this is set.
        /// </summary>
        internal bool IsReverseSegNormal;

        internal Vector2 m_StartPoint = Vector2.zero;
        
        internal DoorType m_DoorType;
        
        /// <summary>
        /// Chooses between the valid position and quad and the invalid ones in the drawing getters.
        /// </summary>
        internal bool m_bValid;

        internal Quad2D m_InvalidDrawData;

        internal Vector2 m_vInvalidPos = Vector2.zero;

        /// <summary>
        /// True when the rejected position from SetInvalidData lies on a wall, which decides the
        /// texture in GetImage and the result of IsValid.
        /// </summary>
        internal bool m_bInvalidOnWall;
    }
}
