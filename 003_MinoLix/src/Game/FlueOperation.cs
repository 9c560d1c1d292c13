/*
 * Runs the 2D editing of flues as a singleton state machine: creating, selecting, dragging,
 * copying, deleting and drawing. m_OpeType and m_bInOperation hold the current mode, and Update is
 * fed the cursor position and press state to either start a drag, move the dragged flue or refresh
 * the creation preview. Creation runs BeginCreateFlue, then Update calls that refresh a
 * default-size preview quad, then EndCreateOperation, which builds the real flue. A drag runs
 * BeginDragFlue, which starts a FlueMoveAction, then Update calls, then EndOpeStep, which ends
 * that action. Positions snap to the corners and edges of the room under the cursor, and during a
 * drag every flue and pillar on the current floor is re-checked for overlap.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.GPCWrapper;
using MinoLix.HSAction;
using MinoLix.UIMgr;
using UnityEngine;
using System.Collections.Generic;
using MinoLix;
using System.Linq;

namespace MinoLix.Game
{
    /// <summary>
    /// 屋顶火箭筒操作
    /// </summary>
    public class FlueOperation : TSingleton<FlueOperation>
    {
        // 火箭筒头部图片/绘图数据
        private Texture2D m_NormalImage;
        /// <summary>
        /// This and the other textures are loaded lazily from DefaultProperty by their getters.
        /// </summary>
        private Texture2D m_HoverImage;
        private Texture2D m_ErrorImage;
        // 编辑火箭筒
        private Flue m_SelectedFlue;
        /// <summary>
        /// Preview quad for a flue being created; it is created once and then updated in place.
        /// </summary>
        private Quad2D m_DrawData;

        private EStructure2DOperation m_OpeType = EStructure2DOperation.None;

        private Vector2 m_DefaultSize = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Offset from the cursor to the flue centre, captured when a drag starts so the flue keeps
        /// its place relative to the cursor instead of jumping to it.
        /// </summary>
        private Vector2 m_vDPos = Vector2.zero;
        protected bool m_bInOperation = false;
        /// <summary>
        /// Distance passed to the CGMath zero tests when snapping to room corners and edges.
        /// </summary>
        private float m_fAbsorbTolerance = 0.06f;
        private Vector2 m_vCurPos = Vector2.zero;
        #region 主操作

        #region Copy
        /// <summary>
        /// The copy is placed on the original's position and dragged at once, keeping the cursor
        /// offset to the original's centre.
        /// </summary>
        public void BeginCopy(Vector2 vPos, Flue flue)
        {
            Flue newFlue = Copy(flue);

            m_bInOperation = true;
            m_vCurPos = vPos;
            // 立即开始拖拽操作
            BeginDragFlue(newFlue, vPos);
        }

        public Flue Copy(Flue flue)
        {
            Floor floor = flue.GetOwner<Floor>();
            Flue newFlue = NewFlue(floor, flue.Get2DPos());
            // Only position, size and angle are carried over; these go through the setters so the
            // outline and brush are rebuilt and observers are notified.
            newFlue.SetSize(flue.GetSize());
            newFlue.SetAngle(flue.GetAngle());
            return newFlue;
        }
        #endregion
        // 编辑火箭筒
        public void BeginCreateFlue(Vector2 vPos)
        {
            // The preview always uses the default size and no rotation.
            m_OpeType = EStructure2DOperation.Add;
            m_bInOperation = true;
            m_vCurPos = vPos;
            UpdateDrawDataOnCreateFlue();
        }

        public void BeginDragFlue(Flue flue, Vector2 vPos)
        {
            m_SelectedFlue = flue;
            m_bInOperation = true;
            m_OpeType = EStructure2DOperation.Move;
            // Example: a flue at (2,3) pressed at (1.8,3.1) gives an offset of (0.2,-0.1).
            m_vDPos = m_SelectedFlue.Get2DPos() - vPos;
            // EndOpeStep closes this action when the mode is still Move.
            FlueMoveAction.Begin( m_SelectedFlue );
        }

        public void SelectFlue(Flue flue)
        {
            m_SelectedFlue = flue;
            m_OpeType = EStructure2DOperation.Selected;
        }

        public void ClearSelected()
        {

            m_SelectedFlue = null;
        }

        /// <summary>
        /// 完成新建火箭筒，并返回
        /// </summary>
        /// <returns></returns>
        public Flue EndCreateOperation()
        {
            // m_vCurPos has already been snapped by the last preview update.
            Floor floor = House.Instance().GetCurrentFloor();
            Flue flue = NewFlue(floor, m_vCurPos);
            EndOperation();
            return flue;
        }

        public void EndOpeStep()
        {
            // In Move mode the move action is closed; with no mode, the selection is cleared;
            // EndOperation then resets the mode and the operation flag.
            if (m_OpeType != EStructure2DOperation.None)
            {
                if (m_OpeType == EStructure2DOperation.Move)
                {
                    FlueMoveAction.End();
                }
                if (m_OpeType != EStructure2DOperation.Selected)
                {
                    m_OpeType = EStructure2DOperation.None;
                }
            }
            else
            {
                m_SelectedFlue = null;
            }
            EndOperation();
        }

        public void EndOperation()
        {
            m_OpeType = EStructure2DOperation.None;
            m_bInOperation = false;
        }

        public void Update(Vector2 vPos, bool bLPress)
        {
            m_vCurPos = vPos;
            // A press while a flue is selected starts a drag; later calls in Move mode move the
            // flue, and calls in Add mode refresh the preview.
            if (bLPress && OnSelectFlue())
            {
                BeginDragFlue(m_SelectedFlue, vPos);
            }
            else if (OnDragFlue())
            {
                UpdateOnDrag();
            }
            else if (OnCreateFlue())
            {
                UpdateDrawDataOnCreateFlue();
            }
        }

        private void UpdateOnDrag()
        {
            // Continuing the example, cursor (1.8,3.1) plus offset (0.2,-0.1) gives centre (2,3),
            // before snapping.
            m_vCurPos += m_vDPos;
            m_vCurPos = AbsorbPoint(m_vCurPos);
            m_SelectedFlue.SetvPos(m_vCurPos);
            // Moving one flue can change the overlaps of the others, so every flue and pillar on
            // the floor is re-validated, not only the dragged one.
            m_SelectedFlue.IsValid = IsValidLogicobj(m_SelectedFlue);
            Floor floor = House.Instance().GetCurrentFloor();
            var flues = floor.GetFlues();
            for (int i = 0; i < flues.Count; i++)
            {
                flues[i].IsValid = IsValidLogicobj(flues[i]);
            }
            var pillars = floor.GetPillars();
            for(int i = 0; i < pillars.Count ; i++)
            {
                pillars[i].IsValid = IsValidLogicobj(pillars[i]);
            }
        }

        /// <summary>
        /// Corners are built from the size alone and ignore the flue's angle. The contour points of
        /// the room under vPos are scanned in order: the first one near any of the four corners
        /// snaps that corner and returns at once. Otherwise an x or y alignment with the BR or TL
        /// corner shifts vPos, and later points may still override it.
        /// </summary>
        private Vector2 AbsorbPoint(Vector2 vPos)
        {
            Vector2 sizeSelf;
            if (m_SelectedFlue==null)
            {
                sizeSelf = m_DefaultSize;
            }
            else
            {
                sizeSelf = m_SelectedFlue.GetSize();
            }
            float halfWidth = sizeSelf.x / 2f;
            float halfDepth = sizeSelf.y / 2f;
            Vector2 bottomLeft = new Vector2(-halfWidth, halfDepth);
            Vector2 topLeft = new Vector2(-halfWidth, -halfDepth);
            Vector2 topRight = new Vector2(halfWidth, -halfDepth);
            Vector2 bottomRight = new Vector2(halfWidth, halfDepth);
            Vector2 vBLPos = vPos + bottomLeft;
            Vector2 vTLPos = vPos + topLeft;
            Vector2 vTRPos = vPos + topRight;
            Vector2 vBRPos = vPos + bottomRight;

            // When no room contains the position, it is returned unchanged.
            Room curRoom = GetCurrentRoom(vPos);
            if (curRoom != null)
            {
                List<Vector2> allContourPoints = new List<Vector2>();
                Polygon floorPolygon = curRoom.FloorPolygon;
                for(int i = 0 ; i < floorPolygon.NofContours ; i++)
                {
                    allContourPoints.AddRange(floorPolygon.GetContour(i).ToList());
                }
                for (int i = 0; i < allContourPoints.Count; i++)
                {
                    Vector2 vCornerPoint = allContourPoints[i];

                    // 判断余量顶点，如果有余量顶点，整体应对准余量顶点，返回
                    if (IsAbsorbPoint(vCornerPoint, ref vBLPos))
                    {
                        vPos = vBLPos - bottomLeft;
                        return vPos;
                    }
                    else if (IsAbsorbPoint(vCornerPoint, ref vTLPos))
                    {
                        // Example: size 0.5 and cursor (0.27,0.22) put TL at (0.02,-0.03); the
                        // contour corner (0,0) lies within 0.06, so TL snaps to (0,0) and the
                        // centre becomes (0.25,0.25).
                        vPos = vTLPos - topLeft;
                        return vPos;
                    }
                    else if (IsAbsorbPoint(vCornerPoint, ref vTRPos))
                    {
                        vPos = (vTRPos - topRight);
                        return vPos;
                    }
                    else if (IsAbsorbPoint(vCornerPoint, ref vBRPos))
                    {
                        vPos = (vBRPos - bottomRight);
                        return vPos;
                    }

                    // 判断余量线段，如果有余量线段，进行垂直或水平对准，但不返回，直到找到余量顶点
                    if (IsAbsorbX(vCornerPoint, ref vBRPos)
                    || IsAbsorbY(vCornerPoint, ref vBRPos))
                    {
                        // Edge alignment does not return, so a corner snap found at a later
                        // contour point still wins.
                        vPos = vBRPos - bottomRight;
                    }
                    else if (IsAbsorbX(vCornerPoint, ref vTLPos)
                    || IsAbsorbY(vCornerPoint, ref vTLPos))
                    {
                        vPos = vTLPos - topLeft;
                    }
                }
            }
            return vPos;
        }

        private Room GetCurrentRoom(Vector2 vPos)
        {
            // Returns the first room whose first non-hole contour contains vPos, within a
            // tolerance of 0.001.
            var rooms = TSingleton<House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                var contours = rooms[i].FloorPolygon.GetContourNotHole(0);
                var points = contours.ToList();
                if (CGMath.IsPointInPolygon(vPos, points, 0.001f))
                    return rooms[i];
            }
            return null;
        }

        /// <summary>
        /// vAbsorbPoint:吸附点(不会更改值)，
        /// vPoint:传入对象点(会被修改成吸附点)
        /// </summary>
        private bool IsAbsorbPoint(Vector2 vAbsorbPoint, ref Vector2 vPoint)
        {
            // vPoint is overwritten only when it is within tolerance; IsAbsorbX and IsAbsorbY do
            // the same per axis.
            if (CGMath.IsZeroVector2(vPoint - vAbsorbPoint, m_fAbsorbTolerance))
            {
                vPoint = vAbsorbPoint;
                return true;
            }
            return false;
        }

        private bool IsAbsorbX(Vector2 vAbsorbPoint, ref Vector2 vPoint)
        {
            if (CGMath.IsZeroFloat(vPoint.x - vAbsorbPoint.x, m_fAbsorbTolerance))
            {
                vPoint.x = vAbsorbPoint.x;
                return true;
            }
            return false;
        }

        private bool IsAbsorbY(Vector2 vAbsorbPoint, ref Vector2 vPoint)
        {
            if (CGMath.IsZeroFloat(vPoint.y - vAbsorbPoint.y, m_fAbsorbTolerance))
            {
                vPoint.y = vAbsorbPoint.y;
                return true;
            }
            return false;
        }
        #endregion

        public void DeleteFlue(Flue flue)
        {
            // The selection is cleared first so that a deleted flue is no longer drawn as selected
            // or dragged.
            if (flue == m_SelectedFlue)
            {
                m_SelectedFlue = null;
            }

            Floor owner = flue.GetOwner<Floor>();
            owner.DeleteFlue(flue);
        }

        public Flue GetCurrentFlue()
        {
            return m_SelectedFlue;
        }
        #region private
        private Flue NewFlue(Floor floor, Vector2 vSpawnPos)
        {
            Flue flue = new Flue(floor);
            // Setting the position also builds the outline and brush before the flue joins the
            // floor and the create action is recorded.
            flue.SetvPos(vSpawnPos);

            floor.AddFlue(flue);
            FlueCreateAction.DoAction(flue);
            return flue;
        }
        #endregion

        #region 状态判断

        public bool OnCreateFlue()
        {
            return m_OpeType == EStructure2DOperation.Add;
        }

        public bool OnSelectFlue()
        {
            return m_OpeType == EStructure2DOperation.Selected
                && m_SelectedFlue != null;
        }

        public bool OnDragFlue()
        {
            return m_OpeType == EStructure2DOperation.Move
                && m_SelectedFlue != null;
        }

        public bool IsOperating()
        {
            return m_bInOperation;
        }

        #endregion

        /// <summary>
        /// The test uses axis-aligned boxes and ignores angles: two objects overlap when their
        /// centres are closer than the sum of their half sizes on both axes. The inequality is
        /// strict, so two 0.5-wide flues 0.5 apart only touch and stay valid. A null object is
        /// valid. Each flue and pillar on the current floor except the object itself is compared,
        /// and the first overlap returns false.
        /// </summary>
        private bool IsValidLogicobj(LogicObject logObj)
        {
            if (logObj != null)
            {
                Floor floor = House.Instance().GetCurrentFloor();
                var flues = floor.GetFlues();
                var pillars = floor.GetPillars();
                List<LogicObject> logList = new List<LogicObject>();
                for (int i = 0; i < flues.Count; i++)
                {
                    logList.Add(flues[i]);
                }
                for(int i = 0 ; i < pillars.Count;i++)
                {
                    logList.Add(pillars[i]);
                }

                Vector2 vCurrentObjSize = Vector2.zero;
                float selfHalfWidth = 0;
                float selfHalfDepth = 0;
                Vector2 selfPos = Vector2.zero;
                var flue = logObj as Flue;
                if (flue != null)
                {
                    Vector2 sizeSelf = flue.GetSize();
                    selfHalfWidth = sizeSelf.x * 0.5f;
                    selfHalfDepth = sizeSelf.y * 0.5f;
                    selfPos = flue.Get2DPos();
                }
                else
                {
                    var pillar = logObj as Pillar;
                    if (pillar != null)
                    {
                        // Pillars take their real x and z size, as drawn.
                        Vector2 sizeSelf = pillar.GetSpawnInfo().GetRealSize().Vector3ToVector2();
                        selfHalfWidth = sizeSelf.x * 0.5f;
                        selfHalfDepth = sizeSelf.y * 0.5f;
                        selfPos = pillar.Get2DPos();
                    }
                }
                for (int j = 0; j < logList.Count; j++)
                {
                    if (logObj != logList[j])
                    {
                        Vector2 thatPos = Vector2.zero;
                        Vector2 sizeThat = Vector2.zero;
                        var otherFlue = logList[j] as Flue;
                        if (otherFlue != null)
                        {
                            thatPos = otherFlue.Get2DPos();
                            sizeThat = otherFlue.GetSize();
                        }
                        else
                        {
                            var pillar = logList[j] as Pillar;
                            thatPos = pillar.Get2DPos();
                            sizeThat = pillar.GetSpawnInfo().GetRealSize().Vector3ToVector2();
                        }
                        float halfWidth = sizeThat.x * 0.5f;
                        float halfDepth = sizeThat.y * 0.5f;
                        if (Mathf.Abs(selfPos.x - thatPos.x) < (selfHalfWidth + halfWidth)
                            && Mathf.Abs(selfPos.y - thatPos.y) < (selfHalfDepth + halfDepth))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        #region 绘制火箭筒
        private void UpdateDrawDataOnCreateFlue()
        {
            m_vCurPos = AbsorbPoint(m_vCurPos);
            // The preview uses the default size and no rotation.
            var vertices = GetQuad2DSize(m_DefaultSize, 0f); ;
            if (m_DrawData != null)
            {
                m_DrawData.UpdateVertices(m_vCurPos, vertices[0], vertices[1], vertices[2], vertices[3]);
            }
            else
            {
                m_DrawData = new Quad2D(m_vCurPos, vertices[0], vertices[1], vertices[2], vertices[3]);
            }
        }

        public Texture2D GetNormalImage()
        {
            if (m_NormalImage == null)
            {
                m_NormalImage = DefaultProperty.NORMAL_FLUE_TEXTURE;
            }
            return m_NormalImage;
        }

        public Texture2D GetHoverImage()
        {
            if (m_HoverImage == null)
            {
                m_HoverImage = DefaultProperty.HOVER_FLUE_TEXTURE;
            }
            return m_HoverImage;
        }

        public Texture2D GetErrorImage()
        {
            if (m_ErrorImage == null)
            {
                m_ErrorImage = DefaultProperty.ERROR_FLUE_TEXTURE;
            }
            return m_ErrorImage;
        }

        /// <summary>
        /// Returns the centre-relative half-extent points down, up, left and right, rotated by
        /// angle; for example, a scale of (0.5,0.8) gives (0,-0.4), (0,0.4), (-0.25,0) and
        /// (0.25,0).
        /// </summary>
        public List<Vector2> GetQuad2DSize(Vector2 vScale, float angle)
        {
            List<Vector2> vertices = new List<Vector2>();
            Vector2 up = new Vector2(0f, .5f);
            Vector2 down = new Vector2(0f, -.5f);
            Vector2 left = new Vector2(-.5f, 0f);
            Vector2 right = new Vector2(.5f, 0f);

            vertices.Add(down * vScale.y);
            vertices.Add(up * vScale.y);
            vertices.Add(left * vScale.x);
            vertices.Add(right * vScale.x);
            return CGMath.RotateVectors(vertices, Vector2.zero, angle);
        }

        public void DrawCreatingFlue(Quad2D.DelTransform delMeterToScreen)
        {
            // Draws nothing until a create update has built the preview quad.
            if (m_DrawData != null)
            {
                List<Vector2> vScreenPoints = null;
                List<Vector2> UVs = null;
                m_DrawData.GetRenderData(out vScreenPoints, out UVs, delMeterToScreen);
                GLDraw.DrawQuad2D(vScreenPoints, UVs, GetNormalImage());
            }
        }

        public void DrawFlue(Flue flue, Quad2D.DelTransform delMeterToScreen)
        {
            // A new quad is built on every draw from the flue's current size and angle.
            List<Vector2> vertices = GetQuad2DSize(flue.GetSize(), flue.GetAngle());
            Quad2D drawData = new Quad2D(flue.Get2DPos(), vertices[0], vertices[1], vertices[2], vertices[3]);
            List<Vector2> vScreenPoints = null;
            List<Vector2> UVs = null;
            drawData.GetRenderData(out vScreenPoints, out UVs, delMeterToScreen);
            Texture2D vTexture;
            // A selected flue shows the hover image when valid and the error image when not; an
            // unselected flue shows the hover image only while it is the hover object in
            // Draw2DView.
            if (flue == m_SelectedFlue || flue.IsSelected)
            {
                vTexture = flue.IsValid ? GetHoverImage() : GetErrorImage();
            }
            else
            {
                var hoverObj = TSingleton<UIController>.Instance().GetView<Draw2DView>().Draw2DModel.HoverObj as Flue;
                if (flue == hoverObj)
                {
                    vTexture = GetHoverImage();
                }
                else
                {
                    vTexture = GetNormalImage();
                }
            }
            GLDraw.DrawQuad2D(vScreenPoints, UVs, vTexture);
        }

        #endregion
    }
}
