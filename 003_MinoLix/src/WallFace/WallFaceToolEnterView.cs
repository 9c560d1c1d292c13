/*
 * Lets the user pick one wall face in the 3D view, highlights it and can pass it on to the wall
 * face edit state. A left or right click casts a ray from the mouse. A hit on a straight wall goes
 * through InitWallFaceData, which replaces the wall segment with the matching edge of the room's
 * inner contour. InitWallFaceDrawDatas then gathers every room wall on that edge, plus their
 * openings, into the WallFaceData held in mSelectedWallFaceData. OnRender outlines that selection,
 * Enter hands it to WallFaceOperation, and Exit returns to the state given through SetPreState.
 * Switching floors drops the selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Game.RightMenu;
using MinoLix.Game.State;
using UnityEngine.UI.Extention;
using MinoLix.Game;

namespace MinoLix.WallFace
{
    public class WallFaceToolEnterView : ViewPresenter
    {
        private Color m_colWallSelected = new Color32(0, 122, 204, 200); 
        [SerializeField]
        private GameObject m_EnterBtn;
        [SerializeField]
        private GameObject m_ExitBtn;
        [SerializeField]
        private FloorDropDown m_FloorDropDown;
        /// <summary>
        /// State to return to on exit, supplied through SetPreState; when it is null, GotoPreState
        /// falls back to RoamState.
        /// </summary>
        private BaseState m_PreState;

        /// <summary>
        /// Current selection; null means no wall face is picked. It is cleared on hide and on floor
        /// switch, and it stays unchanged when a click misses or finds no matching room edge.
        /// </summary>
        private WallFaceData mSelectedWallFaceData = null;

        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_EnterBtn).onClick = this.OnClickEnterBtn;
            UIEventListener.Get(m_ExitBtn).onClick = this.OnClickExitBtn;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Enter starts disabled on every show and is enabled only after a click while a
            // selection exists.
            DisableEnterBtn();
            InitFloorDropDown();
        }

        protected override void OnHide()
        {
            base.OnHide();
            mSelectedWallFaceData = null;
            WallFaceOperation.Instance().WallFaceDataCopyBase = null;
        }

        public override void OnRender()
        {
            DrawSelectedWallFace();
        }

        private void DrawSelectedWallFace()
        {
            if (mSelectedWallFaceData != null)
            {
                // Draws the face as a closed rectangle: the bottom corners sit at the floor's
                // start height, the top corners are raised by the face height, and the first
                // corner is repeated to close the loop. For a start height of 3 and a height of
                // 2.8, the top edge sits at 5.8.
                float startHeight = mSelectedWallFaceData.OwnerRoom.GetOwner<Floor>().GetStartHeight();
                Vector2 s = mSelectedWallFaceData.Seg2D.Start;
                Vector2 e = mSelectedWallFaceData.Seg2D.End;
                Vector3 vStart = CGMath.Vector2ToVector3(s, startHeight);
                Vector3 vEnd = CGMath.Vector2ToVector3(e, startHeight);
                float fHeight = mSelectedWallFaceData.Height;
                Vector3 vStartTop = CGMath.Vector2ToVector3(s, startHeight + fHeight);
                Vector3 vEndTop = CGMath.Vector2ToVector3(e, startHeight + fHeight);
                GLDraw.DrawThickLine3Ds(new Vector3[]{vStart, vEnd, vEndTop, vStartTop, vStart}, m_colWallSelected, 32, 0.05f);
            }
        }

        private void OnClickEnterBtn(GameObject obj)
        {
            if (mSelectedWallFaceData != null)
            {
                // The selection is handed to WallFaceOperation before the asynchronous state
                // change is requested.
                WallFaceOperation.Instance().InitWallFaceData(mSelectedWallFaceData);

                StateManager.Instance().GotoStateAsync(typeof(Game.States.WallFaceEditState));
            }
        }

        private void OnClickExitBtn(GameObject obj)
        {
            // When returning from the edit state, WallFaceAreaMgr is reinitialized from the data
            // WallFaceOperation holds, before the state switch.
            if (this.m_PreState is Game.States.WallFaceEditState)
            {
                WallFaceAreaMgr.Instance().InitWallFaceData(WallFaceOperation.Instance().WallFaceData);
            }
            GotoPreState();

            UIMgr.UIController.Instance().GetView<MainBar.MainBarView>().DisableBtnOrActiveBtn(true);
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            HitResult hitResult;
            // The ray is built from Input.mousePosition rather than the pos argument. The hit
            // counts only when the polygon belongs to a Wall and carries the Wall flag.
            if(HitCheck.HSRaycast(CameraMgr.CameraManager.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out hitResult, HitCheck.BSPCheckedLayers)
                && hitResult.HitPolygon.ObjRelated is Wall
                && hitResult.HitPolygon.PolyFlag == Game.selroRex.PolygonFlags.Wall)
            {
                Wall wall = hitResult.HitPolygon.ObjRelated as Wall;
                // Circular curved walls are refused with a message, leaving the selection and the
                // Enter button as they were.
                if (wall.IsCircleCurve())
                {
                    TSingleton<Tool.UIHelper>.Instance().LogMessage("弧墙暂不可编辑.", HUD.MessageColor.Black);
                    return false;
                }
                InitWallFaceData(wall, hitResult.HitInfo.normal);
            }
            // A miss keeps any earlier selection, so the button is enabled for that selection as
            // well.
            if (mSelectedWallFaceData != null)
            {
                EnableEnterBtn();
            }
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            HitResult hitResult;
            if (HitCheck.HSRaycast(CameraMgr.CameraManager.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out hitResult, HitCheck.BSPCheckedLayers)
                && hitResult.HitPolygon.ObjRelated is Wall
                && hitResult.HitPolygon.PolyFlag == Game.selroRex.PolygonFlags.Wall)
            {
                Wall wall = hitResult.HitPolygon.ObjRelated as Wall;
                if (wall.IsCircleCurve())
                {
                    TSingleton<Tool.UIHelper>.Instance().LogMessage("弧墙暂不可编辑.", HUD.MessageColor.Black);
                    return false;
                }
                InitWallFaceData(wall, hitResult.HitInfo.normal);

                // ShowWallFaceRightMenu reads mSelectedWallFaceData, which still holds the earlier
                // selection if InitWallFaceData found no matching edge.
                ShowWallFaceRightMenu();
            }
            if (mSelectedWallFaceData != null)
            {
                EnableEnterBtn();
            }
            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            return false;
        }

        private void InitWallFaceData(Wall wall, Vector3 vNormal)
        {
            // The wall segment and the owning room are both taken for the face on the side of the
            // hit normal.
            Segment2D wallSeg2D = wall.GetSegment2D(CGMath.Vector3ToVector2(vNormal));
            Room room = wall.GetFaceOwner(vNormal);

            if (room != null)
            {
                List<List<Vector2>> midPolys = room.GetInnerContourPoints();
                for (int i = 0; i < midPolys.Count; i++)
                {
                    List<Vector2> tempPolygon = midPolys[i];
                    // An empty contour ends the whole search, including any contours after it.
                    if (tempPolygon.Count <= 0)
                        return;

                    tempPolygon = CGMath.MergeCollinearPoints(tempPolygon);
                    // Appending the first point closes the loop, so the inner loop also checks the
                    // last-to-first edge. A merged contour of 4 points becomes 5 and yields the
                    // edges 0-1, 1-2, 2-3 and 3-0.
                    tempPolygon.Add(tempPolygon[0]);
                    for (int j = 0; j < tempPolygon.Count - 1; j++)
                    {
                        Vector2 randomA = tempPolygon[j];
                        Vector2 randomB = tempPolygon[j + 1];
                        // The first edge that contains the wall segment's center replaces the
                        // segment, so collinear walls along one room edge become one face; only
                        // that first match is used.
                        if (CGMath.IsPointOnSegmentByDistance(randomA, randomB, wallSeg2D.GetCenter()))
                        {
                            wallSeg2D = new Segment2D(randomA, randomB);
                            InitWallFaceDrawDatas(room, wallSeg2D, vNormal);
                            return;
                        }
                    }
                }
            }
        }

        private void InitWallFaceDrawDatas(Room room, Segment2D seg, Vector3 vNormal)
        {
            Floor floor = room.GetOwner<Floor>();
            if (floor != null)
            {
                List<WallFaceBlockData> drawDatas = new List<WallFaceBlockData>();
                List<WallFaceHoleData> holeDatas = new List<WallFaceHoleData>();
                List<Wall> relatedWalls = room.GetWalls();
                for (int i = 0; i < relatedWalls.Count; i++)
                {
                    Wall relatedWall = relatedWalls[i];
                    Segment2D relatedWallSeg2D = relatedWall.GetSegment2D(CGMath.Vector3ToVector2(vNormal));
                    // A wall belongs to the face when its segment lies on the chosen edge within
                    // half its thickness, with the same normal used to pick the face side.
                    if (relatedWallSeg2D != null && CGMath.IsSegmentOnSegmentByDistance(relatedWallSeg2D, seg, relatedWall.Thickness * 0.5f))
                    {
                        // Segments running against the edge are reversed so that every block
                        // shares the edge's direction. With edge direction (1,0) and wall
                        // direction (-1,0), the difference (2,0) is not near zero, so Start and
                        // End are swapped.
                        if (!CGMath.IsZeroVector2(seg.Direction() - relatedWallSeg2D.Direction(), 0.001f))
                        {
                            relatedWallSeg2D = new Segment2D(relatedWallSeg2D.End, relatedWallSeg2D.Start);
                        }
                        WallFaceBlockData dataTest = new WallFaceBlockData(relatedWallSeg2D, relatedWall.GetFaceInfo(vNormal), relatedWall.Height);
                        drawDatas.Add(dataTest);

                        List<WallFaceHoleData> resultHoleDatas = InitHoleDatas(floor, relatedWall);
                        holeDatas.AddRange(resultHoleDatas);
                    }
                }
                // If no wall matched, nothing is built and the earlier selection is kept.
                if (drawDatas.Count > 0)
                {
                    mSelectedWallFaceData = new WallFaceData(room, drawDatas, seg);

                    // Holes are attached before UpdateSkirtinglineHoleData, InitAllPolygon and
                    // InitAreaGroup run, in that order, on the new object.
                    mSelectedWallFaceData.HoleDatas = holeDatas;
                    mSelectedWallFaceData.UpdateSkirtinglineHoleData();
                    mSelectedWallFaceData.InitAllPolygon();
                    mSelectedWallFaceData.InitAreaGroup();
                }
            }
        }

        /// <summary>
        /// Collects the windows and doors, wall holes and rails that the floor reports for this
        /// wall; entries without brush data are skipped.
        /// </summary>
        private List<WallFaceHoleData> InitHoleDatas(Floor floor, Wall wall)
        {
            float startHeight = floor.GetStartHeight();
            List<Game.WinDoor.WinDoorBase> wallWinDoors = floor.GetWinDoors(wall);
            List<WallHole> wallWallHoles = floor.GetWallHoles(wall);
            List<Rail> wallRails = floor.GetRails(wall);

            List<WallFaceHoleData> holeDatas = new List<WallFaceHoleData>();
            for(int i = 0; i < wallWinDoors.Count; i++)
            {
                BrushData brushData = wallWinDoors[i].GetBrushData();
                if (brushData != null)
                {
                    WallFaceHoleData wfhd = GetWallFaceHoleData(brushData, startHeight);
                    holeDatas.Add(wfhd);
                }
            }

            for (int i = 0; i < wallWallHoles.Count; i++)
            {
                BrushData brushData = wallWallHoles[i].GetBrushData();
                if (brushData != null)
                {
                    WallFaceHoleData wfhd = GetWallFaceHoleData(brushData, startHeight);
                    holeDatas.Add(wfhd);
                }
            }

            for (int i = 0; i < wallRails.Count; i++)
            {
                BrushData brushData = wallRails[i].GetBrushData();
                if (brushData != null)
                {
                    WallFaceHoleData wfhd = GetWallFaceHoleData(brushData, startHeight);
                    holeDatas.Add(wfhd);
                }
            }
            return holeDatas;
        }

        private WallFaceHoleData GetWallFaceHoleData(BrushData brush, float fStartHeight)
        {
            List<Vector3> points = brush.m_FacePoints;
            List<Vector2> segPoints = new List<Vector2>();
            for(int i = 0; i < points.Count; i++)
            {
                segPoints.Add(CGMath.Vector3ToVector2(points[i]));
            }
            // Uses face points 0, 1 and 3, so the brush needs at least four. Points 0 to 3 give
            // the plan segment, point 0's height minus the floor start gives the bottom, and point
            // 1's height minus point 0's gives the hole height. Points at 3.9 and 6.0 over a start
            // of 3 give a bottom of 0.9 and a height of 2.1.
            WallFaceHoleData resultData = new WallFaceHoleData(new Segment2D(segPoints[0], segPoints[3]), points[0].y - fStartHeight, points[1].y - points[0].y);
            return resultData;
        }

        private void GotoPreState()
        {
            if (this.m_PreState != null)
                StateManager.Instance().GotoStateAsync(this.m_PreState.GetType());
            else
                StateManager.Instance().GotoStateAsync(typeof(Game.States.RoamState));
        }

        private void EnableEnterBtn()
        {
            this.m_EnterBtn.GetComponent<UnityEngine.UI.Button>().interactable = true;
        }

        private void DisableEnterBtn()
        {
            this.m_EnterBtn.GetComponent<UnityEngine.UI.Button>().interactable = false;
        }


        public void SetPreState(BaseState state)
        {
            this.m_PreState = state;
        }

        private void ShowWallFaceRightMenu()
        {
            if (mSelectedWallFaceData != null)
            {
                var parameter = new RightMenuParamter();
                parameter.userData = mSelectedWallFaceData;
                // The menu receives the selected WallFaceData as its user data.
                TSingleton<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WallFace, parameter, "墙面");
            }
        }

        public void InitFloorDropDown()
        {
            // The first callback isolates the current floor and the second shows all floors; both
            // also disable Enter, because SwichFloor drops the selection.
            m_FloorDropDown.InitFloorDropDown(true, true, () => { SwichFloor(true); DisableEnterBtn(); }, () => { SwichFloor(false); DisableEnterBtn(); });
        }
        private void SwichFloor(bool selectOne)
        {
            // The selection is cleared before the view changes. The current state is cast to the
            // entry tool state and is told about the switch only when that cast succeeds.
            mSelectedWallFaceData = null;

            var tool = TSingleton<StateManager>.Instance().GetCurState() as Game.States.WallFaceToolEnterState;
            if (selectOne)
            {
                Floor floor = House.Instance().GetCurrentFloor();
                House.Instance().OnlyShowFloor(floor);
                if (tool != null)
                {
                    tool.LookOneFloor();
                }
            }
            else
            {
                House.Instance().ShowAllFloor();
                if (tool != null)
                {
                    tool.LookAllFloor();
                }
            }
            TSingleton<RightMenuImplement>.Instance().HideMenu();
        }

    }
}
