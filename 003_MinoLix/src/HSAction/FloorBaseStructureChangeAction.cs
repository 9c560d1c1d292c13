/*
 * Keeps an undoable snapshot of one floor's structure: its operation layer, rooms, walls,
 * draggable 2D items, pillars, flues and turn-over type. OnInstantiate takes the floor passed to
 * Begin and records the start state, and OnEnd records the end state after the edit has been made.
 * Undo and Redo remove whichever object set is live, install a fresh copy of the other layer, then
 * rebuild the other object set against it by the ring IDs, segment IDs and positions saved for it.
 * Every ID or position list runs parallel to its object list, index by index. OnClear destroys
 * both stored layers and empties all lists.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    public class FloorBaseStructureChangeAction : ActionBase
    {
        public override void OnInstantiate(object obj, params object[] args)
        {
            // Every later snapshot, delete and recover works on this floor, so the object passed
            // to Begin must be a Floor.
            mfloor = obj as Game.HouseManager.Floor;
            // The start layer is built as a new CppOperationLayer from the floor's live layer;
            // Undo builds yet another layer from it rather than handing this one to the floor, so
            // the stored start layer can serve every later Undo.
            mStartLayer = new CPPOPERATIONLAYER.CppOperationLayer(mfloor.OpLayer);
            mStartRoomLst = mfloor.GetRooms();
            mStartWallLst = mfloor.GetWalls();
            mStartDraggable2DItemLst = mfloor.GetAllDraggable2DItems();
            mStartPillarLst = mfloor.GetPillars();
            mStartFlueLst = mfloor.GetFlues();
            // The ID and position lists are filled in the same order as the object lists just
            // read, so entry i of each list belongs to object i; the Recover methods depend on
            // this pairing.
            InitRoomRingIdxLst(ref mStartRoomRingIdxLst, mStartRoomLst);
            InitWallSegIdxLst(ref mStartWallSegIdxLst, mStartWallLst);
            InitDraggable2DItemSegIdxLst(ref mStartDraggable2DItemSegIdxLst, mStartDraggable2DItemLst);
            InitDraggable2DItemPosLst(ref mStartDraggable2DItemPosLst, mStartDraggable2DItemLst);
            InitPillarPosLst(ref mStartPillarPosLst, mStartPillarLst);
            InitFluePosLst(ref mStartFluePosLst, mStartFlueLst);
            mStartTurnOverType = mfloor.TurnOverType;
        }

        public override void OnEnd()
        {
            // Mirrors OnInstantiate for the state after the edit, which is what Redo restores.
            mEndLayer = new CPPOPERATIONLAYER.CppOperationLayer(mfloor.OpLayer);
            mEndRoomLst = mfloor.GetRooms();
            mEndWallLst = mfloor.GetWalls();
            mEndDraggable2DItemLst = mfloor.GetAllDraggable2DItems();
            mEndPillarLst = mfloor.GetPillars();
            mEndFlueLst = mfloor.GetFlues();
            InitRoomRingIdxLst(ref mEndRoomRingIdxLst, mEndRoomLst);
            InitWallSegIdxLst(ref mEndWallSegIdxLst, mEndWallLst);
            InitDraggable2DItemSegIdxLst(ref mEndDraggable2DItemSegIdxLst, mEndDraggable2DItemLst);
            InitDraggable2DItemPosLst(ref mEndDraggable2DItemPosLst, mEndDraggable2DItemLst);
            InitPillarPosLst(ref mEndPillarPosLst, mEndPillarLst);
            InitFluePosLst(ref mEndFluePosLst, mEndFlueLst);
            mEndTurnOverType = mfloor.TurnOverType;
        }

        /// <summary>
        /// Nothing is applied here because the edit happens between Begin and End; the result only
        /// says whether a floor was given.
        /// </summary>
        public override bool Execute()
        {
            return mfloor != null;
        }

        public override void Undo()
        {
            // End-state objects are removed while the floor still holds the end layer, and the
            // start layer is put back before any start object is rebuilt, since the room, wall and
            // item recovery look up rings and segments by ID in mfloor.OpLayer.
            DeleteRooms(mEndRoomLst);
            DeleteWalls(mEndWallLst);
            DeleteDraggable2DItems(mEndDraggable2DItemLst);
            DeleteFlues(mEndFlueLst);
            DeletePillars(mEndPillarLst);

            // A new layer is built from the stored start layer so that the stored copy stays
            // available for a later Undo.
            mfloor.OpLayer = new CPPOPERATIONLAYER.CppOperationLayer(mStartLayer);
            RecoverRooms(mStartRoomLst, mStartRoomRingIdxLst);
            RecoverWalls(mStartWallLst, mStartWallSegIdxLst);
            RecoverDraggable2DItems(mStartDraggable2DItemLst, mStartDraggable2DItemSegIdxLst, mStartDraggable2DItemPosLst);
            RecoverFlues(mStartFlueLst, mStartFluePosLst);
            RecoverPillars(mStartPillarLst, mStartPillarPosLst);
            mfloor.TurnOverType = mStartTurnOverType;
            // After the rebuild the 2D view drops its selection and redraws the floor, so no
            // selection points at a deleted object.
            var mView = Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DView>();
            mView.ClearSelectState();
            mView.OnFinishFloorDraw();
        }

        public override void Redo()
        {
            // Same steps as Undo with start and end swapped: the start objects go, the end layer
            // and end objects come back.
            DeleteRooms(mStartRoomLst);
            DeleteWalls(mStartWallLst);
            DeleteDraggable2DItems(mStartDraggable2DItemLst);
            DeleteFlues(mStartFlueLst);
            DeletePillars(mStartPillarLst);

            mfloor.OpLayer = new CPPOPERATIONLAYER.CppOperationLayer(mEndLayer);
            RecoverRooms(mEndRoomLst, mEndRoomRingIdxLst);
            RecoverWalls(mEndWallLst, mEndWallSegIdxLst);
            RecoverDraggable2DItems(mEndDraggable2DItemLst, mEndDraggable2DItemSegIdxLst, mEndDraggable2DItemPosLst);
            RecoverFlues(mEndFlueLst, mEndFluePosLst);
            RecoverPillars(mEndPillarLst, mEndPillarPosLst);
            mfloor.TurnOverType = mEndTurnOverType;
            var mView = Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DView>();
            mView.ClearSelectState();
            mView.OnFinishFloorDraw();
        }

        /// <summary>
        /// Clears first, so a second call on a list appends nothing stale. Example: rooms A and B
        /// on rings with IDs 7 and 9 give the list [7, 9].
        /// </summary>
        private void InitRoomRingIdxLst(ref List<int> ringIdxLst, List<Game.HouseManager.Room> roomLst)
        {
            ringIdxLst.Clear();
            for (int i = 0; i < roomLst.Count; ++i)
            {
                ringIdxLst.Add(roomLst[i].ReleatedRing.GetID());
            }
        }

        /// <summary>
        /// Stores each wall's segment ID in wall order; RecoverWalls later finds the segment in the
        /// restored layer by this ID.
        /// </summary>
        private void InitWallSegIdxLst(ref List<int> wallSegIdxLst, List<Game.HouseManager.Wall> wallLst)
        {
            wallSegIdxLst.Clear();
            for (int i = 0; i < wallLst.Count; ++i)
            {
                wallSegIdxLst.Add(wallLst[i].Segment.GetID());
            }
        }

        /// <summary>
        /// A draggable item is tied to a segment through its drag info, so the ID of that attach
        /// segment is saved for RecoverDraggable2DItems.
        /// </summary>
        private void InitDraggable2DItemSegIdxLst(ref List<int> itemSegIdxLst, List<Draggable2DItem> itemLst)
        {
            itemSegIdxLst.Clear();
            for (int i = 0; i < itemLst.Count; ++i)
            {
                CPPOPERATIONLAYER.CppSegment cppSeg = itemLst[i].GetDragInfo().GetAttachSeg();
                itemSegIdxLst.Add(cppSeg.GetID());
            }
        }

        /// <summary>
        /// Saves each item's position from its drag info, in the same order as the segment IDs, so
        /// both can be fed back to AttachSegmentPure together.
        /// </summary>
        private void InitDraggable2DItemPosLst(ref List<Vector2> itemPosLst, List<Draggable2DItem> itemLst)
        {
            itemPosLst.Clear();
            for (int i = 0; i < itemLst.Count; ++i)
            {
                Vector2 pos = itemLst[i].GetDragInfo().GetvPos();
                itemPosLst.Add(pos);
            }

        }

        /// <summary>
        /// Pillars are restored by position only, with no segment or ring ID.
        /// </summary>
        private void InitPillarPosLst(ref List<Vector2> itemPosLst, List<Game.Pillar> itemLst)
        {
            itemPosLst.Clear();
            for (int i = 0; i < itemLst.Count; ++i)
            {
                Vector2 pos = itemLst[i].Get2DPos();
                itemPosLst.Add(pos);
            }

        }

        /// <summary>
        /// Flues are restored by position only, as pillars are.
        /// </summary>
        private void InitFluePosLst(ref List<Vector2> itemPosLst, List<Game.Flue> itemLst)
        {
            itemPosLst.Clear();
            for (int i = 0; i < itemLst.Count; ++i)
            {
                Vector2 pos = itemLst[i].Get2DPos();
                itemPosLst.Add(pos);
            }

        }

        /// <summary>
        /// Walls and rooms are removed through the floor itself, while items, pillars and flues go
        /// through their operation singletons.
        /// </summary>
        private void DeleteWalls(List<Game.HouseManager.Wall> walls)
        {
            for (int i = 0; i < walls.Count; ++i)
            {
                mfloor.DeleteWall(walls[i]);
            }
        }

        private void DeleteRooms(List<Game.HouseManager.Room> rooms)
        {
            for (int i = 0; i < rooms.Count; ++i)
            {
                mfloor.DeleteRoom(rooms[i]);
            }
        }

        /// <summary>
        /// Each item is removed through the WinDoorOperation singleton, the same one
        /// RecoverDraggable2DItems uses to add it back.
        /// </summary>
        private void DeleteDraggable2DItems(List<Draggable2DItem> items)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                Core.TSingleton<Game.WinDoor.WinDoorOperation>.Instance().DeleteDragItem(items[i]);
            }
        }

        private void DeletePillars(List<Game.Pillar> pillars)
        {
            for (int i = 0; i < pillars.Count; ++i)
            {
                Core.TSingleton<Game.PillarOperation>.Instance().DeletePillar(pillars[i]);
            }
        }

        private void DeleteFlues(List<Game.Flue> flues)
        {
            for (int i = 0; i < flues.Count; ++i)
            {
                Core.TSingleton<Game.FlueOperation>.Instance().DeleteFlue(flues[i]);
            }
        }

        /// <summary>
        /// For room i, the ring is fetched from the floor's current layer by ringIdxLst[i], so the
        /// matching layer must already be installed and the ID list must be as long as the room
        /// list. Each room is recovered, bound to that ring and added to the floor again.
        /// </summary>
        private void RecoverRooms(List<Game.HouseManager.Room> rooms, List<int> ringIdxLst)
        {
            for (int i = 0; i < rooms.Count; ++i)
            {
                Game.HouseManager.Room room = rooms[i];
                room.Recover();
                CPPOPERATIONLAYER.CppRing cppRing = mfloor.OpLayer.GetRing(ringIdxLst[i]);
                room.Init(cppRing);
                mfloor.AddRoom(room);
            }
        }

        /// <summary>
        /// Same pattern as RecoverRooms, keyed by segment ID: recover, bind to the segment found in
        /// the current layer, then add to the floor.
        /// </summary>
        private void RecoverWalls(List<Game.HouseManager.Wall> walls, List<int> wallSegIdxLst)
        {
            for (int i = 0; i < walls.Count; ++i)
            {
                Game.HouseManager.Wall wall = walls[i];
                wall.Recover();
                CPPOPERATIONLAYER.CppSegment cppSeg = mfloor.OpLayer.GetSegmentByID(wallSegIdxLst[i]);
                wall.Init(cppSeg);
                mfloor.AddWall(wall);
            }
        }

        /// <summary>
        /// Each pillar goes back to the floor returned by its own GetOwner rather than to mfloor,
        /// and its position is set only after it has been added.
        /// </summary>
        private void RecoverPillars(List<Game.Pillar> pillars, List<Vector2> pillarPosLst)
        {
            for (int i = 0; i < pillars.Count; ++i)
            {
                Game.Pillar pillar = pillars[i];
                pillar.Recover();
                pillar.GetOwner<Game.HouseManager.Floor>().AddPillar(pillar);
                pillar.SetPos(pillarPosLst[i]);
            }
        }

        /// <summary>
        /// Same as RecoverPillars for flues, setting the position with SetvPos after the flue is
        /// re-added to its owning floor.
        /// </summary>
        private void RecoverFlues(List<Game.Flue> flues, List<Vector2> FluePosLst)
        {
            for (int i = 0; i < flues.Count; ++i)
            {
                Game.Flue flue = flues[i];
                flue.Recover();
                flue.GetOwner<Game.HouseManager.Floor>().AddFlue(flue);
                flue.SetvPos(FluePosLst[i]);
            }
        }

        /// <summary>
        /// Each item is recovered, its drag info is re-attached to the segment found by the saved
        /// ID at the saved position, the item is refreshed from that drag info, and only then is it
        /// registered again with WinDoorOperation.
        /// </summary>
        private void RecoverDraggable2DItems(List<Draggable2DItem> items, List<int> itemsSegIdxLst, List<Vector2> itemPosLst)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                Draggable2DItem item = items[i];
                (item as LogicObject).Recover();
                var di = item.GetDragInfo();
                CPPOPERATIONLAYER.CppSegment cppSeg = mfloor.OpLayer.GetSegmentByID(itemsSegIdxLst[i]);
                // The saved Vector2 becomes a Vector3 through Unity's implicit conversion, with z
                // set to 0.
                Vector3 pos = itemPosLst[i];
                di.AttachSegmentPure(cppSeg, pos);
                item.UpdateWithDragInfo();
                Core.TSingleton<Game.WinDoor.WinDoorOperation>.Instance().AddDragItem(item);
            }
        }

        /// <summary>
        /// Only items that are Spawn3D objects marked as deleted are destroyed through the
        /// SpawnManager; other items are just dropped from the list.
        /// </summary>
        private void ClearDraggable2DItemLst(List<Draggable2DItem> items)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                Game.Spawn3D spawn3d = items[i] as Game.Spawn3D;
                if (spawn3d != null && spawn3d.IsDeleted())
                {
                    Core.TSingleton<Game.SpawnManager>.Instance().Destroy(spawn3d);
                }
            }
            items.Clear();
        }

        /// <summary>
        /// Destroys only pillars that are non-null and marked as deleted, then empties the list.
        /// </summary>
        private void ClearPillarLst(List<Game.Pillar> objs)
        {
            for (int i = 0; i < objs.Count; ++i)
            {
                Game.Pillar obj = objs[i];
                if (obj != null && obj.IsDeleted())
                {
                    Core.TSingleton<Game.SpawnManager>.Instance().Destroy(obj);
                }
            }
            objs.Clear();
        }

        /// <summary>
        /// Releases both stored layers and empties every start and end list; the rooms, walls and
        /// other objects in those lists are not destroyed here.
        /// </summary>
        public override void OnClear()
        {
            mStartLayer.Destory();
            mEndLayer.Destory();
            mStartLayer = null;
            mEndLayer = null;
            mStartRoomLst.Clear();
            mStartRoomRingIdxLst.Clear();
            mStartWallLst.Clear();
            mStartWallSegIdxLst.Clear();
            mStartDraggable2DItemLst.Clear();
            mStartDraggable2DItemSegIdxLst.Clear();
            mStartDraggable2DItemPosLst.Clear();
            mStartPillarLst.Clear();
            mStartPillarPosLst.Clear();
            mStartFlueLst.Clear();
            mStartFluePosLst.Clear();

            mEndRoomLst.Clear();
            mEndRoomRingIdxLst.Clear();
            mEndWallLst.Clear();
            mEndWallSegIdxLst.Clear();
            mEndDraggable2DItemLst.Clear();
            mEndDraggable2DItemSegIdxLst.Clear();
            mEndDraggable2DItemPosLst.Clear();
            mEndPillarLst.Clear();
            mEndPillarPosLst.Clear();
            mEndFlueLst.Clear();
            mEndFluePosLst.Clear();
        }

        /// <summary>
        /// Opens this action on the AMT_2D action manager with the floor as its object, which makes
        /// OnInstantiate record the start state.
        /// </summary>
        public static void Begin(Game.HouseManager.Floor floor)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<FloorBaseStructureChangeAction>(floor);
        }

        /// <summary>
        /// When the edit is kept, the view is told that floor drawing has finished before the
        /// action closes; the view's UpdateUndoRedo is passed to End in both cases.
        /// </summary>
        public static void End(bool bDiscard)
        {
            if (!bDiscard)
            {
                Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DView>().OnFinishFloorDraw();
            }
            ActionManager.Get(ActionType.AMT_2D).End(bDiscard, Core.TSingleton<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }

        /// <summary>
        /// Start-state lists, filled by OnInstantiate and used by Undo; each ID or position list
        /// lines up with the object list above it.
        /// </summary>
        private List<Game.HouseManager.Room> mStartRoomLst = new List<Game.HouseManager.Room>();
        private List<int> mStartRoomRingIdxLst = new List<int>();
        private List<Game.HouseManager.Wall> mStartWallLst = new List<Game.HouseManager.Wall>();
        private List<int> mStartWallSegIdxLst = new List<int>();
        private List<Draggable2DItem> mStartDraggable2DItemLst = new List<Draggable2DItem>();
        private List<int> mStartDraggable2DItemSegIdxLst = new List<int>();
        private List<Vector2> mStartDraggable2DItemPosLst = new List<Vector2>();
        private List<Game.Pillar> mStartPillarLst = new List<Game.Pillar>();
        private List<Vector2> mStartPillarPosLst = new List<Vector2>();
        private List<Game.Flue> mStartFlueLst = new List<Game.Flue>();
        private List<Vector2> mStartFluePosLst = new List<Vector2>();
        /// <summary>
        /// Stays None until OnInstantiate reads the floor's turn-over type.
        /// </summary>
        private Draw2D.TurnOverType mStartTurnOverType = Draw2D.TurnOverType.None;

        /// <summary>
        /// End-state lists, filled by OnEnd and used by Redo, paired in the same way as the start
        /// lists.
        /// </summary>
        private List<Game.HouseManager.Room> mEndRoomLst = new List<Game.HouseManager.Room>();
        private List<int> mEndRoomRingIdxLst = new List<int>();
        private List<Game.HouseManager.Wall> mEndWallLst = new List<Game.HouseManager.Wall>();
        private List<int> mEndWallSegIdxLst = new List<int>();
        private List<Draggable2DItem> mEndDraggable2DItemLst = new List<Draggable2DItem>();
        private List<int> mEndDraggable2DItemSegIdxLst = new List<int>();
        private List<Vector2> mEndDraggable2DItemPosLst = new List<Vector2>();
        private List<Game.Pillar> mEndPillarLst = new List<Game.Pillar>();
        private List<Vector2> mEndPillarPosLst = new List<Vector2>();
        private List<Game.Flue> mEndFlueLst = new List<Game.Flue>();
        private List<Vector2> mEndFluePosLst = new List<Vector2>();
        private Draw2D.TurnOverType mEndTurnOverType = Draw2D.TurnOverType.None;

        private Game.HouseManager.Floor mfloor;
        /// <summary>
        /// Layers built from the floor's layer at the start and at the end; Undo and Redo install
        /// new copies of them, never these objects themselves.
        /// </summary>
        private CPPOPERATIONLAYER.CppOperationLayer mStartLayer;
        private CPPOPERATIONLAYER.CppOperationLayer mEndLayer;
    }
}
