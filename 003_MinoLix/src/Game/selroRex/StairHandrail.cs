/*
 * Builds and removes the 3D handrail of a stair. It places pillars along the stair's right and
 * left sides and around the floor hole the stair rises through, then joins consecutive pillars
 * with rail links and right-angle corner pieces. InitHandrail sets the end-pillar offsets, and
 * callers fill RHandrailPos/LHandrailPos through SetHandrailPillar. GenerateRail refreshes the
 * linked stairs, and BulidHandrail makes sure the pillar resources exist locally, downloading them
 * first if not. A chain of coroutines on the SystemManager singleton then builds side pillars,
 * hole pillars, links and corners, and finishes with SetLinkStairPillar. Each coroutine handle is
 * kept so Destroy or a restart can stop it, and every spawned model is parented under
 * HandrailParent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PritaDex;
using UnityEngine;
using MinoLix;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.DatabaseTableObj;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Stair;
using MinoLix.ResManager;
using MinoLix.HUD;
using MinoLix.Impl;
using MinoLix.Network;
using MinoLix.Tool;

namespace MinoLix.Game.selroRex
{
    /// <summary>
    /// Many members are virtual so stair-specific subclasses can change the layout. GetLinkHoleInfo
    /// returns null here, so SetDefaultLinkStair does nothing unless a subclass overrides it. A
    /// pillar info flagged PasteWallOrDiscard becomes a HandrailPillar with no spawned model; it
    /// still takes part in link decisions.
    /// </summary>
    public class StairHandrail
    {
        /// <summary>
        /// Holds only an offset after InitHandrail. BulidHandrailPillar adds the last pillar
        /// position of that side to it and replaces y with the hole height, which turns it into the
        /// world position of the end pillar. Because that step adds to the current value,
        /// InitHandrail must run before each pillar build.
        /// </summary>
        public Vector3 RightEndPillar { get; set; } = Vector3.zero;
        public Vector3 LeftEndPillar { get; set; } = Vector3.zero;

        /// <summary>
        /// Pillar layout for the right side, in stair order, filled by SetHandrailPillar and
        /// SetCornerLinkPillar. Destroy clears it; BulidHandrailPillar does not, and LinkNextStair
        /// may insert into it at index 1.
        /// </summary>
        public List<HandrailPillarInfo> RHandrailPos = new List<HandrailPillarInfo>();
        public List<HandrailPillarInfo> LHandrailPos = new List<HandrailPillarInfo>();

        /// <summary>
        /// World-space top polygon of each step, taken from the brush. InitHandrail reads the last
        /// polygon, LinkStairOverLap reads polygon 0, and SetCornerLinkPillar reads an index range.
        /// </summary>
        public List<List<UnityEngine.Vector3>> AllTopPolysPoints = new List<List<UnityEngine.Vector3>>();

        /// <summary>
        /// Set by SetHoleLinkStairOverlap. Each is null when there is no linked stair or no
        /// overlap. Otherwise it holds the overlap points from CGMath.SegmentOverlapTest followed
        /// by two edge midpoints. LinkStair indexes the lower one from 0 to 3.
        /// </summary>
        public List<Vector2> HoleLinkLowerStairOverlap;
        public List<Vector2> HoleLinkUpperStairOverlap;

        /// <summary>
        /// Starts true, becomes true again when RebulidLinkStairOverLap finds a different linked
        /// stair, and is cleared at the start of BulidHandrail.
        /// </summary>
        public bool NeedRecreate { get; set; } = true;
        
        /// <summary>
        /// Supplies the stair, the hole and lower floors, hole points and room, linked stairs,
        /// resources, their GUIDs, and step and height dimensions.
        /// </summary>
        protected global::StairHandrailInfo m_HandrailInfo = new global::StairHandrailInfo();
        /// <summary>
        /// Spawned objects per group. m_RHandrail and m_LHandrail also receive the end pillar built
        /// in BulidHolePillar, so their last entry is that end pillar. m_HoleHandrail holds hole
        /// corner pillars interleaved with filler pillars, in walking order.
        /// </summary>
        protected List<HandrailPillar> m_RHandrail = new List<HandrailPillar>();
        protected List<HandrailPillar> m_LHandrail = new List<HandrailPillar>();
        protected List<HandrailPillar> m_HoleHandrail = new List<HandrailPillar>();
        protected List<SatirHandrailLink> m_SatirHandrailLink = new List<SatirHandrailLink>();
        protected List<SatirHandrailLink> m_HoleHandrailLink = new List<SatirHandrailLink>();
        /// <summary>
        /// Coroutines run on the SystemManager singleton and are stopped through StopRunning.
        /// Pillar and link downloads both store their handle in m_DownloadCoroutine.
        /// </summary>
        protected UnityEngine.Coroutine m_DownloadCoroutine;
        private UnityEngine.Coroutine m_PillarCoroutine;
        private UnityEngine.Coroutine m_HoleCoroutine;
        private UnityEngine.Coroutine m_LinkCoroutine;
        private UnityEngine.Coroutine m_CornerCoroutine;

        private UnityEngine.GameObject m_GameRoot;
        /// <summary>
        /// Creates the root lazily. After Destroy calls DestroyImmediate on it, Unity's overloaded
        /// null check makes the next access create a fresh root. SetHoleLinkPillar,
        /// GetOneCornerlLink and SetDefaultLinkStair read m_GameRoot directly, so the root must
        /// already exist when they run; in the build chain, BulidHandrailPillar touches
        /// HandrailParent first.
        /// </summary>
        public UnityEngine.GameObject HandrailParent
        {
            get
            {
                if (m_GameRoot == null)
                {
                    m_GameRoot = new GameObject("HandrailParent");
                }
                return m_GameRoot;
            }
        }

        /// <summary>
        /// Creates the root first if it does not exist, so hiding a handrail that was never built
        /// still leaves an empty root object.
        /// </summary>
        public void SetActive(bool bActive)
        {
            HandrailParent.SetActive(bActive);
        }

        #region Logic
        public global::StairHandrailInfo GetHandrailInfo()
        {
            return m_HandrailInfo;
        }

        /// <summary>
        /// Returns a new list in this order: right pillars, left pillars, hole pillars, side links,
        /// hole links. Model-less pillars and links are included as well.
        /// </summary>
        public List<Spawn3D> GetAllObject3D()
        {
            List<Spawn3D> list = new List<Spawn3D>();
            list.AddRange(m_RHandrail);
            list.AddRange(m_LHandrail);
            list.AddRange(m_HoleHandrail);
            list.AddRange(m_SatirHandrailLink);
            list.AddRange(m_HoleHandrailLink);
            return list;
        }

        /// <summary>
        /// Returns the first built right pillar, which is the main pillar at the stair start when
        /// the side had more than one position. SetLinkStairPillar calls it on the upper linked
        /// stair's handrail.
        /// </summary>
        public HandrailPillar RightStairPillar()
        {
            if (m_RHandrail.Count > 0)
            {
                return m_RHandrail[0];
            }
            return null;
        }

        public HandrailPillar LeftStairPillar()
        {
            if (m_LHandrail.Count > 0)
            {
                return m_LHandrail[0];
            }
            return null;
        }

        /// <summary>
        /// For a valid index it returns the stored list itself, so changes to it change
        /// AllTopPolysPoints. Any other index returns a new empty list.
        /// </summary>
        public List<Vector3> GetPolyPoints(int index)
        {
            List<Vector3> points = new List<Vector3>();
            if(index >= 0 && index < AllTopPolysPoints.Count)
            {
                points = AllTopPolysPoints[index];
            }
            return points;
        }


        /// <summary>
        /// Destroys whatever handrail the stair currently holds, which clears the position lists
        /// and the root, then reloads the polygons. An empty polygon list or an empty last polygon
        /// returns early and leaves the end offsets unchanged. The spiral branch reads four points
        /// of the last polygon.
        /// </summary>
        public void InitHandrail(StairBase stair, StairBrush brush)
        {
            stair.Handrail.Destroy();
            AllTopPolysPoints = brush.AllWorldTopPolysPoints();
            if (AllTopPolysPoints.Count < 1)
            {
                return;
            }
            List<Vector3> points = AllTopPolysPoints[AllTopPolysPoints.Count - 1];
            if (points.Count <= 0)
            {
                return;
            }
            // Edge vector from corner 0 to corner 1 of the last step. For example, corners (0,0,0)
            // and (2,0,0) give (2,0,0).
            Vector3 stepDir = points[1] - points[0];
            if (stair is StairSpiralBase)
            {
                StairSpiralBase spiral = stair as StairSpiralBase;

                // Offsets of 0.3 units: the right one runs from corner 1 toward corner 0, the left
                // one from corner 2 toward corner 3. With corners 0 and 1 at (0,0,0) and (2,0,0),
                // RightEndPillar becomes (-0.3,0,0).
                RightEndPillar = ( points[0] - points[1]).normalized * 0.3f;
                LeftEndPillar = (points[3] - points[2]).normalized * 0.3f;
                if (stair is SteleSpiStair)
                {
                    // For SteleSpiStair, the offset on one side is halved to 0.15: the right
                    // offset when the spiral turns left, the left offset otherwise.
                    if (spiral.GetIsTurnLeft())
                    {
                        RightEndPillar *= 0.5f;
                    }
                    else
                    {
                        LeftEndPillar *= 0.5f;
                    }
                }
            }
            else
            {
                // Non-spiral stairs use the full step edge as both offsets, so each end pillar
                // ends up one step edge beyond the last pillar of its side.
                RightEndPillar = stepDir;
                LeftEndPillar = stepDir;
            }
        }

        /// <summary>
        /// The base version only binds the stair info and refreshes which stairs are linked: the
        /// hole floor gives LinkUpperStair and the lower floor gives LinkLowerStair. Either refresh
        /// may set NeedRecreate.
        /// </summary>
        public virtual void GenerateRail(StairBase stair,StairBrush brush)
        {
            m_HandrailInfo.SetStairInfo(stair);

            HouseManager.Floor HoleFloor = m_HandrailInfo.GetHoleFloor();
            HouseManager.Floor LowerFloor = m_HandrailInfo.GetLowerFloor();

            RebulidLinkStairOverLap(HoleFloor, ref m_HandrailInfo.LinkUpperStair);
            RebulidLinkStairOverLap(LowerFloor, ref m_HandrailInfo.LinkLowerStair);
        }

        /// <summary>
        /// Appends in call order to the chosen side and returns the info so the caller can adjust
        /// it. Passing getpillar false sets PasteWallOrDiscard, so BuildOnePillar will not spawn a
        /// model for this position.
        /// </summary>
        public HandrailPillarInfo SetHandrailPillar(Vector3 pos, Vector3 rotate, bool isRight, bool getpillar = true)
        {
            HandrailPillarInfo info = new HandrailPillarInfo(pos);
            info.HandrailRotate = rotate;
            info.PasteWallOrDiscard = !getpillar;

            if (isRight)
                RHandrailPos.Add(info);
            else
                LHandrailPos.Add(info);

            return info;
        }

        /// <summary>
        /// Takes the field by ref so the stored handle is nulled as well; calling it again on a
        /// null handle does nothing.
        /// </summary>
        private void StopRunning(ref UnityEngine.Coroutine routine)
        {
            if (routine != null)
            {
                TSingletonComponent<SystemManager>.Instance().StopCoroutine(routine);
                routine = null;
            }
        }

        /// <summary>
        /// Stops every coroutine first, so no build step can add to the lists while they are being
        /// destroyed and cleared. AllTopPolysPoints, the end-pillar vectors and m_HandrailInfo are
        /// kept. DestroyImmediate on the root also removes any child object that is not tracked in
        /// the lists.
        /// </summary>
        public virtual void Destroy()
        {
            StopRunning(ref m_DownloadCoroutine);
            StopRunning(ref m_HoleCoroutine);
            StopRunning(ref m_PillarCoroutine);
            StopRunning(ref m_LinkCoroutine);
            StopRunning(ref m_CornerCoroutine);


            for (int i = 0; i < m_RHandrail.Count; i++)
            {
                m_RHandrail[i].ForceDestroy();
            }

            for (int i = 0; i < m_LHandrail.Count; i++)
            {
                m_LHandrail[i].ForceDestroy();
            }

            for (int i = 0; i < m_HoleHandrail.Count; i++)
            {
                m_HoleHandrail[i].ForceDestroy();
            }

            for (int i = 0; i < m_SatirHandrailLink.Count; i++)
            {
                m_SatirHandrailLink[i].ForceDestroy();
            }
            for (int i = 0; i < m_HoleHandrailLink.Count; i++)
            {
                m_HoleHandrailLink[i].ForceDestroy();
            }
            m_RHandrail.Clear();
            m_LHandrail.Clear();
            m_HoleHandrail.Clear();
            m_SatirHandrailLink.Clear();
            m_HoleHandrailLink.Clear();
            RHandrailPos.Clear();
            LHandrailPos.Clear();
            HoleLinkUpperStairOverlap = null;
            HoleLinkLowerStairOverlap = null;
            GameObject.DestroyImmediate(m_GameRoot);
        }

        /// <summary>
        /// Returns true when every given point lies outside the room's scan-line test or on its
        /// boundary. Two points use the default boundary tolerance, one point uses 0.0001, and any
        /// other array length returns false. A null room returns false. Hole building stores the
        /// result in PasteWallOrDiscard.
        /// </summary>
        public bool PasteWall(Room room, Vector2[] handend)
        {
            bool isRecycle = false;
            if (room == null)
            {
                return isRecycle;
            }
            if (handend.Length == 2)
            {
                // Each flag means the point is outside the room or on its outline; both flags must
                // hold for a true result.
                bool in1 = (!room.IsPointInRoomByScanLine(handend[0]) || room.IsPointOnLine(handend[0]));
                bool in2 = (!room.IsPointInRoomByScanLine(handend[1]) || room.IsPointOnLine(handend[1]));

                if (in1 && in2)
                {
                    return true;
                }
            }
            else if (handend.Length == 1)
            {
                if (!room.IsPointInRoomByScanLine(handend[0]) || room.IsPointOnLine(handend[0], 0.0001f))
                {
                    return true;
                }
            }
            return isRecycle;
        }

        /// <summary>
        /// BuildPillar calls this before the pillar coroutine starts, so LinkNextStair and
        /// HoleLinkStair see the current overlaps.
        /// </summary>
        public void SetHoleLinkStairOverlap()
        {
            HouseManager.Floor holeFloor = m_HandrailInfo.GetHoleFloor();
            HouseManager.Floor lowerFloor = m_HandrailInfo.GetLowerFloor();

            HoleLinkUpperStairOverlap = LinkStairOverLap(holeFloor, ref m_HandrailInfo.LinkUpperStair);
            HoleLinkLowerStairOverlap = LinkStairOverLap(lowerFloor, ref m_HandrailInfo.LinkLowerStair);
        }

        /// <summary>
        /// Picks the first stair on the floor whose base-polygon centre lies inside this stair's
        /// base polygon, or null if none does. A null floor leaves linkStair untouched.
        /// NeedRecreate is set only when the choice changes, so an unchanged link does not force a
        /// rebuild.
        /// </summary>
        public void RebulidLinkStairOverLap(HouseManager.Floor floor, ref StairBase linkStair)
        {
            if (floor == null)
                return;
            List<Vector2> myPoints = m_HandrailInfo.GetHandrailStair().StairBasePoints;
            List<StairBase> upperStairs = floor.GetStairBases();
            StairBase rebuildStair = null;
            for (int i = 0; i < upperStairs.Count; i++)
            {
                if (CGMath.IsPointInPolygonByScanlineAndCheckSide(CGMath.GetCenterPoint(upperStairs[i].StairBasePoints),myPoints))
                {
                    rebuildStair = upperStairs[i];
                }
                if (rebuildStair != null)
                {
                    break;
                }
            }
            if (linkStair != rebuildStair) 
            {
                NeedRecreate = true;
                linkStair = rebuildStair;
            }
        }

        /// <summary>
        /// Returns null when the floor or linkStair is null, or when this stair's first top polygon
        /// does not have exactly four points with at least one of them inside the hole polygon.
        /// Otherwise it finds the overlap of that polygon's 0–3 edge with the edges of this stair's
        /// base polygon and appends two midpoints to it.
        /// </summary>
        public virtual List<Vector2> LinkStairOverLap(HouseManager.Floor floor, ref StairBase linkStair)
        {
            if (floor == null)
                return null;

            List<Vector2> holeSegment = null;

            List<Vector2> holePoints = m_HandrailInfo.GetHolePoints();
            List<Vector2> myPoints = m_HandrailInfo.GetHandrailStair().StairBasePoints;
            if (linkStair != null)
            {
                // This is polygon 0 of this handrail's own AllTopPolysPoints, not a polygon of
                // linkStair.
                List<Vector3> upperStairPos = GetPolyPoints(0);
                bool isHandrailInHole = false;
                for (int i = 0; i < upperStairPos.Count; i++)
                {
                    if (CGMath.IsPointInPolygonByScanlineAndCheckSide(CGMath.Vector3ToVector2(upperStairPos[i]),holePoints))
                    {
                        isHandrailInHole = true;
                        break;
                    }
                }
                if(upperStairPos.Count != 4 || !isHandrailInHole)
                {
                    return null;
                }
                // The test segment is the polygon's edge from corner 0 to corner 3.
                Vector2[] vector2s = new Vector2[] { CGMath.Vector3ToVector2(upperStairPos[0]), CGMath.Vector3ToVector2(upperStairPos[3]) };

                // The holeSegment == null condition accepts the first hit whatever its finaP;
                // after that, only a smaller finaP replaces the kept segment.
                float fP = 0;
                for (int i = 0; i < myPoints.Count; i++)
                {
                    float finaP = 0;
                    List<Vector2> Segment = new List<Vector2>();
                    // Wraps the last base point back to the first. With four points, i = 3 pairs
                    // with index 0, so the closing edge is tested too.
                    int nextindex = i + 1 >= myPoints.Count ? 0 : i + 1;
                    if (CGMath.SegmentOverlapTest(vector2s[0], vector2s[1], myPoints[i], myPoints[nextindex], ref Segment, ref finaP))
                    {
                        if (holeSegment == null || fP > finaP)
                        {
                            fP = finaP;
                            holeSegment = Segment;
                        }
                    }
                }
                if (holeSegment != null)
                {
                    // Midpoints of edges 0–1 and 2–3 are appended after the overlap points;
                    // LinkStair pairs them with the overlap endpoints.
                    Vector3 Linkuppernext = (upperStairPos[1] + upperStairPos[0]) / 2;
                    Vector3 Linkupperlast = (upperStairPos[2] + upperStairPos[3]) / 2;
                    holeSegment.Add(CGMath.Vector3ToVector2(Linkuppernext));
                    holeSegment.Add(CGMath.Vector3ToVector2(Linkupperlast));
                }
            }
            return holeSegment;
        }

        /// <summary>
        /// A zero vector counts as "no position" and returns false. Otherwise it returns true only
        /// when the xz position lies inside the upper overlap polygon. The lower overlap is not
        /// checked.
        /// </summary>
        public bool HoleLinkStair(Vector3 pos)
        {
            bool bLink = false;
            if (CGMath.IsZeroVector(pos))
            {
                return bLink;
            }
            if (HoleLinkUpperStairOverlap != null && CGMath.IsPointInPolygonByScanlineAndCheckSide(CGMath.Vector3ToVector2(pos), HoleLinkUpperStairOverlap))
            {
                return true;
            }
            return bLink;
        }

        /// <summary>
        /// Both pillar models must have a local file at their level path. If either is missing,
        /// both GUIDs are downloaded and BuildPillar runs as the completion callback. If a download
        /// fails, no pillars are built and NeedRecreate stays false.
        /// </summary>
        protected virtual void BulidHandrail()
        {
            NeedRecreate = false;
            Resource resource = m_HandrailInfo.HandrailPillarRes;
            Resource mainResource = m_HandrailInfo.HandrailMainPillarRes;
            if (resource == null || !File.Exists(resource.GetAssetPathByLevel()) ||
                mainResource == null || !File.Exists(mainResource.GetAssetPathByLevel()))
            {
                string[] resids = new string[] { m_HandrailInfo.PillarGuid, m_HandrailInfo.MainPillaGuid };
                m_DownloadCoroutine = TSingletonComponent<SystemManager>.Instance().StartCoroutine(DownLoadGood(resids, BuildPillar));
                return;
            }
            BuildPillar();

        }

        /// <summary>
        /// The order matters: resources are bound, then the overlaps are computed, and only then is
        /// any running pillar coroutine replaced. The pillar coroutine reads both overlaps.
        /// </summary>
        protected void BuildPillar()
        {
            m_HandrailInfo.SetPillarResources();
            SetHoleLinkStairOverlap();

            StopRunning(ref m_PillarCoroutine);
            m_PillarCoroutine = TSingletonComponent<SystemManager>.Instance().StartCoroutine(BulidHandrailPillar());
        }

        /// <summary>
        /// Binds the link and corner resources, then restarts the link coroutine so only one
        /// instance runs.
        /// </summary>
        protected void BuildLink()
        {
            m_HandrailInfo.SetLinkResources();
            StopRunning(ref m_LinkCoroutine);
            m_LinkCoroutine = TSingletonComponent<SystemManager>.Instance().StartCoroutine(BulidHandrailLink());
        }

        /// <summary>
        /// Handles the GUIDs one after another. It asks for the resource info, then either reuses
        /// the local file or downloads it. The callback fires only after the last GUID; any failure
        /// logs a message and ends the coroutine, so the callback never runs.
        /// </summary>
        public IEnumerator DownLoadGood(string[] resId, System.Action onDownloadedCallback)
        {
            for (int i = 0; i < resId.Length; ++i)
            {
                DownloadResInfo downloaderResInfo = DownloadResInfo.PostRequestDownloadResInfo(resId[i]);
                yield return new AsyncNetOp(downloaderResInfo);

                if (!downloaderResInfo.IsUploadSuccess())
                {
                    // The request failed: the error is logged in black through UIHelper, and the
                    // coroutine stops without calling the callback.
                    TSingleton<UIHelper>.Instance().LogMessage("资源信息请求失败 +1：" + downloaderResInfo.GetErrorMsg(), MessageColor.Black);
                    yield break;
                }

                Resource localResource = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resId[i]);
                // For any GUID but the last, the final i == resId.Length - 1 test makes the whole
                // condition false, so it always downloads. The last GUID skips its download only
                // when a local file exists and TrySetUpdate returns false.
                if (localResource != null && File.Exists(localResource.GetAssetPathByLevel()) && !downloaderResInfo.TrySetUpdate(localResource) && i == resId.Length - 1)
                {
                    onDownloadedCallback?.Invoke();
                }
                else
                {
                    Resource resource = downloaderResInfo.GetResource();

                    DownloadRes downloader = DownloadRes.PostDowloadRes(resource, "");
                    yield return new AsyncNetOp(downloader);
                    if (!downloader.IsDownloadSuccess())
                    {
                        // The download failed: the error is logged in black through UIHelper, and
                        // the coroutine stops without calling the callback.
                        TSingleton<UIHelper>.Instance().LogMessage("下载资源失败 +1：" + downloader.GetErrorMsg(), MessageColor.Black);
                        yield break;
                    }

                    if (i == resId.Length - 1)
                    {
                        onDownloadedCallback?.Invoke();
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the side pillars from the position lists and then starts the hole stage. The
        /// old models are destroyed, but the positions are kept and may gain inserted entries from
        /// LinkNextStair.
        /// </summary>
        IEnumerator BulidHandrailPillar()
        {
            for (int i = 0; i < m_RHandrail.Count; i++)
            {
                m_RHandrail[i].ForceDestroy();
            }

            for (int i = 0; i < m_LHandrail.Count; i++)
            {
                m_LHandrail[i].ForceDestroy();
            }

            m_RHandrail.Clear();
            m_LHandrail.Clear();

            // Must run before the main-pillar marking below, because it moves the entry at index 0
            // and inserts a copy at index 1.
            LinkNextStair();

            // Entry 0 becomes a main pillar at unit scale only when its side has two or more
            // positions; a single position keeps its own type.
            if (RHandrailPos.Count > 1)
            {
                RHandrailPos[0].NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
                RHandrailPos[0].Scale = Vector3.one;
            }
            if (LHandrailPos.Count > 1)
            {
                LHandrailPos[0].NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
                LHandrailPos[0].Scale = Vector3.one;
            }

            HandrailPillar pillar = null;
            float y = m_HandrailInfo.GetHoleHeight();
            // Example: last right pillar at (1,0.5,2) and offset (-0.3,0,0) give (0.7,0.5,2). With
            // a hole height of 3 this becomes (0.7,3,2). An empty side adds to the zero vector
            // instead.
            RightEndPillar = (RHandrailPos.Count > 0 ? RHandrailPos[RHandrailPos.Count - 1].HandrailPos : Vector3.zero) + RightEndPillar;
            LeftEndPillar = (LHandrailPos.Count > 0 ? LHandrailPos[LHandrailPos.Count - 1].HandrailPos : Vector3.zero) + LeftEndPillar;
            RightEndPillar = new UnityEngine.Vector3(RightEndPillar.x, y, RightEndPillar.z);
            LeftEndPillar = new UnityEngine.Vector3(LeftEndPillar.x, y, LeftEndPillar.z);
            string name = "";
            for (int i = 0; i < RHandrailPos.Count; i++)
            {
                name = m_RHandrail.Count + "RightHandrail";
                // Main and corner-centre types use the main pillar model; every other type uses
                // the normal pillar model.
                if (RHandrailPos[i].NowPillarType == (HandrailPillarInfo.PillarType.mainpillar) || RHandrailPos[i].NowPillarType == HandrailPillarInfo.PillarType.connercenter)
                {
                    RHandrailPos[i].fDelta = m_HandrailInfo.PillarMainDiff;
                    pillar = BuildOnePillar(RHandrailPos[i], HandrailParent.transform, m_HandrailInfo.HandrailMainPillarRes, name);
                }
                else
                {
                    RHandrailPos[i].fDelta = m_HandrailInfo.PillarNormalDiff;
                    pillar = BuildOnePillar(RHandrailPos[i], HandrailParent.transform, m_HandrailInfo.HandrailPillarRes, name);
                }
                m_RHandrail.Add(pillar);
                // Yields once after pillars 0, 20, 40 and so on, which spreads spawning over
                // frames.
                if (i % 20 == 0)
                {
                    yield return null;
                }
            }
            for (int i = 0; i < LHandrailPos.Count; i++)
            {
                name = m_LHandrail.Count + "LefttHandrail";
                if (LHandrailPos[i].NowPillarType == (HandrailPillarInfo.PillarType.mainpillar) || LHandrailPos[i].NowPillarType == HandrailPillarInfo.PillarType.connercenter)
                {
                    LHandrailPos[i].fDelta = m_HandrailInfo.PillarMainDiff;
                    pillar = BuildOnePillar(LHandrailPos[i], HandrailParent.transform, m_HandrailInfo.HandrailMainPillarRes, name);
                }
                else
                {
                    LHandrailPos[i].fDelta = m_HandrailInfo.PillarNormalDiff;
                    pillar = BuildOnePillar(LHandrailPos[i], HandrailParent.transform, m_HandrailInfo.HandrailPillarRes, name);
                }
                m_LHandrail.Add(pillar);
                if (i % 20 == 0)
                {
                    yield return null;
                }
            }
            StopRunning(ref m_HoleCoroutine);
            m_HoleCoroutine = TSingletonComponent<SystemManager>.Instance().StartCoroutine(BulidHolePillar());
        }

        /// <summary>
        /// Walks the hole corners starting near the right end. Each corner gets a pillar offset by
        /// GetHolePillarPos, and filler pillars are spaced between neighbours. The right end pillar
        /// is built before corner 0 and the left end pillar after the last corner. Link resources
        /// are then checked, and BuildLink runs directly or after a download. An empty hole logs a
        /// warning and stops, so no links at all are built, side links included.
        /// </summary>
        protected virtual IEnumerator BulidHolePillar()
        {
            for (int i = 0; i < m_HoleHandrail.Count; i++)
            {
                m_HoleHandrail[i].ForceDestroy();
            }
            m_HoleHandrail.Clear();
            float fY = m_HandrailInfo.GetHoleHeight();

            List<Vector2> holeTo2s = null;
            List<Vector3> holePos = GetHoleAllPillarPos(fY, out holeTo2s);

            if (holePos.Count <= 0)
            {
                StaticLogger.Warning("获取地洞点数据失败！");
                yield break;
            }
            HandrailPillarInfo RightEnd = new HandrailPillarInfo(RightEndPillar);
            RightEnd.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;

            HandrailPillarInfo LeftEnd = new HandrailPillarInfo(LeftEndPillar);
            LeftEnd.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;

            Room Hole = m_HandrailInfo.GetHoleRoom();

            Transform parent = HandrailParent.transform;
            Resource res = m_HandrailInfo.HandrailPillarRes;
            HandrailPillarInfo newInfo = null;
            HandrailPillar pillar = null;
            string name = "";
            for (int i = 0; i < holePos.Count; i++)
            {
                // Neighbours wrap around: corner 0 uses the last corner as its previous one, and
                // the last corner uses corner 0 as its next one.
                Vector3 pillarPostLast = i > 0 ? holePos[i - 1] : holePos[holePos.Count - 1];
                Vector3 pillarPosNext = i >= holePos.Count - 1 ? holePos[0] : holePos[i + 1];
                bool bRoom = PasteWall(Hole, new Vector2[] { CGMath.Vector3ToVector2(holePos[i]) });
                bool bLink = HoleLinkStair(holePos[i]);
                // A corner over the upper overlap counts as model-less like a wall point, but
                // keeps the normallinknextstair type so links and fillers still treat it
                // specially.
                bRoom = bLink || bRoom;
                newInfo = new HandrailPillarInfo(GetHolePillarPos(holePos[i], pillarPostLast, pillarPosNext, bRoom));
                if (bLink)
                {
                    newInfo.NowPillarType = HandrailPillarInfo.PillarType.normallinknextstair;
                }
                newInfo.PasteWallOrDiscard = bRoom;
                if (i == 0 && RHandrailPos.Count > 0)
                {
                    name = "RightPillarEnd";
                    RightEnd.fDelta = m_HandrailInfo.PillarMainDiff;
                    // The right end pillar is model-less only when both this corner and the last
                    // right pillar are model-less.
                    RightEnd.PasteWallOrDiscard = bRoom && RHandrailPos[RHandrailPos.Count - 1].PasteWallOrDiscard;
                    pillar = BuildOnePillar(RightEnd, HandrailParent.transform, m_HandrailInfo.HandrailMainPillarRes, name);
                    m_RHandrail.Add(pillar);
                    // Fillers run from the first corner toward the right end pillar. The raw
                    // corner position is used for room and overlap tests, while the placed
                    // positions start from the offset pillar position.
                    List<HandrailPillar> hands = SetHoleLinkPillar(RightEnd, newInfo, holePos[i], Hole);
                    if (hands != null)
                        m_HoleHandrail.AddRange(hands);
                }
                // The last m_HoleHandrail entry here is always the previous corner pillar, because
                // each pass ends by adding its corner and the left-end fillers are added only on
                // the final pass. Fillers go in before this corner, which keeps walking order.
                if (i < holePos.Count && i > 0)
                {
                    HandrailPillarInfo lastInfo = m_HoleHandrail[m_HoleHandrail.Count - 1].m_Info;
                    List<HandrailPillar> hands = SetHoleLinkPillar(newInfo, lastInfo, holePos[i - 1], Hole);
                    if (hands != null)
                        m_HoleHandrail.AddRange(hands);
                }
                name = parent.childCount.ToString() + "_HolePillar";
                pillar = BuildOnePillar(newInfo, parent, res, name);
                m_HoleHandrail.Add(pillar);

                // The left end pillar goes at the end of m_LHandrail, and its fillers follow the
                // last hole pillar in m_HoleHandrail.
                if (i == holePos.Count - 1 && LHandrailPos.Count > 0)
                {
                    name = "LeftPillarEnd";
                    LeftEnd.fDelta = m_HandrailInfo.PillarMainDiff;
                    LeftEnd.PasteWallOrDiscard = bRoom && LHandrailPos[LHandrailPos.Count - 1].PasteWallOrDiscard;
                    pillar = BuildOnePillar(LeftEnd, HandrailParent.transform, m_HandrailInfo.HandrailMainPillarRes, name);

                    m_LHandrail.Add(pillar);
                    List<HandrailPillar> hands = SetHoleLinkPillar(LeftEnd, m_HoleHandrail[m_HoleHandrail.Count - 1].m_Info, holePos[i], Hole);
                    if (hands != null)
                        m_HoleHandrail.AddRange(hands);
                }
                if (i % 20 == 0)
                {
                    yield return null;
                }
            }
            Resource linkpillarRes = m_HandrailInfo.HandrailLinkRes;
            Resource cornerpillarRes = m_HandrailInfo.HandrailLinkCornerRes;

            // Both link models must have a local file; otherwise both link GUIDs are downloaded
            // and BuildLink runs as the callback.
            if (linkpillarRes == null || !File.Exists(linkpillarRes.GetAssetPathByLevel()) ||
                cornerpillarRes == null || !File.Exists(cornerpillarRes.GetAssetPathByLevel()))
            {
                string[] resids = new string[] { m_HandrailInfo.LinkGuid, m_HandrailInfo.LinkCornerGuid };
                m_DownloadCoroutine = TSingletonComponent<SystemManager>.Instance().StartCoroutine(DownLoadGood(resids, BuildLink));
                yield break;
            }
            BuildLink();
        }
        /// <summary>
        /// Replaces all links. Consecutive right and left pillars are linked, each side including
        /// its end pillar. The hole chain runs from the right end through the hole pillars to the
        /// left end. When the chain reaches its last pair on a non-empty left side, the corner
        /// coroutine starts. The side loops yield only on iterations that created a link.
        /// </summary>
        private IEnumerator BulidHandrailLink()
        {
            for (int i = 0; i < m_SatirHandrailLink.Count; i++)
            {
                m_SatirHandrailLink[i].ForceDestroy();
            }
            for (int i = 0; i < m_HoleHandrailLink.Count; i++)
            {
                m_HoleHandrailLink[i].ForceDestroy();
            }

            m_SatirHandrailLink.Clear();
            m_HoleHandrailLink.Clear();

            for (int i = 0; i < m_RHandrail.Count - 1; i++)
            {
                SatirHandrailLink newlink = GetLink(m_RHandrail[i], m_RHandrail[i + 1], m_SatirHandrailLink.Count + "Right_Link");
                if (newlink != null)
                {
                    m_SatirHandrailLink.Add(newlink);
                    if (i % 20 == 0)
                    {
                        yield return null;
                    }
                }
            }
            for (int i = 0; i < m_LHandrail.Count - 1; i++)
            {
                SatirHandrailLink newlink = GetLink(m_LHandrail[i], m_LHandrail[i + 1], m_SatirHandrailLink.Count + "Left_Link");
                if (newlink != null)
                {
                    m_SatirHandrailLink.Add(newlink);
                    if (i % 20 == 0)
                    {
                        yield return null;
                    }
                }
            }

            SatirHandrailLink link = null;
            for (int i = 0; i < m_HoleHandrail.Count - 1; i++)
            {
                // A pair where exactly one pillar is model-less may get no spawned link from
                // GetLink, for example when heights differ. That case is handled below.
                bool nextWall = m_HoleHandrail[i + 1].m_Info.PasteWallOrDiscard;
                bool lastWall = m_HoleHandrail[i].m_Info.PasteWallOrDiscard;
                if (i == 0 && m_RHandrail.Count > 0)
                {
                    link = GetLink(m_RHandrail[m_RHandrail.Count - 1], m_HoleHandrail[0], m_HoleHandrailLink.Count + "Hole_Link");
                    if (link != null)
                    {
                        m_HoleHandrailLink.Add(link);
                    }
                }
                link = GetLink(m_HoleHandrail[i], m_HoleHandrail[i + 1], m_HoleHandrailLink.Count + "Hole_Link");
                if (link != null)
                {
                    m_HoleHandrailLink.Add(link);
                }
                else if (nextWall != lastWall)
                {
                    // In that case a link with no model is recorded with PasteWallOrDiscard set,
                    // so GetOneCornerlLink skips corners next to it. The pillar that does have a
                    // model is retyped linknextstair, and SetDefaultLinkStair later looks for that
                    // type.
                    SatirHandrailLinkInfo linkInfo = new SatirHandrailLinkInfo(m_HoleHandrail[i], m_HoleHandrail[i + 1], m_HandrailInfo.PillarHeightDiff);
                    linkInfo.PasteWallOrDiscard = true;
                    m_HoleHandrail[nextWall ? i : i + 1].m_Info.NowPillarType = HandrailPillarInfo.PillarType.linknextstair;
                    link = new SatirHandrailLink();
                    link.LinkInfo = linkInfo;
                    m_HoleHandrailLink.Add(link);
                }
                // On the last pair, the hole chain is linked to the left end pillar, but the link
                // is stored only when the last hole pillar has a model. The corner pass starts
                // here, so it needs at least two hole pillars and a non-empty left side.
                if (i == m_HoleHandrail.Count - 2 && m_LHandrail.Count > 0)
                {
                    link = GetLink(m_HoleHandrail[m_HoleHandrail.Count - 1], m_LHandrail[m_LHandrail.Count - 1], m_HoleHandrailLink.Count + "HoleHandrail");
                    if (!m_HoleHandrail[m_HoleHandrail.Count - 1].m_Info.PasteWallOrDiscard)
                    {
                        m_HoleHandrailLink.Add(link);
                    }
                    StopRunning(ref m_CornerCoroutine);
                    m_CornerCoroutine = TSingletonComponent<SystemManager>.Instance().StartCoroutine(BuildHandrailCornerLink());
                }

                if (i % 20 == 0)
                {
                    yield return null;
                }
            }
        }
        
        IEnumerator BuildHandrailCornerLink()
        {
            if (m_HoleHandrailLink.Count > 0)
            {
                // The pair count is taken once, so corner pieces that GetOneCornerlLink appends
                // during the loop are not paired again.
                int linkc = m_HoleHandrailLink.Count - 1;
                for (int i = 0; i < linkc; i++)
                {
                    GetOneCornerlLink(m_HoleHandrailLink[i], m_HoleHandrailLink[i + 1]);
                    if (i % 20 == 0)
                    {
                        yield return null;
                    }
                }
                SetLinkStairPillar();
            }
        }
        

        /// <summary>
        /// Spaces filler pillars along the xz line from pillar2 toward pillar1. It returns null
        /// when both pillars are model-less and neither has type normallinknextstair. It returns an
        /// empty list when either position is zero or the two are no more than one step width
        /// apart. A null room makes the wall test false, so only the overlap test can mark a filler
        /// model-less.
        /// </summary>
        protected virtual List<HandrailPillar> SetHoleLinkPillar(HandrailPillarInfo pillar1, HandrailPillarInfo pillar2, Vector3 pos2origin, Room room)
        {
            if (pillar1.PasteWallOrDiscard &&
                pillar2.PasteWallOrDiscard &&
                 pillar1.NowPillarType != HandrailPillarInfo.PillarType.normallinknextstair &&
                  pillar2.NowPillarType != HandrailPillarInfo.PillarType.normallinknextstair)
            {
                return null;
            }
            List<HandrailPillar> result = new List<HandrailPillar>();
            HandrailPillarInfo holeInfo = null;
            HandrailPillar holePillar = null;
            Transform parent = m_GameRoot.transform;
            Resource res = m_HandrailInfo.HandrailPillarRes;

            float fStepWidth = m_HandrailInfo.GetStepWidth();
            Vector3 vPillar1pos = pillar1.HandrailPos;
            Vector3 vPillar2pos = pillar2.HandrailPos;
            Vector2 v2Pillar1pos = CGMath.Vector3ToVector2(vPillar1pos);
            Vector2 v2Pillar2pos = CGMath.Vector3ToVector2(vPillar2pos);

            if ((v2Pillar1pos - v2Pillar2pos).magnitude <= fStepWidth || CGMath.IsZeroVector(vPillar1pos) || CGMath.IsZeroVector(vPillar2pos))
            {
                return result;
            }
            string name = "";
            Vector2 newPillar = v2Pillar1pos - v2Pillar2pos;
            Vector3 vMoveNor = vPillar1pos - vPillar2pos;
            if (newPillar.magnitude > fStepWidth)
            {
                Vector3 mov = Vector3.zero;
                // Example: a distance of 2.5 with a step width of 1 gives fc 2.5, which is 2 steps
                // of 1.25. Step 1 ends 1.25 from pillar1 and gets a filler. Step 2 lands on
                // pillar1 and is skipped by the check below, leaving one filler.
                float fc = newPillar.magnitude / fStepWidth;
                float fSpace = newPillar.magnitude / (int)fc;
                for (int i = 0; i < (int)fc; i++)
                {
                    mov += fSpace * vMoveNor.normalized;
                    // The step follows the full 3D direction, but the placed position keeps
                    // pillar2's height (see pos below). When the heights differ, the xz spacing is
                    // therefore slightly shorter than fSpace.
                    if ((vPillar2pos + mov - vPillar1pos).magnitude >= fStepWidth)
                    {
                        name = m_HoleHandrail.Count + "_HolePillar";
                        Vector3 posorigin = pos2origin + mov;
                        bool bRoom = PasteWall(room, new Vector2[] { CGMath.Vector3ToVector2(posorigin) });
                        bool bLink = HoleLinkStair(posorigin);
                        Vector3 pos = vPillar2pos + new Vector3(mov.x, 0, mov.z);

                        bRoom = bRoom || bLink;
                        holeInfo = new HandrailPillarInfo(pos);

                        if (bLink)
                        {
                            holeInfo.NowPillarType = HandrailPillarInfo.PillarType.normallinknextstair;
                        }
                        holeInfo.PasteWallOrDiscard = bRoom;

                        holePillar = BuildOnePillar(holeInfo, parent, res, name);
                        result.Add(holePillar);
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Copies the hole points and rotates them with CGMath.ShiftPolygon using the signed index
        /// from GetOrderedHoleIndex. The result is lifted to posy. A null or empty hole logs at
        /// info level and returns an empty list, which BulidHolePillar treats as failure.
        /// </summary>
        protected virtual List<Vector3> GetHoleAllPillarPos(float posy, out List<Vector2> holePos2dtage)
        {
            List<Vector2> holePoints = m_HandrailInfo.GetHolePoints();
            holePos2dtage = new List<Vector2>();
            Vector2 point2d = Vector2.zero;
            if (holePoints == null || holePoints.Count < 1)
            {
                StaticLogger.Info("获取楼梯地洞点数据失败！");
                return new List<Vector3>();
            }
            for (int i = 0; i < holePoints.Count; i++)
            {
                point2d = holePoints[i];
                holePos2dtage.Add(point2d);
            }
            int inorderindex = GetOrderedHoleIndex(holePos2dtage, RightEndPillar, LeftEndPillar);
            CGMath.ShiftPolygon(ref holePos2dtage, inorderindex);
            List<Vector3> result = new List<Vector3>();
            Vector3 pos = Vector3.zero;
            for (int i = 0; i < holePos2dtage.Count; i++)
            {
                pos = CGMath.Vector2ToVector3(holePos2dtage[i],posy);
                result.Add(pos);
            }
            return result;
        }

        /// <summary>
        /// Lifts the model by half its height so its base sits at HandrailPos.y. The lift is stored
        /// in info.fDelta, replacing any value the caller set. Callers pass a non-null resource,
        /// because its size is read before any check. A model-less info only wraps the info and
        /// gets no placement, rotation or parent.
        /// </summary>
        protected virtual HandrailPillar BuildOnePillar(HandrailPillarInfo info, Transform parent, Resource res,string name)
        {
            HandrailPillar pillar = null;
            Vector3 pos = info.HandrailPos;
            float fYoffset = res.GetSize().y * 0.5f;
            if (info.Scale != Vector3.one)
            {
                // Example: a model height of 1 with scale.y 0.6 gives 0.5 - |1 - 0.6| × 0.5 = 0.3.
                fYoffset -= Mathf.Abs((1 - info.Scale.y) * 0.5f);
            }
            pos = new Vector3(pos.x, pos.y + fYoffset, pos.z);
            info.fDelta = fYoffset;

            if (info.PasteWallOrDiscard)
            {
                pillar = new HandrailPillar(info);
            }
            else
            {
                pillar = Spawn3D.Spawn<HandrailPillar>(m_HandrailInfo.GetHandrailStair(), res.AssetPath, res.GetSize(), pos, Quaternion.identity, info.Scale, null, PlaceType.StairRail);
                
                if (string.IsNullOrEmpty(name))
                {
                    name = parent.childCount.ToString() + "_pillar";
                }
                pillar.SetName(name);
                pillar.UpdateGameObjectName();
                Quaternion rotateQua = Quaternion.identity;
                // HandrailRotate is used as a look direction in the xz plane, added to the spawned
                // transform's Euler angles. A zero result keeps the identity rotation.
                Vector3 rotateDir = new Vector3(info.HandrailRotate.x, 0, info.HandrailRotate.z) + pillar.GetTransform().eulerAngles;
                if (!CGMath.IsZeroVector(rotateDir))
                {
                    rotateQua = Quaternion.LookRotation(rotateDir);
                }
                pillar.SetRotation(rotateQua);
                pillar.m_Info = info;
                // SetParent keeps the world position, so parenting after placement does not move
                // the pillar.
                pillar.GetTransform().SetParent(parent);
            }

            return pillar;
            
        }

        /// <summary>
        /// Spawns one link model. It then tilts the link about its right axis until its up matches
        /// info.LinkUp, and stretches its x scale to the pillar gap. Corner pieces are also slid
        /// into the turn. A null resource returns null.
        /// </summary>
        protected virtual SatirHandrailLink BuildOneLink(SatirHandrailLinkInfo info, Transform parent, Resource res, string name)
        {
            SatirHandrailLink link = null;
            if (res == null)
            {
                return link;
            }

            Quaternion qua = info.LinkRotateQua;
            link = Spawn3D.Spawn<SatirHandrailLink>(m_HandrailInfo.GetHandrailStair(), res.AssetPath, res.GetSize(), info.LinkPos, qua, res.GetSize(), null, PlaceType.StairRail);
            link.LinkInfo = info;

            link.GetTransform().SetParent(parent, true);
            if (string.IsNullOrEmpty(name))
            {
                name = parent.childCount.ToString() + "_link";
            }
            link.SetName(name);
            link.UpdateGameObjectName();

            Transform upNor = link.GetTransform();
            if (upNor.up != Vector3.up)
            {
                float fAngleY = Vector3.Angle(upNor.up, info.LinkUp);
                // Vector3.Angle is unsigned, so the sign comes from the y of the cross product;
                // tilts below the tolerance of CGMath.IsZeroFloat are skipped.
                if (Vector3.Cross(upNor.up, info.LinkUp).y < 0)
                {
                    fAngleY = -fAngleY;
                }
                if (!CGMath.IsZeroFloat(fAngleY))
                {
                    link.SetRotation(fAngleY, upNor.right);
                }
            }
            Vector3 resSize = res.GetSize();
            if (info.PillarLast != null && info.PillarNext != null)
            {
                // For pillar-to-pillar links, the length of LinkScale is divided by the model
                // width. Example: 2.4 / 1.2 gives (2,1,1). The result is written back into info.
                float disScale = info.LinkScale.magnitude * 1 / resSize.x;
                info.LinkScale = new Vector3(disScale, 1, 1);
            }
            link.SetScale(info.LinkScale);

            if (res == m_HandrailInfo.HandrailLinkCornerRes)
            {
                Vector3 posC = info.LinkPos;
                // Moves the corner 0.3 model widths back along the incoming link direction and
                // forward along the outgoing one, in xz only. Example: directions (1,0,0) and
                // (0,0,1) with width 0.2 give (-0.06,0,0.06).
                Vector3 posCenter = (-info.LinkLast.Info().LinkRotate * resSize.x * 0.3f + info.LinkNext.Info().LinkRotate * resSize.x * 0.3f );
                posCenter = new Vector3(posCenter.x, 0, posCenter.z);
                link.SetPosition(posC + posCenter);
                // On non-spiral stairs, the pillar shared by the two links moves half that shift
                // so it stays inside the corner.
                if(!(m_HandrailInfo.GetHandrailStair() is StairSpiralBase))
                {
                    HandrailPillar pillar = info.LinkLast.LinkInfo.PillarNext;
                    pillar.SetPosition(pillar.GetPosition() +  posCenter * 0.5f);
                }
            }

            return link;
        }

        /// <summary>
        /// Returns null when either pillar is null or both are model-less. When exactly one is
        /// model-less, both must be at the same height and neither may be normallinknextstair. The
        /// model-less pillar's position is then pulled to the wall crossing from GetPasteWallPos,
        /// so the link ends at the wall. This changes the pillar's info.
        /// </summary>
        protected virtual SatirHandrailLink GetLink(HandrailPillar handrailOne, HandrailPillar handrailTwo, string name)
        {
            SatirHandrailLink link = null;
            if (handrailOne == null || handrailTwo == null)
            {
                return link;
            }
            float Ydelt = m_HandrailInfo.PillarHeightDiff;
            {
                bool onewall = handrailOne.m_Info.PasteWallOrDiscard;
                bool twowall = handrailTwo.m_Info.PasteWallOrDiscard;
                if (!onewall || !twowall)
                {
                    Vector3 S = handrailOne.m_Info.HandrailPos;
                    Vector3 E = handrailTwo.m_Info.HandrailPos;
                    if (onewall || twowall)
                    {
                        if (CGMath.FloatCompare(S.y, E.y) != 0 ||
                            handrailOne.m_Info.NowPillarType == HandrailPillarInfo.PillarType.normallinknextstair ||
                            handrailTwo.m_Info.NowPillarType == HandrailPillarInfo.PillarType.normallinknextstair)
                        {
                            return null;
                        }
                        Vector3 startPos = S;
                        Vector3 endPos = E;
                        // The model-less pillar is always passed first as outRoompos, so it is the
                        // one moved.
                        if (twowall)
                        {
                            startPos = E;
                            endPos = S;
                            handrailTwo.m_Info.HandrailPos = GetPasteWallPos(startPos, endPos);

                        }
                        else
                        {
                            handrailOne.m_Info.HandrailPos = GetPasteWallPos(startPos, endPos);
                        }
                    }

                    SatirHandrailLinkInfo linkInfo = new SatirHandrailLinkInfo(handrailOne, handrailTwo, Ydelt);
                    link = BuildOneLink(linkInfo, HandrailParent.transform, m_HandrailInfo.HandrailLinkRes, name);
                }
            }
            return link;
        }

        /// <summary>
        /// Adds a corner piece between two links only when both have models, they share pillars
        /// that have models, and their right axes meet near 90 degrees (CGMath.FloatCompare with a
        /// tolerance argument of 10). On success both links are shortened by 0.3 in local x and
        /// pulled 0.07 apart to make room.
        /// </summary>
        protected SatirHandrailLink GetOneCornerlLink(SatirHandrailLink lastlink, SatirHandrailLink nextlink)
        {
            if (lastlink.LinkInfo.PasteWallOrDiscard || lastlink.LinkInfo.PillarNext == null ||
                nextlink.LinkInfo.PasteWallOrDiscard || nextlink.LinkInfo.PillarLast == null)
            {
                return null;
            }
            bool needconnercenter = !lastlink.LinkInfo.PillarNext.m_Info.PasteWallOrDiscard &&
                !nextlink.LinkInfo.PillarLast.m_Info.PasteWallOrDiscard;
            SatirHandrailLink link = null;
            float fAngle = Vector3.Angle(lastlink.GetTransform().right, nextlink.GetTransform().right);
            if (needconnercenter && CGMath.FloatCompare(fAngle, 90, 10) == 0)
            {
                SatirHandrailLinkInfo linkInfo = new SatirHandrailLinkInfo(lastlink, nextlink);
                link = BuildOneLink(linkInfo, m_GameRoot.transform, m_HandrailInfo.HandrailLinkCornerRes,m_HoleHandrailLink.Count + "HoleConrner");
                if (link != null)
                {
                    m_HoleHandrailLink.Add(link);

                    Transform linkedTrans = lastlink.GetTransform();
                    lastlink.SetScale(new Vector3(linkedTrans.localScale.x - 0.3f, linkedTrans.localScale.y, linkedTrans.localScale.z));
                    lastlink.SetPosition(lastlink.GetPosition() + linkedTrans.right * -0.07f);

                    linkedTrans = nextlink.GetTransform();
                    nextlink.SetScale(new Vector3(linkedTrans.localScale.x - 0.3f, linkedTrans.localScale.y, linkedTrans.localScale.z));
                    nextlink.SetPosition(nextlink.GetPosition() + linkedTrans.right * 0.07f);
                }
            }
            return link;
        }

        /// <summary>
        /// Example: start (0,0,0), end (4,0,0), length 4, lrNor (0,0,1) and inwardWidth 0.1 give
        /// (2,0,0.1).
        /// </summary>
        protected Vector3 FindRailPoint(Vector3 start, Vector3 end, Vector3 lrNor, float length, float inwardWidth)
        {
            Vector3 dirND = (end - start).normalized;
            return start + dirND * length * 0.5f + lrNor * inwardWidth;
        }

        /// <summary>
        /// Shifts a hole corner in xz along the normals of its two adjacent edges, each scaled by
        /// step width × delta. Delta is 0.2 for spiral stairs and 0.5 otherwise. A zero neighbour
        /// counts as absent, and the result keeps the corner's height. Example: width 1 on a
        /// straight stair at a right-angle corner moves up to 0.5 along each normal.
        /// </summary>
        public Vector3 GetHolePillarPos(Vector3 origin, Vector3 lastpos, Vector3 nextpos, bool outroom)
        {
            Vector3 newPosLast = Vector3.zero;
            Vector3 newPosNext = Vector3.zero;
            float fP = 0;
            float delta = m_HandrailInfo.GetHandrailStair() is StairSpiralBase ? 0.2f : 0.5f;
            float width = m_HandrailInfo.GetStepWidth();
            Vector2 o = new Vector2(origin.x, origin.z);
            Vector2 lp = new Vector2(lastpos.x, lastpos.z);
            Vector2 np = new Vector2(nextpos.x, nextpos.z);
            // When the two edges overlap, the next-edge shift is dropped so the same normal is not
            // applied twice.
            bool bOverLap = CGMath.SegmentOverlapTest(o, lp, o, np, out fP);
            if (lastpos != Vector3.zero)
            {
                Vector3 vNormal = Vector3.zero;
                List<Vector3> segments = new List<Vector3>();
                segments.Add(lastpos);
                segments.Add(origin);
                segments.Add(origin + Vector3.up);
                // The triangle last, origin, origin+up is vertical, so its normal is horizontal
                // and perpendicular to that edge.
                if(CGMath.PolygonNormal(segments,ref vNormal))
                {
                    newPosLast = vNormal * width * delta;
                }
                
            }
            if (nextpos != Vector3.zero && !bOverLap)
            {
                Vector3 vNormal = Vector3.zero;
                List<Vector3> segments = new List<Vector3>();
                segments.Add(nextpos);
                segments.Add(origin);
                segments.Add(origin + Vector3.up);
                if (CGMath.PolygonNormal(segments, ref vNormal))
                {
                    // The next edge's triangle runs the other way around the corner, so its normal
                    // is negated to push to the same side as the last edge's.
                    vNormal = -vNormal;
                    newPosNext = vNormal * width * delta;
                }
            }
            Vector3 fPos = newPosLast + newPosNext;
            return origin + new Vector3(fPos.x, 0, fPos.z);
        }

        /// <summary>
        /// Moves outRoompos in xz to where the segment toward inRoomPos first crosses a wall line
        /// of the hole floor, keeping its height. Walls are tested in list order. A null floor or
        /// no crossing returns the point unchanged.
        /// </summary>
        public Vector3 GetPasteWallPos(Vector3 outRoompos, Vector3 inRoomPos)
        {
            HouseManager.Floor floor = m_HandrailInfo.GetHoleFloor();
            if (floor == null)
                return outRoompos;
            List<HouseManager.Wall> walls = floor.GetWalls();

            Vector2 OutwardTestPoint2D = CGMath.Vector3ToVector2(inRoomPos);
            Vector2 Intersection = Vector2.zero;
            bool bRet = false;
            for (int i = 0; i < walls.Count; i++)
            {
                List<Segment2D> LineSegment = walls[i].DrawLines;
                for (int n = 0; n < LineSegment.Count; n++)
                {
                    if (CGMath.SegmentsIntersection(CGMath.Vector3ToVector2(outRoompos), OutwardTestPoint2D, LineSegment[n].Start, LineSegment[n].End, ref Intersection, 0, 0.0001f) == 0)
                    {
                        outRoompos = CGMath.Vector2ToVector3(Intersection, outRoompos.y);
                        bRet = true;
                        break;
                    }
                }
                if (bRet)
                {
                    break;
                }
            }
            return outRoompos;
        }

        /// <summary>
        /// Adds pillars along the segment from pos2 toward pos1 to the side chosen by TurnBack
        /// (true means right). Heights snap to the step polygons handend[0]..handend[1]; with any
        /// other array length there is no snapping. Example: a distance of 3.5 with step 1 gives fc
        /// 2.5, which is 2 steps of 1.75, and only the first step gets a pillar.
        /// </summary>
        public void SetCornerLinkPillar(Vector3 pos1, Vector3 pos2, Vector3 poscenter, float StepLength, bool TurnBack, int[] handend)
        {
            List<List<Vector3>> cornerPolys = new List<List<Vector3>>();
            if (handend.Length == 2)
            {
                for (int i = handend[0]; i <= handend[1]; i++)
                {
                    cornerPolys.Add(AllTopPolysPoints[i]);
                }
            }
            Vector3 direction = pos1 - pos2;
            if (direction.magnitude > StepLength)
            {
                Vector3 mov = Vector3.zero;
                // One step length is subtracted before truncation. A distance under two step
                // lengths therefore makes the count 0 and adds nothing. A count of 1 falls through
                // to the midpoint case below.
                float fc = direction.magnitude / StepLength - 1;
                Vector3 rotate = poscenter;
                Vector3 pillarPos = Vector3.zero;
                float fSpace = direction.magnitude / (int)fc;
                for (int i = 0; i < (int)fc; i++)
                {
                    mov += fSpace * direction.normalized;
                    // The rotation vector moves with the pillars, and SetHandrailPillar stores it
                    // as each pillar's look direction.
                    rotate += fSpace * direction.normalized;
                    if ((pos2 + mov - pos1).magnitude > StepLength)
                    {
                        pillarPos = pos2 + mov;
                        pillarPos = GetCornerPillarPos(pillarPos, cornerPolys);
                        SetHandrailPillar(pillarPos, rotate, TurnBack, true);
                    }
                }
                // With exactly one step, that step lands on pos1 and is rejected, so a single
                // pillar is placed at the midpoint instead.
                if (!((pos2 + mov - pos1).magnitude > StepLength) && (int)fc == 1)
                {
                    pillarPos = (pos1 + pos2) / 2;
                    pillarPos = GetCornerPillarPos(pillarPos, cornerPolys);
                    SetHandrailPillar(pillarPos, rotate, TurnBack, true);
                }
            }
        }

        /// <summary>
        /// No break: when polygons overlap, the last one containing the point sets the height,
        /// taken from its first vertex.
        /// </summary>
        private Vector3 GetCornerPillarPos(Vector3 origin, List<List<Vector3>> listvertices)
        {
            Vector3 result = origin;
            for (int i = 0; i < listvertices.Count; i++)
            {
                List<Vector2> polygon = new List<Vector2>();
                List<Vector3> vertices = listvertices[i];
                for (int n = 0; n < vertices.Count; n++)
                {
                    polygon.Add(CGMath.Vector3ToVector2(vertices[n]));
                }
                if (CGMath.IsPointInPolygon(CGMath.Vector3ToVector2(origin), polygon, 0.001f))
                {
                    result = new Vector3(origin.x, vertices[0].y, origin.z);
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the corner nearest the right end among corners closer to the right end than to the
        /// left. If that corner is not index 0, its negated index is returned for
        /// CGMath.ShiftPolygon. Otherwise the index of the corner nearest the left end is returned.
        /// The list must be non-empty. Example: four corners with corner 2 nearest the right end
        /// return -2.
        /// </summary>
        protected int GetOrderedHoleIndex(List<Vector2> holeOrigin, Vector3 rightPos, Vector3 leftPos)
        {
            if (holeOrigin == null)
            {
                return 0;
            }
            Vector2 right = CGMath.Vector3ToVector2(rightPos);
            Vector2 left = CGMath.Vector3ToVector2(leftPos);
            Vector2 nearestRight = holeOrigin[0];
            Vector2 nearestLeft = holeOrigin[holeOrigin.Count - 1];
            int rightIndex = 0;
            int leftIndex = 0;
            for (int i = 0; i < holeOrigin.Count; i++)
            {
                float dis = (holeOrigin[i] - right).sqrMagnitude;
                // A corner wins only if it is nearer than the best so far and nearer to the right
                // end than to the left, so one corner cannot serve both ends.
                if (dis < (nearestRight - right).sqrMagnitude && dis < (holeOrigin[i] - left).sqrMagnitude)
                {
                    nearestRight = holeOrigin[i];
                    rightIndex = i;
                }
            }
            for (int i = 0; i < holeOrigin.Count; i++)
            {
                float dis = (holeOrigin[i] - left).sqrMagnitude;
                if (dis < (nearestLeft - left).sqrMagnitude && dis < (holeOrigin[i] - right).sqrMagnitude)
                {
                    leftIndex = i;
                    nearestLeft = holeOrigin[i];
                }
            }
            if (rightIndex != 0)
            {
                return -rightIndex;
            }
            return leftIndex;
        }
        #endregion

        #region test
        /// <summary>
        /// Runs only with a lower overlap, a lower linked stair and both sides non-empty. LinkStair
        /// moves each side's first pillar onto the lower stair's overlap and returns copies of the
        /// original position typed normal. Those copies go in at index 1, so the old start stays as
        /// the second pillar.
        /// </summary>
        public virtual void LinkNextStair()
        {
            if (HoleLinkLowerStairOverlap == null || m_HandrailInfo.LinkLowerStair == null ||
                RHandrailPos.Count < 1 || LHandrailPos.Count < 1)
            {
                return;
            }

            StairBase stair = m_HandrailInfo.GetHandrailStair();

            HandrailPillarInfo rightStart = RHandrailPos[0];
            HandrailPillarInfo leftStart = LHandrailPos[0];


            if (rightStart == null && leftStart == null)
            {
                StaticLogger.Warning("连接下层楼梯时获取头柱失败！");
                return;
            }

            List<HandrailPillarInfo> insertRightPillarInfos = new List<HandrailPillarInfo>();
            List<HandrailPillarInfo> insertLeftPillarInfos = new List<HandrailPillarInfo>();
            HandrailPillarInfo rightReplace = null;
            HandrailPillarInfo leftReplace = null;
            LinkStair(ref rightStart, ref leftStart, out rightReplace, out leftReplace);
            if (rightReplace != null)
            {
                insertRightPillarInfos.Add(rightReplace);
            }
            if (leftReplace != null)
            {
                insertLeftPillarInfos.Add(leftReplace);
            }
            // Because the position lists are not cleared between builds, each run of
            // BulidHandrailPillar reaches this insert again.
            RHandrailPos.InsertRange(1, insertRightPillarInfos);
            LHandrailPos.InsertRange(1, insertLeftPillarInfos);
        }

        /// <summary>
        /// Changes the HandrailPos of the given first-pillar infos in place. The objects are shared
        /// with RHandrailPos/LHandrailPos, so the list entries move too. The returned copies keep
        /// the old positions. The lower overlap must hold at least four points.
        /// </summary>
        public virtual void LinkStair(ref HandrailPillarInfo rightInfo, ref HandrailPillarInfo leftInfo, out HandrailPillarInfo rightReplace, out HandrailPillarInfo leftReplace)
        {
            rightReplace = null;
            leftReplace = null;
            rightReplace = new HandrailPillarInfo(rightInfo);
            rightReplace.NowPillarType = HandrailPillarInfo.PillarType.normal;
            leftReplace = new HandrailPillarInfo(leftInfo);
            leftReplace.NowPillarType = HandrailPillarInfo.PillarType.normal;
            float width = m_HandrailInfo.GetStepWidth();
            float fy = m_HandrailInfo.GetHandrailStair().GetOwner<Floor>().GetStartHeight();

            // Pairs each overlap endpoint with the midpoint farther from overlap point 0, and the
            // direction runs from that midpoint toward the endpoint.
            bool IsMin = (HoleLinkLowerStairOverlap[0] - HoleLinkLowerStairOverlap[3]).magnitude >
                (HoleLinkLowerStairOverlap[0] - HoleLinkLowerStairOverlap[2]).magnitude;
            Vector2 Direction1 = Vector2.zero;
            Vector2 Direction2 = Vector2.zero;
            if (IsMin)
            {
                Direction1 = (HoleLinkLowerStairOverlap[0] - HoleLinkLowerStairOverlap[2]).normalized;
                Direction2 = (HoleLinkLowerStairOverlap[1] - HoleLinkLowerStairOverlap[3]).normalized;
            }
            else
            {
                Direction1 = (HoleLinkLowerStairOverlap[0] - HoleLinkLowerStairOverlap[3]).normalized;
                Direction2 = (HoleLinkLowerStairOverlap[1] - HoleLinkLowerStairOverlap[2]).normalized;
            }
            Vector2 vHandrailRight = CGMath.Vector3ToVector2(rightInfo.HandrailPos);
            Vector2 vHandrailLeft = CGMath.Vector3ToVector2(leftInfo.HandrailPos);
            Vector2 projecPointRight = HoleLinkLowerStairOverlap[0];
            Vector2 projecPointLeft = HoleLinkLowerStairOverlap[1];
            // Each start pillar is projected onto the overlap segment. The result of the test is
            // not checked, and the projection point starts at the matching endpoint.
            CGMath.ProjectPointSegmentTest(HoleLinkLowerStairOverlap[0], HoleLinkLowerStairOverlap[1], vHandrailRight, ref projecPointRight);
            CGMath.ProjectPointSegmentTest(HoleLinkLowerStairOverlap[0], HoleLinkLowerStairOverlap[1], vHandrailLeft, ref projecPointLeft);
            // Each position is pushed half a step width along its direction and set to the floor's
            // start height. Example: width 1 moves it 0.5.
            projecPointRight += width * 0.5f * Direction1;
            projecPointLeft += width * 0.5f * Direction2;
            Vector3 right = CGMath.Vector2ToVector3(projecPointRight, fy);
            Vector3 left = CGMath.Vector2ToVector3(projecPointLeft, fy);
            rightInfo.HandrailPos = right;
            leftInfo.HandrailPos = left;
        }

        /// <summary>
        /// Connects this hole rail to the first pillars of the upper linked stair's handrail.
        /// Nothing happens without an upper linked stair, or when GetLinkHoleInfo returns null, as
        /// in this class.
        /// </summary>
        public void SetLinkStairPillar()
        {
            StairBase upStair = m_HandrailInfo.LinkUpperStair;
            if (upStair == null)
                return;
            HandrailPillar upperStairRight = upStair.Handrail.RightStairPillar();
            HandrailPillar upperStairLeft = upStair.Handrail.LeftStairPillar();
            List<HandrailPillarInfo> linkPillarInfos = GetLinkHoleInfo(upperStairRight, upperStairLeft);

            SetDefaultLinkStair(linkPillarInfos, upperStairRight, upperStairLeft);


        }

        public virtual List<HandrailPillarInfo> GetLinkHoleInfo(HandrailPillar upperStairRight, HandrailPillar upperStairLeft)
        {
            return null;
        }

        /// <summary>
        /// For each side whose upper start pillar has a model, it joins that pillar to a target
        /// hole pillar. With link infos (entry 0 for the right, entry 1 for the left), it builds
        /// that pillar plus fillers, links the chain and adds corners. Otherwise it adds one direct
        /// link. Links made here live only in local lists and as children of the root, while corner
        /// pieces go into m_HoleHandrailLink.
        /// </summary>
        public virtual void SetDefaultLinkStair(List<HandrailPillarInfo> linkpillars, HandrailPillar rightStartPiller, HandrailPillar lefttStartPiller)
        {
            if (rightStartPiller == null || lefttStartPiller == null || linkpillars == null)
            {
                return;
            }


            HandrailPillar right_link_hole = null;
            HandrailPillar left_link_hole = null;
            for (int i = 0; i < m_HoleHandrail.Count; i++)
            {
                if (m_HoleHandrail[i].m_Info.NowPillarType == HandrailPillarInfo.PillarType.linknextstair)
                {

                    // disLeft is the distance to the right start pillar. A linknextstair hole
                    // pillar nearer the right start becomes the right target, otherwise the left;
                    // the first match on each side wins.
                    float disLeft = (m_HoleHandrail[i].m_Info.HandrailPos - rightStartPiller.m_Info.HandrailPos).magnitude;
                    float disRight = (m_HoleHandrail[i].m_Info.HandrailPos - lefttStartPiller.m_Info.HandrailPos).magnitude;
                    bool left = disLeft < disRight;
                    if (right_link_hole == null && left)
                    {
                        right_link_hole = m_HoleHandrail[i];
                    }
                    if (left_link_hole == null && !left)
                    {
                        left_link_hole = m_HoleHandrail[i];
                    }
                }
            }
            // Without a linknextstair match, the target is that side's last pillar, the end
            // pillar, so both side lists must be non-empty.
            if (right_link_hole == null)
                right_link_hole = m_RHandrail[m_RHandrail.Count - 1];
            if (left_link_hole == null)
                left_link_hole = m_LHandrail[m_LHandrail.Count - 1];

            List<HandrailPillar> pillars = new List<HandrailPillar>();
            Transform parent = m_GameRoot.transform;
            Resource res = m_HandrailInfo.HandrailPillarRes;
            HandrailPillar pillar = null;
            if (!rightStartPiller.m_Info.PasteWallOrDiscard)
            {
                if (linkpillars != null && linkpillars.Count > 0)
                {
                    pillar = BuildOnePillar(linkpillars[0], parent, res, "LinkStair_pillar");
                    pillars.Add(pillar);
                    List<HandrailPillar> hands = SetHoleLinkPillar(linkpillars[0], right_link_hole.m_Info, Vector3.zero, null);
                    if (hands != null)
                        pillars.AddRange(hands);
                    if (pillars.Count > 0)
                    {
                        List<HandrailPillar> actualLink = new List<HandrailPillar>();
                        actualLink.Insert(0, rightStartPiller);
                        actualLink.AddRange(pillars);
                        actualLink.Add(right_link_hole);
                        List<SatirHandrailLink> links = new List<SatirHandrailLink>();
                        for (int i = 0; i < actualLink.Count - 1; i++)
                        {
                            // Links are built from each later chain element back to the one before
                            // it, and corners are tried between consecutive links.
                            links.Add(GetLink(actualLink[i + 1], actualLink[i], "LinkStair_pillar_link"));
                        }
                        for (int i = 0; i < links.Count - 1; i++)
                        {
                            GetOneCornerlLink(links[i + 1], links[i]);
                        }
                    }
                }
                else
                {
                    GetLink(rightStartPiller, right_link_hole, "LinkStair_pillar_link");
                }
            }
            if (!lefttStartPiller.m_Info.PasteWallOrDiscard)
            {
                if (linkpillars != null && linkpillars.Count > 1)
                {
                    pillars.Clear();
                    pillar = BuildOnePillar(linkpillars[1], parent, res, "LinkStair_pillar");
                    pillars.Add(pillar);
                    List<HandrailPillar> hands = SetHoleLinkPillar(linkpillars[1], left_link_hole.m_Info, Vector3.zero, null);
                    if (hands != null)
                        pillars.AddRange(hands);
                    if (pillars.Count > 0)
                    {
                        List<HandrailPillar> actualLink = new List<HandrailPillar>();
                        actualLink.Insert(0, lefttStartPiller);
                        actualLink.AddRange(pillars);
                        actualLink.Add(left_link_hole);
                        List<SatirHandrailLink> links = new List<SatirHandrailLink>();
                        for (int i = 0; i < actualLink.Count - 1; i++)
                        {
                            links.Add(GetLink(actualLink[i + 1], actualLink[i], "LinkStair_pillar_link"));
                        }
                        for (int i = 0; i < links.Count - 1; i++)
                        {
                            GetOneCornerlLink(links[i + 1], links[i]);
                        }
                    }
                }
                else
                {
                    GetLink(lefttStartPiller, left_link_hole, "LinkStair_pillar_link");
                }
            }

        }
        #endregion
    }
}
