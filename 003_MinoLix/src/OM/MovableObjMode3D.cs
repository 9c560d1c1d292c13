/*
 * Operation mode that drags a movable object and, while active, draws live distance guides from
 * the object to its surroundings. Enter opens a Spawn3DDragAction and starts the object's
 * MonoActor moving from the initial ray and hit. Exit stops the move, closes the action one frame
 * later and hides the labels. OnRender picks the guide. In the top-view states it measures from
 * each side of the object's top rectangle to the nearest facing edge of the room's floor outline.
 * For wall-placed objects in other states it measures from the object's box to the hit wall's
 * ends, floor and ceiling. The four distance labels are static, shared by all instances and
 * created lazily.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MinoLix.Core;
using MinoLix.HSAction;
using MinoLix.CameraMgr;
using MinoLix.Game;
using MinoLix.Tool;
using MinoLix.Game.HouseManager;
using MinoLix.GPCWrapper;

namespace MinoLix.OM
{
    public class MovableObjMode3D : OperationMode
    {
        private MovableObject m_obj3D = null;
        /// <summary>
        /// Actor component on the object's root. It stays null when the root is missing, and then
        /// Enter, the move handling in Exit, and OnRender do nothing.
        /// </summary>
        private MonoActor m_MoveInst = null;
        private Ray m_InitRay;
        private Vector3 m_InitHit = Vector3.zero;

        public MovableObjMode3D(MovableObject obj, Ray initRay, Vector3 initHit, System.Action actionEndCallBack = null)
        {
            m_obj3D = obj;
            GameObject gObj = obj.GetRoot();
            if (gObj != null)
            {
                m_MoveInst = gObj.GetComponent<MonoActor>();
                m_InitRay = initRay;
                m_InitHit = initHit;
            }
            // The labels are static, so each one is instantiated only when it is missing; Unity's
            // null comparison also treats a destroyed label as missing.
            if(null == s_fText3D)
            {
                s_fText3D = Load3DText();
            }
            if (null == s_bText3D)
            {
                s_bText3D = Load3DText();
            }
            if (null == s_lText3D)
            {
                s_lText3D = Load3DText();
            }
            if (null == s_rText3D)
            {
                s_rText3D = Load3DText();
            }

            // A null callback leaves the field at its default of null.
            if (null != actionEndCallBack)
            {
                m_ActionEndCallBack = actionEndCallBack;
            }
        }

        internal override void Enter()
        {
            if (m_MoveInst != null)
            {
                // The drag action is opened before the actor starts moving; DoneMove closes it.
                HSAction.ActionManager.Get(ActionType.AMT_3D).Begin<Spawn3DDragAction>(m_obj3D);
                m_MoveInst.StartMove(m_InitRay, m_InitHit);
            }
        }

        internal override void Exit()
        {
            if (m_MoveInst != null)
            {
                // Read before StopMove so that the state from before stopping decides whether the
                // action must be ended.
                bool moving = m_MoveInst.IsMoving();
                m_MoveInst.StopMove();
                if (moving)
                {
                    // OperationMode is not a component, so the coroutine runs on the actor.
                    m_MoveInst.StartCoroutine(DoneMove());
                }
            }

            // The labels are hidden even when no actor was found; the constructor makes sure they
            // exist.
            s_fText3D.SetActive(false);
            s_bText3D.SetActive(false);
            s_lText3D.SetActive(false);
            s_rText3D.SetActive(false);
        }

        IEnumerator DoneMove()
        {
            // Waits one frame, then ends the action and runs the end callback.
            yield return 0;
            HSAction.ActionManager.Get(ActionType.AMT_3D).End(this.m_ActionEndCallBack);
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            // The context menu appears only for a selected Furniture that has stopped moving; the
            // click is consumed in every case.
            if (m_MoveInst != null && !m_MoveInst.IsMoving() && m_obj3D.IsSelected)
            {
                Furniture fur = m_obj3D as Furniture;
                if (fur != null)
                {
                    TSingleton<UIHelper>.Instance().ShowGoodsContextMenu(true, fur);

                }
            }
            return true;
        }

        public override void OnRender()
        {
            if (m_MoveInst != null)
            {
                if (this.Parent is Game.States.TopViewState || this.Parent is Game.States.DropCeilingPreviewTopViewState)
                {
                    DrawDistance(m_obj3D);
                }
                else
                {
                    // The implicit conversion shows that MovableObject is a Spawn3D; outside top
                    // view only wall-placed objects get guides.
                    Spawn3D spawn3D = m_obj3D;
                    if (null != spawn3D && spawn3D.GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
                    {
                        DrawOnWallObjDistance(m_obj3D);
                    }
                }
            }
        }

        /// <summary>
        /// 画一次距离检测线
        /// </summary>
        protected void DrawDistance(Spawn3D obj3D)
        {
            if (null == obj3D || null == obj3D.GetRoot())
            {
                return;
            }
            // The raycast only decides bInHouse: the hit must be a floor or area-top polygon, or a
            // custom mesh owned by an Area.
            bool bInHouse = false;
            Room eMosueRoom = null;
            MinoLix.Game.HitResult hitResult = new MinoLix.Game.HitResult();
            if (HitCheck.HSRaycast(TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out hitResult, HitCheck.DefaultCheckedLayers))
            {
                if (null != hitResult.HitPolygon
                    && (hitResult.HitPolygon.PolyFlag == Game.selroRex.PolygonFlags.Floor || hitResult.HitPolygon.PolyFlag == Game.selroRex.PolygonFlags.Area_Top))
                {
                    bInHouse = true;
                    if (hitResult.HitPolygon.ObjRelated is Area)
                    {
                        TileArea tile1 = TSingleton<Game.AreaOpe.AreaOperation>.Instance().GetTile(hitResult.HitPolygon.ObjRelated as Area);
                        if (null != tile1)
                        {
                            eMosueRoom = tile1.GetOwner<Room>();
                        }
                    }
                    else
                    {
                        eMosueRoom = hitResult.HitPolygon.ObjRelated as Room;
                    }
                }
                else if (null != hitResult.HitCustomMesh && hitResult.HitCustomMesh.Owner is Area)
                {
                    bInHouse = true;
                    TileArea tile = TSingleton<Game.AreaOpe.AreaOperation>.Instance().GetTile(hitResult.HitCustomMesh.Owner as Area);
                    if (null != tile)
                    {
                        eMosueRoom = tile.GetOwner<Room>();
                    }
                }
            }
            //以物体位置所在的房间为准
            eMosueRoom = TSingleton<House>.Instance().GetRoomWithPos(obj3D.GetPosition());

            // If any of these pieces is missing, all four labels are hidden.
            if (!bInHouse || null == eMosueRoom || null == eMosueRoom.GetOwner<Floor>())
            {
                s_fText3D.SetActive(false);
                s_bText3D.SetActive(false);
                s_lText3D.SetActive(false);
                s_rText3D.SetActive(false);
                return;
            }
            var eFloor = eMosueRoom.GetOwner<Floor>();
            // Guides are drawn at the top of the room's floor level, which is start height plus
            // floor height.
            float num = eFloor.GetStartHeight() + eFloor.GetHeight();
            // Scales line thickness with the top-view camera zoom.
            float fScale = TSingletonComponent<GlobalObjectHelper>.Instance().m_TopViewCamerCtrl.GetOrthographicCoefficient();
            var obj3DExtendPoints = obj3D.GetTopPolygon2();
            // Only a four-cornered top outline is measured; otherwise the method returns without
            // changing the labels.
            if (obj3DExtendPoints.Count != 4)
            {
                return;
            }

            var edgeDirs = new Vector2[4];
            var edgeMids = new Vector2[4];
            for (int i = 0; i < 4; ++i)
            {
                // edgeDirs[i] is the unit normal of side i (corner i to corner i+1), the direction
                // in which that side is measured; edgeMids[i] is where its measurement starts.
                edgeDirs[i] = CGMath.VectorNormal(obj3DExtendPoints[i] - obj3DExtendPoints[(i + 1) % 4]).normalized;
                edgeMids[i] = (obj3DExtendPoints[i] + obj3DExtendPoints[(i + 1) % 4]) * 0.5f;

                var start = CGMath.Vector2ToVector3(obj3DExtendPoints[i], num);
                var end = CGMath.Vector2ToVector3(obj3DExtendPoints[(i + 1) % 4], num);
                GLDraw.DrawThickLine3D(start, end, Color.green, 32, 0.01f * fScale);
            }

            var hits = new List<Vector2>[] { new List<Vector2>(), new List<Vector2>(), new List<Vector2>(), new List<Vector2>() };
            Polygon floorPolygon = eMosueRoom.FloorPolygon as Polygon;
            for (int i = 0; i < floorPolygon.NofContours; ++i)
            {
                var points = CGMath.MergeCollinearPoints(floorPolygon.GetContour(i).ToList(), 0.001f);
                CGMath.MergeSamePoints(ref points, 0.001f);
                if (points.Count < 3) continue;
                // Contours are brought into counter-clockwise order, then holes get their normals flipped
                // so outerNormal is consistent for outer and hole contours.
                if (!CGMath.IsPolygonInClockOrder(points))
                {
                    points.Reverse();
                }
                // Normals of hole contours are negated, so outerNormal can be compared the same
                // way for outer boundaries and holes.
                float clockRate = floorPolygon.ContourIsHole[i] ? -1f : 1f;
                for (int j = 0; j < points.Count; ++j)
                {
                    var outerNormal = CGMath.VectorNormal(points[(j + 1) % points.Count] - points[j]).normalized * clockRate;

                    for (int m = 0; m < 4; ++m)
                    {
                        // A floor edge counts for side m only when its normal is almost exactly
                        // opposite edgeDirs[m], within about 0.8 degrees. A rectangle's sides have
                        // distinct normals, so at most one side matches, and the loop stops there.
                        if (Vector2.Dot(outerNormal, edgeDirs[m]) < -0.9999f)
                        {
                            var edge = new Segment2D(points[j], points[(j + 1) % points.Count]);
                            // Foot of the perpendicular from the side's midpoint onto the floor
                            // edge's line; if the foot falls outside the edge, that floor edge is
                            // skipped.
                            var hitPoint = CGMath.ProjectPointToLine(edge.Start, edge.Direction(), edgeMids[m]);

                            if (!CGMath.IsPointOnSegment(edge.Start, edge.End, hitPoint, 0.001f))
                                break;
                            // A hit is kept only when its foot lies ahead of the midpoint along
                            // edgeDirs[m], so edges behind that side are ignored.
                            if (Vector2.Dot((hitPoint - edgeMids[m]).normalized, edgeDirs[m]) > 0.0001f)//是物体线断和内部点线段表面的内侧才检测是否碰撞
                            {
                                hits[m].Add(hitPoint);
                            }
                            break;
                        }
                    }
                }
            }
            // Sides 0 to 3 map to the left, right, back and front labels.
            var text3Ds = new GameObject[] { s_lText3D, s_rText3D, s_bText3D, s_fText3D };
            for (int i = 0; i < 4; ++i)
            {
                var hitPoints = hits[i];
                if (hitPoints.Count < 1)
                {
                    text3Ds[i].SetActive(false);
                    continue;
                }
                // The nearest hit wins. The Vector2 points widen to Vector3 with zero z, so this
                // is the plain 2D distance; for example, hits at 2 m and 3.5 m from the midpoint
                // give 2.
                int nMinIndex = 0;
                float nMinLen = Vector3.Distance(hitPoints[0], edgeMids[i]);
                for (int j = 1; j < hitPoints.Count; ++j)
                {
                    float fLen = Vector3.Distance(hitPoints[j], edgeMids[i]);
                    if (fLen < nMinLen)
                    {
                        nMinLen = fLen;
                        nMinIndex = j;
                    }
                }
                var startPos = CGMath.Vector2ToVector3(edgeMids[i], num);
                var endPos = CGMath.Vector2ToVector3(hitPoints[nMinIndex], num);

                // The label sits halfway along the guide, laid flat by the 90 degree x rotation,
                // and shows the distance with two decimals, so 1.234 becomes 1.23.
                text3Ds[i].SetActive(true);
                text3Ds[i].transform.localEulerAngles = new Vector3(90f, 0, 0);
                text3Ds[i].transform.position = (startPos + endPos) * 0.5f;
                text3Ds[i].GetComponent<TextMesh>().text = nMinLen.ToString("f2");
                GLDraw.DrawThickLine3D(startPos, endPos, Color.green, 32, 0.01f * fScale);
            }

        }

        /// <summary>
        /// 画一次放在墙上的物体距离检测线
        /// </summary>
        protected void DrawOnWallObjDistance(Spawn3D obj3D)
        {

            MinoLix.Game.HitResult hitInfo;
            // Guides need a BSP wall polygon under the cursor whose owner is a Wall; otherwise all
            // labels are hidden.
            if (!HitCheck.HSRaycast(TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out hitInfo, HitCheck.BSPCheckedLayers)
               || hitInfo.HitPolygon == null || hitInfo.HitPolygon.PolyFlag != Game.selroRex.PolygonFlags.Wall)
            {
                //定位盒子不显示距离
                s_fText3D.SetActive(false);
                s_bText3D.SetActive(false);
                s_lText3D.SetActive(false);
                s_rText3D.SetActive(false);
                return;
            }
            Wall bspWall = hitInfo.HitPolygon.ObjRelated as Wall;
            if(null == bspWall)
            {
                //定位盒子不显示距离
                s_fText3D.SetActive(false);
                s_bText3D.SetActive(false);
                s_lText3D.SetActive(false);
                s_rText3D.SetActive(false);
                return;
            }

            //画出模型宽高盒子的边
            Vector3[] _45cm_Obj_Sides = new Vector3[4];
            var obj3DPos = obj3D.GetPosition();
            // Corners of the object's box, top edge first; the array allocated above is replaced
            // by this result.
            _45cm_Obj_Sides = GetWallObject3DSidePoint(obj3D, obj3DPos);
            DrawObj3DSideLine(_45cm_Obj_Sides, 1f);

            //得出墙的左右侧边线段
            Segment2D hitWallSegment = bspWall.GetSegment2D(CGMath.Vector3ToVector2(hitInfo.HitInfo.normal));
            if(null == hitWallSegment)
            {
                //定位盒子不显示距离
                s_fText3D.SetActive(false);
                s_bText3D.SetActive(false);
                s_lText3D.SetActive(false);
                s_rText3D.SetActive(false);
                return;
            }
            // Floor and ceiling heights come from the house's current floor.
            Floor hitFloor = TSingleton<House>.Instance().GetCurrentFloor();
            //墙的左右线的四个端点
            var f_Vector3 = CGMath.Vector2ToVector3(hitWallSegment.Start, hitFloor.GetStartHeight() + hitFloor.GetHeight());
            var f_Vector3_1 = CGMath.Vector2ToVector3(hitWallSegment.End, hitFloor.GetStartHeight() + hitFloor.GetHeight());
            var low_Vector3 = CGMath.Vector2ToVector3(hitWallSegment.Start, hitFloor.GetStartHeight());
            var low_Vector3_1 = CGMath.Vector2ToVector3(hitWallSegment.End, hitFloor.GetStartHeight());
            //定位盒子的四个侧边的中点
            Vector3 _0Mid_Vector3 = (_45cm_Obj_Sides[3] + _45cm_Obj_Sides[2]) * 0.5f;
            Vector3 _1Mid_Vector3 = (_45cm_Obj_Sides[1] + _45cm_Obj_Sides[0]) * 0.5f;
            Vector3 _2Mid_Vector3 = (_45cm_Obj_Sides[0] + _45cm_Obj_Sides[3]) * 0.5f;
            Vector3 _3Mid_Vector3 = (_45cm_Obj_Sides[2] + _45cm_Obj_Sides[1]) * 0.5f;
            //四条射线碰撞到四个墙边的点
            var hit_0Point = CGMath.ProjectPointToLine(low_Vector3, low_Vector3 - low_Vector3_1, _0Mid_Vector3);
            var hit_1Point = CGMath.ProjectPointToLine(f_Vector3, f_Vector3 - f_Vector3_1, _1Mid_Vector3);
            var hit_2Point = CGMath.ProjectPointToLine(low_Vector3, low_Vector3 - f_Vector3, _2Mid_Vector3);
            var hit_3Point = CGMath.ProjectPointToLine(low_Vector3_1, low_Vector3_1 - f_Vector3_1, _3Mid_Vector3);
            //画出中间的距离框
            GLDraw.DrawThickLine3D(_0Mid_Vector3, hit_0Point, Color.green, 32, 0.01f);
            GLDraw.DrawThickLine3D(_1Mid_Vector3, hit_1Point, Color.green, 32, 0.01f);
            GLDraw.DrawThickLine3D(_2Mid_Vector3, hit_2Point, Color.green, 32, 0.01f);
            GLDraw.DrawThickLine3D(_3Mid_Vector3, hit_3Point, Color.green, 32, 0.01f);

            #region 文字显示距离设置
            //前面文字提示
            s_fText3D.SetActive(true);
            // LookRotation of the reversed wall normal points the label's forward axis into the
            // wall. Each label then sits halfway between a box midpoint and its projection; if
            // that distance is zero, the normalized vector is zero and the label stays on the
            // midpoint.
            s_fText3D.transform.rotation = Quaternion.LookRotation(-hitInfo.HitInfo.normal);
            s_fText3D.transform.position = _1Mid_Vector3 + (hit_1Point - _1Mid_Vector3).normalized * (hit_1Point - _1Mid_Vector3).magnitude * 0.5f;
            s_fText3D.GetComponent<TextMesh>().text = (hit_1Point - _1Mid_Vector3).magnitude.ToString("f2");
            //后面文字提示
            s_bText3D.SetActive(true);
            s_bText3D.transform.rotation = Quaternion.LookRotation(-hitInfo.HitInfo.normal);
            s_bText3D.transform.position = _0Mid_Vector3 + (hit_0Point - _0Mid_Vector3).normalized * (hit_0Point - _0Mid_Vector3).magnitude * 0.5f;
            s_bText3D.GetComponent<TextMesh>().text = (hit_0Point - _0Mid_Vector3).magnitude.ToString("f2");
            //左面文字提示
            s_lText3D.SetActive(true);
            s_lText3D.transform.rotation = Quaternion.LookRotation(-hitInfo.HitInfo.normal);
            s_lText3D.transform.position = _2Mid_Vector3 + (hit_2Point - _2Mid_Vector3).normalized * (hit_2Point - _2Mid_Vector3).magnitude * 0.5f;
            s_lText3D.GetComponent<TextMesh>().text = (hit_2Point - _2Mid_Vector3).magnitude.ToString("f2");
            //右面文字提示
            s_rText3D.SetActive(true);
            s_rText3D.transform.rotation = Quaternion.LookRotation(-hitInfo.HitInfo.normal);
            s_rText3D.transform.position = _3Mid_Vector3 + (hit_3Point - _3Mid_Vector3).normalized * (hit_3Point - _3Mid_Vector3).magnitude * 0.5f;
            s_rText3D.GetComponent<TextMesh>().text = (hit_3Point - _3Mid_Vector3).magnitude.ToString("f2");
            #endregion
        }

        protected void DrawObj3DSideLine(Vector3[] points, float coefficient)
        {
            GLDraw.DrawThickLine3D(points[0], points[1], Color.green, 32, 0.01f * coefficient);
            GLDraw.DrawThickLine3D(points[1], points[2], Color.green, 32, 0.01f * coefficient);
            GLDraw.DrawThickLine3D(points[2], points[3], Color.green, 32, 0.01f * coefficient);
            GLDraw.DrawThickLine3D(points[3], points[0], Color.green, 32, 0.01f * coefficient);
        }

        protected Vector3[] GetWallObject3DSidePoint(Spawn3D obj3D, Vector3 obj3DPos)
        {
            // Half the scaled width along the object's world right axis, and the full scaled
            // height along its world up axis.
            Vector3 LocalRight = obj3D.GetRoot().transform.localToWorldMatrix.MultiplyVector(Vector3.right).normalized
                * 0.5f * (obj3D.GetSpawnInfo().GetSize().x * obj3D.GetAbsScale().x);
            Vector3 LocalUp = obj3D.GetRoot().transform.localToWorldMatrix.MultiplyVector(Vector3.up).normalized
                * (obj3D.GetSpawnInfo().GetSize().y * obj3D.GetAbsScale().y);
            // obj3DPos is treated as the top center, so corners 0 and 1 are top-left and
            // top-right, and 2 and 3 lie one height lower. Example: width 1 and height 2 at (0, 2,
            // 0) with identity transform and unit scale give (-0.5,2,0), (0.5,2,0), (0.5,0,0) and
            // (-0.5,0,0).
            return new Vector3[4] {
                obj3DPos - LocalRight,
                obj3DPos + LocalRight,
                obj3DPos + LocalRight - LocalUp,
                obj3DPos - LocalRight - LocalUp
            };
        }

        /// <summary>
        /// Front, back, left and right distance labels, shared by every instance of this mode.
        /// </summary>
        static GameObject s_fText3D = null;
        static GameObject s_bText3D = null;
        static GameObject s_lText3D = null;
        static GameObject s_rText3D = null;

        GameObject Load3DText()
        {
            // Each call instantiates a new copy of the prefab, scaled to 0.03, laid flat and
            // hidden until a guide shows it.
            var gj = Resources.Load<GameObject>("Prefab/Models/3Dtext");
            gj = UnityEngine.Object.Instantiate(gj) as GameObject;
            gj.transform.localScale = new Vector3(0.03f, 0.03f, 0.03f);
            gj.transform.localEulerAngles = new Vector3(90f, 0, 0);
            gj.SetActive(false);
            return gj;
        }

        /// <summary>
        /// Callback passed to the action manager's End when a move finishes.
        /// </summary>
        System.Action m_ActionEndCallBack = null;
    }
}
