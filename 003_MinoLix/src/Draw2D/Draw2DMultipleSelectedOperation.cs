/*
 * Handles rectangle selection of several objects on the current floor of the 2D plan, and the bulk
 * actions on them. MultipleSelectOperation converts each wall, room, pillar, flue and stair point
 * from meters to screen pixels. It marks an object selected when any converted point falls inside
 * the screen rectangle, and then switches the shared mode to Multiple. The per-kind selection
 * queries later gather the objects whose IsSelected flag is set, and HasMultipleObj,
 * UpdateMultipleSelectedState and the delete path all rely on these queries. DeleteMultipleObj
 * removes the selected objects inside one floor structure change action, and
 * ClearMultipleSelecteOperation resets the mode and every flag.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Network;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// A singleton whose only state is the mode flag. The selection itself lives in each object's
    /// IsSelected flag on the current floor, so every query re-reads the floor instead of caching a
    /// list.
    /// </summary>
    internal class Draw2DMultipleSelectedOperation : TSingleton<Draw2DMultipleSelectedOperation>
    {
        /// <summary>
        /// Mode of the rectangle selection: None until a rectangle hits at least one object,
        /// Multiple while a selection made that way may still be active.
        /// </summary>
        public enum MultipleOperationType
        {
            None,
            Multiple
        }

        /// <summary>
        /// Shared mode. MultipleSelectOperation raises it to Multiple, while
        /// UpdateMultipleSelectedState, DeleteMultipleObj and ClearMultipleSelecteOperation lower
        /// it to None; callers can also write it through OperationType.
        /// </summary>
        private MultipleOperationType m_OperationType = MultipleOperationType.None;
        public MultipleOperationType OperationType {
            get { return m_OperationType; }
            set { m_OperationType = value; }
        }

        public bool InMultipleState {
            get {
                return m_OperationType == MultipleOperationType.Multiple;
            }
        }

        #region Initilizing multiple selected obj
        /// <summary>
        /// The rect is in screen pixels, as built by GetRectData. The flags of every wall, room,
        /// pillar, flue and stair are overwritten, so objects outside the rect become deselected;
        /// windows/doors, wall holes and rails are not touched here. The mode only ever moves to
        /// Multiple, so if nothing is hit it keeps its previous value.
        /// </summary>
        public void MultipleSelectOperation(Rect rect) {
            Game.HouseManager.Floor floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
            List<Game.HouseManager.Wall> Walls = floor.GetWalls();

            for (int i = 0; i < Walls.Count; i++) {
                Walls[i].IsSelected = IsSelectedWalls(rect, Walls[i]);
                if (Walls[i].IsSelected) {
                    m_OperationType = MultipleOperationType.Multiple;
                }
            }

            List<Game.HouseManager.Room> Rooms = floor.GetRooms();
            for (int i = 0; i < Rooms.Count; i++) {
                Rooms[i].IsSelected = IsSelectedRoom(rect, Rooms[i]);
                if (Rooms[i].IsSelected) {
                    m_OperationType = MultipleOperationType.Multiple;
                }
            }

            List<Game.Pillar> Pillars = floor.GetPillars();
            for (int i = 0; i < Pillars.Count; i++) {
                Pillars[i].IsSelected = IsSelectedPillars(rect, Pillars[i]);
                if (Pillars[i].IsSelected) {
                    m_OperationType = MultipleOperationType.Multiple;
                }
            }

            List<Game.Flue> Flues = floor.GetFlues();
            for (int i = 0; i < Flues.Count; i++) {
                Flues[i].IsSelected = IsSelectedFlues(rect, Flues[i]);
                if (Flues[i].IsSelected) {
                    m_OperationType = MultipleOperationType.Multiple;
                }
            }

            List<Game.Stair.StairBase> StairBases = floor.GetStairBases();
            for (int i = 0; i < StairBases.Count; i++) {
                StairBases[i].IsSelected = IsSelectedStairs(rect, StairBases[i]);
                if (StairBases[i].IsSelected) {
                    m_OperationType = MultipleOperationType.Multiple;
                }
            }
        }

        /// <summary>
        /// The || chain stops at the first kind that has a selected object, so the later out lists
        /// are never filled and all the lists are discarded; only the true/false answer is used.
        /// Unlike MultipleSelectOperation, this also counts windows/doors, wall holes and rails.
        /// </summary>
        public bool HasMultipleObj() {
            List<Game.HouseManager.Room> lstRoom = null;
            List<Game.HouseManager.Wall> lstWalls = null;
            List<Game.Pillar> lstPillars = null;
            List<Game.Flue> lstFlues = null;
            List<Game.Stair.StairBase> lstStairs = null;
            List<Game.WinDoor.WinDoorBase> LstWindoors = null;
            List<Game.HouseManager.WallHole> LstWallHoles = null;
            List<MinoLix.Game.Rail> LstRail = null;

            if (RoomsIsSelected(out lstRoom) || WallsIsSelected(out lstWalls) || PillarIsSelected(out lstPillars) || FlueIsSelected(out lstFlues) || StairIsSelected(out lstStairs)
                || WindoorsSelected(out LstWindoors) || WallHolesSelected(out LstWallHoles) || RailsSelected(out LstRail)) {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Only lowers the mode to None once no object of any of the eight kinds is flagged; it
        /// never switches the mode to Multiple.
        /// </summary>
        public void UpdateMultipleSelectedState() {
            if (!HasMultipleObj()) {
                m_OperationType = MultipleOperationType.None;
            }
        }
        #endregion
        #region delete multiple selected obj
        /// <summary>
        /// Each step re-reads the current floor, so that floor must stay the one being edited for
        /// the whole call.
        /// </summary>
        public void DeleteMultipleObj() {

            // Begin and End bracket every removal below in one floor structure change action; End
            // runs only after the last removal.
            MinoLix.HSAction.FloorBaseStructureChangeAction.Begin(TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor());
            // Rails, windows/doors and wall holes are removed before walls and rooms. Each step
            // queries the floor again, so it sees the floor as the earlier steps left it.
            DeletedRails();
            DeletedWinDoors();
            DeletedWallHoles();

            DeletedWalls();
            DeletedRooms();
            DeletePillars();
            DeleteFlues();
            DeleteStairBases();
            MinoLix.HSAction.FloorBaseStructureChangeAction.End(false);

            // Clears the view's own selection state and resets the mode; the IsSelected flags of
            // objects that remain on the floor are not cleared here.
            TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearSelectState();
            m_OperationType = MultipleOperationType.None;

        }

        /// <summary>
        /// The window/door, wall-hole and rail steps first collect the selected list, then remove
        /// each object through the current floor.
        /// </summary>
        private void DeletedWinDoors() {
            List<MinoLix.Game.WinDoor.WinDoorBase> LstWindoors;
            if (WindoorsSelected(out LstWindoors)) {
                Game.HouseManager.Floor floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
                for (int i = 0; i < LstWindoors.Count; i++) {
                    floor.RemoveWinDoor(LstWindoors[i]);
                }
            }
        }

        private void DeletedWallHoles() {
            List<MinoLix.Game.HouseManager.WallHole> LstWallHoles;
            if (WallHolesSelected(out LstWallHoles)) {
                Game.HouseManager.Floor floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
                for (int i = 0; i < LstWallHoles.Count; i++) {
                    floor.RemoveWallHole(LstWallHoles[i]);
                }
            }
        }

        private void DeletedRails() {
            List<MinoLix.Game.Rail> LstRail;
            if (RailsSelected(out LstRail)) {
                Game.HouseManager.Floor floor = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor();
                for (int i = 0; i < LstRail.Count; i++) {
                    floor.RemoveRail(LstRail[i]);
                }
            }
        }

        /// <summary>
        /// Rooms are removed by deleting their related ring through OpVertexManager, not by a call
        /// on the floor.
        /// </summary>
        private void DeletedRooms() {
            List<Game.HouseManager.Room> lstRoom = null;
            if (RoomsIsSelected(out lstRoom)) {
                for (int i = 0; i < lstRoom.Count; i++) {
                    TSingleton<OM.OpVertexManager>.Instance().DeleteRing(lstRoom[i].ReleatedRing);
                }
            }
        }

        /// <summary>
        /// Walls are removed by deleting their segment through OpVertexManager.
        /// </summary>
        private void DeletedWalls() {
            List<Game.HouseManager.Wall> lstWalls;
            if (WallsIsSelected(out lstWalls)) {
                for (int i = 0; i < lstWalls.Count; i++) {
                    TSingleton<OM.OpVertexManager>.Instance().DeleteSegment(lstWalls[i].Segment);
                }
            }
        }
        #endregion
        #region Detect objs is selected
        /// <summary>
        /// A room counts as selected when any of its points, converted to screen pixels, lies
        /// inside the rect. An outline that crosses the rect without a vertex inside does not
        /// select the room, and null points mean not selected.
        /// </summary>
        private bool IsSelectedRoom(Rect rect, Game.HouseManager.Room room) {
            Vector2[] points = room.GetRoomPoints();
            if (points != null) {
                for (int i = 0; i < points.Length; i++) {
                    Vector2 pointTo2D = MeterToScreen(points[i]);
                    if (rect.Contains(pointTo2D)) {
                        return true;
                    }
                }
            }

            return false;

        }

        /// <summary>
        /// Tests both ends of every draw line and stops at the first end inside the rect; an empty
        /// line list gives false.
        /// </summary>
        private bool IsSelectedWalls(Rect rect, Game.HouseManager.Wall wall) {
            List<Segment2D> Lines = wall.DrawLines;

            for (int i = 0; i < Lines.Count; i++) {
                Vector2 ptStart = MeterToScreen(Lines[i].Start);
                if (rect.Contains(ptStart)) {
                    return true;
                }

                Vector2 ptEnd = MeterToScreen(Lines[i].End);
                if (rect.Contains(ptEnd)) {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// A pillar is tested by its single 2D position only, so the rect must cover that exact
        /// point.
        /// </summary>
        private bool IsSelectedPillars(Rect rect, Game.Pillar pillar) {
            Vector2 ptStart = MeterToScreen(pillar.Get2DPos());
            if (rect.Contains(ptStart))
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Selected when any flue point, converted to screen pixels, lies inside the rect; an empty
        /// point list gives false.
        /// </summary>
        private bool IsSelectedFlues(Rect rect, Game.Flue flue) {
            List<Vector2> lstFluePoint = flue.FluePoints;

            for (int i = 0; i < lstFluePoint.Count; i++) {
                Vector2 point = MeterToScreen(lstFluePoint[i]);
                if (rect.Contains(point)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same vertex-in-rect test as flues, applied to the stair base points.
        /// </summary>
        private bool IsSelectedStairs(Rect rect, Game.Stair.StairBase stair) {

            List<Vector2> lstStairBasePoint = stair.StairBasePoints;
            for (int i = 0; i < lstStairBasePoint.Count; i++) {
                Vector2 point = MeterToScreen(lstStairBasePoint[i]);
                if (rect.Contains(point)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each of these queries builds a fresh list on every call, so the out list is never null.
        /// The list is filled from the current floor's IsSelected flags, and the query returns
        /// whether it is non-empty.
        /// </summary>
        public bool RoomsIsSelected(out List<Game.HouseManager.Room> lstRoom) {
            lstRoom = new List<Game.HouseManager.Room>();

            List<Game.HouseManager.Room> Rooms = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < Rooms.Count; i++) {
                if (Rooms[i].IsSelected) {
                    lstRoom.Add(Rooms[i]);
                }
            }

            return lstRoom.Count > 0;
        }

        public bool WallsIsSelected(out List<Game.HouseManager.Wall> lstWalls) {
            lstWalls = new List<Game.HouseManager.Wall>();

            List<Game.HouseManager.Wall> walls = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetWalls();
            for (int i = 0; i < walls.Count; i++) {
                if (walls[i].IsSelected) {
                    lstWalls.Add(walls[i]);
                }
            }

            return lstWalls.Count > 0;
        }

        public bool PillarIsSelected(out List<Game.Pillar> listPillars) {
            listPillars = new List<Game.Pillar>();

            List<Game.Pillar> pillars = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetPillars();
            for (int i = 0; i < pillars.Count; i++) {
                if (pillars[i].IsSelected) {
                    listPillars.Add(pillars[i]);
                }
            }

            return listPillars.Count > 0;
        }

        public bool FlueIsSelected(out List<Game.Flue> lstFlues) {
            lstFlues = new List<Game.Flue>();

            List<Game.Flue> flues = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetFlues();
            for (int i = 0; i < flues.Count; i++) {
                if (flues[i].IsSelected) {
                    lstFlues.Add(flues[i]);
                }
            }

            return lstFlues.Count > 0;
        }

        public bool StairIsSelected(out List<Game.Stair.StairBase> lstStairs) {
            lstStairs = new List<Game.Stair.StairBase>();

            List<Game.Stair.StairBase> stairBases = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetStairBases();
            for (int i = 0; i < stairBases.Count; i++) {
                if (stairBases[i].IsSelected) {
                    lstStairs.Add(stairBases[i]);
                }
            }

            return lstStairs.Count > 0;
        }

        public bool WindoorsSelected(out List<Game.WinDoor.WinDoorBase> LstWindoors) {
            LstWindoors = new List<Game.WinDoor.WinDoorBase>();

            List<Game.WinDoor.WinDoorBase> Windoors = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetWinDoors(null);
            for (int i = 0; i < Windoors.Count; i++) {
                if (Windoors[i].IsSelected) {
                    LstWindoors.Add(Windoors[i]);
                }
            }

            return LstWindoors.Count > 0;
        }

        public bool WallHolesSelected(out List<Game.HouseManager.WallHole> LstWallHoles) {
            LstWallHoles = new List<Game.HouseManager.WallHole>();

            List<Game.HouseManager.WallHole> WallHoles = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetWallHoles(null);
            for (int i = 0; i < WallHoles.Count; i++) {
                if (WallHoles[i].IsSelected) {
                    LstWallHoles.Add(WallHoles[i]);
                }
            }

            return LstWallHoles.Count > 0;
        }

        public bool RailsSelected(out List<MinoLix.Game.Rail> LstRail) {
            LstRail = new List<MinoLix.Game.Rail>();

            List<MinoLix.Game.Rail> Rails = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetRails(null);
            for (int i = 0; i < Rails.Count; i++) {
                if (Rails[i].IsSelected) {
                    LstRail.Add(Rails[i]);
                }
            }

            return LstRail.Count > 0;
        }
        #endregion

        /// <summary>
        /// 清除多选的所有的状态，将状态恢复未选择时的状态
        /// </summary>
        public void ClearMultipleSelecteOperation() {
            // Resets the mode first, then clears the IsSelected flag of every object of all eight
            // kinds on the current floor; the view's selection state is left alone.
            m_OperationType = MultipleOperationType.None;
            ClearSelectedRails();
            ClearSelectedWallHoles();
            ClearSelectedWinDoors();
            ClearSelectedRooms();
            ClearSelectedWalls();
            ClearSelectedFlues();
            ClearSelectedStairs();
            ClearSelectedPillars();
        }

        private void ClearSelectedRooms() {
            List<MinoLix.Game.HouseManager.Room> Rooms = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < Rooms.Count; i++) {
                Rooms[i].IsSelected = false;
            }
        }

        private void ClearSelectedWalls() {
            List<MinoLix.Game.HouseManager.Wall> Walls = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetWalls();
            for (int i = 0; i < Walls.Count; i++) {
                Walls[i].IsSelected = false;
            }
        }

        private void ClearSelectedWinDoors() {
            List<Game.WinDoor.WinDoorBase> Windoors = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetWinDoors(null);
            for (int i = 0; i < Windoors.Count; i++) {
                Windoors[i].IsSelected = false;
            }
        }

        private void ClearSelectedWallHoles() {
            List<MinoLix.Game.HouseManager.WallHole> WallHoles = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetWallHoles(null);
            for (int i = 0; i < WallHoles.Count; i++) {
                WallHoles[i].IsSelected = false;
            }
        }

        private void ClearSelectedRails() {
            List<MinoLix.Game.Rail> Rails = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetRails(null);
            for (int i = 0; i < Rails.Count; i++) {
                Rails[i].IsSelected = false;
            }
        }

        private void ClearSelectedPillars() {

            List<MinoLix.Game.Pillar> lstPillars = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetPillars();
            for (int i = 0; i < lstPillars.Count; i++) {
                lstPillars[i].IsSelected = false;
            }
        }

        private void ClearSelectedStairs() {
            List<MinoLix.Game.Stair.StairBase> lstStairs = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetStairBases();
            for (int i = 0; i < lstStairs.Count; i++) {
                lstStairs[i].IsSelected = false;
            }
        }

        private void ClearSelectedFlues() {
            List<MinoLix.Game.Flue> lstFlue = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetFlues();
            for (int i = 0; i < lstFlue.Count; i++) {
                lstFlue[i].IsSelected = false;
            }
        }

        #region rect point transform
        /// <summary>
        /// Accepts the two corners in any order. For example, first (10,50) and second (30,20) give
        /// corners (10,50), (10,20), (30,20) and (30,50), so min is (10,20) and max is (30,50): x
        /// 10, y 20, width 20, height 30.
        /// </summary>
        public Rect GetRectData(Vector2 firstPoint, Vector2 secondPoint) {
            Vector2[] rectPoints = new Vector2[4];

            rectPoints[0] = firstPoint;
            rectPoints[1] = new Vector2(firstPoint.x, secondPoint.y);
            rectPoints[2] = secondPoint;
            rectPoints[3] = new Vector2(secondPoint.x, firstPoint.y);
           //需要注意的是：Rect结构从中心变成了左下角
           Rect rect = new Rect();
            // The start values lie far outside the expected coordinates so that the first corner
            // replaces them. Despite their names, these two end up as the minimum and maximum
            // corners.
            Vector2 ptTopLeft = new Vector2(100000000f, 100000000f);
            Vector2 ptBottomRight = -ptTopLeft;

            for (int i = 0; i < rectPoints.Length; i++) {
                ptTopLeft.x = Mathf.Min(ptTopLeft.x, rectPoints[i].x);
                ptTopLeft.y = Mathf.Min(ptTopLeft.y, rectPoints[i].y);

                ptBottomRight.x = Mathf.Max(ptBottomRight.x, rectPoints[i].x);
                ptBottomRight.y = Mathf.Max(ptBottomRight.y, rectPoints[i].y);
            }

            // A new Rect is all zeros. Setting min and then max moves each edge while keeping the
            // opposite one, so the result spans exactly the two corners.
            rect.min = ptTopLeft;
            rect.max = ptBottomRight;
            return rect;
        }

        /// <summary>
        /// 获取矩形的顶点集， 左下，右下，左上，右上
        /// </summary>
        public Vector2[] GetRectPoints(Rect rect) {
            // The array is filled out of index order, but the result is min, (max.x,min.y),
            // (min.x,max.y), max. For example, min (10,20) and max (30,50) give (10,20), (30,20),
            // (10,50), (30,50).
            Vector2 ptTopLeft = rect.min;
            Vector2 ptBottomRight = rect.max;

            Vector2[] rectPoints = new Vector2[4];
            rectPoints[0] = ptTopLeft;
            rectPoints[2] = new Vector2(ptTopLeft.x, ptBottomRight.y);
            rectPoints[3] = ptBottomRight;
            rectPoints[1] = new Vector2(ptBottomRight.x, ptTopLeft.y);

            return rectPoints;
        }
        #endregion

        /// <summary>
        /// Converts a plan point in meters to screen pixels: negate y, scale by pixels per meter,
        /// then add the pixel origin. For example, (2,3) at 50 px/m with origin (400,300) becomes
        /// (2,-3), then (100,-150), then (500,150).
        /// </summary>
        private Vector2 MeterToScreen(Vector2 ptInOpLayer) {
            Draw2DModel draw2DModel = TSingleton<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>();
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer *= draw2DModel.GetPixelPerMeter();
            return ptInOpLayer + draw2DModel.GetPixelOrigin();
        }

        /// <summary>
        /// Unlike the room and wall steps, these three test IsSelected directly on the floor's own
        /// list and delete each match through the matching operation singleton.
        /// </summary>
        private void DeleteFlues() {
            List<Game.Flue> lstFlues = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetFlues();
            for (int i = 0; i < lstFlues.Count; i++) {
                if (lstFlues[i].IsSelected) {
                    TSingleton<Game.FlueOperation>.Instance().DeleteFlue(lstFlues[i]);
                }
            }
        }

        private void DeleteStairBases() {
            List<Game.Stair.StairBase> lstParquetries = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetStairBases();
            for (int i = 0; i < lstParquetries.Count; i++) {
                if (lstParquetries[i].IsSelected) {
                    TSingleton<Game.StairOperation>.Instance().DeleteStairBase(lstParquetries[i]);
                }
            }
        }

        private void DeletePillars() {
            List<Game.Pillar> lstPillars = TSingleton<Game.HouseManager.House>.Instance().GetCurrentFloor().GetPillars();
            for (int i = 0; i < lstPillars.Count; i++) {
                if (lstPillars[i].IsSelected) {
                    TSingleton<Game.PillarOperation>.Instance().DeletePillar(lstPillars[i]);
                }
            }
        }
    }
}
