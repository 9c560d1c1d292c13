/*
 * Generates the handrail for a spiral stair and the railing around its floor hole, where the stair
 * meets the floor above or a neighbouring stair. GenerateRail must run first: it caches the spiral
 * stair and its turn direction in m_stair and isleft, and every later method reads them to mirror
 * left and right choices. GenerateRail registers pillars on the inner and outer edges of each step
 * quad and then calls BulidHandrail. The hole pass takes the hole outline from GetHoleAllPillarPos
 * and builds pillars and fill pillars along it in the BulidHolePillar coroutine, then builds links
 * once the link resources are on disk. LinkStairOverLap, LinkStair, GetLinkHoleInfo and
 * SetDefaultLinkStair handle a linked stair, and BuildLinkPillarAndLink bends the joining rails
 * into arcs around the spiral's centre.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Stair;
using MinoLix.DatabaseTableObj;
using MinoLix.Core.IO;

namespace MinoLix.Game.selroRex
{
    //////////////////////////////////////////////////////////////////////////
    //这是楼梯上的栏杆代码，类简写：SHandrail
    //现在要生成的是：螺旋梯都边栏杆
    //
    //栏杆柱子和元件有2种摆设方式：
    //1.在柱子或者元件左右边放物件
    //2.在柱子或者元件的上,下两边放物件
    //
    public class SpiralStairHandrail : StairHandrail
    {
        /// <summary>
        /// Turn direction of the spiral, set by GenerateRail; a left turn and a right turn swap
        /// which side gets short pillars, link rotation, arc order and the inside/outside pillar
        /// roles.
        /// </summary>
        private bool isleft;
        /// <summary>
        /// Spiral stair this rail belongs to, set by GenerateRail; it stays null when the handrail
        /// stair is not a StairSpiralBase, and BuildLinkPillarAndLink uses its 2D position as the
        /// centre of every arc.
        /// </summary>
        StairSpiralBase m_stair;

        public override void GenerateRail(StairBase stair, StairBrush brush)
        {
            base.GenerateRail(stair, brush);
            // The base call decides whether anything changed; when it did not, the pillars already
            // built are kept untouched.
            if (!NeedRecreate)
            {
                return;
            }

            InitHandrail(stair, brush);

            // The as-cast gives null for any non-spiral stair, which is logged below, and the
            // method returns before any pillar is registered.
            m_stair = m_HandrailInfo.GetHandrailStair() as StairSpiralBase;
            SteleSpiStair lsStair = m_stair as SteleSpiStair;
            float height = 0;
            float spilength = 0;
            if (m_stair != null)
            {
                height = m_stair.GetStepHeight();
                spilength = m_stair.GetSpiStepLength();
            }
            else
            {
                StaticLogger.Error("Start Bulid But Not Find SpiralStair");
                return;
            }
            // Y scale for the short spiral pillars, shrunk by half the step height; a step height
            // of 0.2 gives a scale of (1, 0.9, 1).
            m_HandrailInfo.SpiralShotScale = new Vector3(1f, 1f - height / 2f, 1f);
            isleft = m_stair.GetIsTurnLeft();
            // When true, the side flag passed to SetHandrailPillar follows the turn direction;
            // otherwise every call passes true.
            bool isLStairLink = (lsStair != null);//判断是不是L形楼梯连接
            // Threshold for a long edge: with a spiral step length of 1.0 it is 0.5, and a step
            // edge longer than this gets two pillars, at 30% and 70%, instead of one at its
            // middle.
            float stepinsidedis = m_stair.GetSpiStepLength() * 0.5f;

            // Each entry is read as a step quad with at least four points, where [0]-[1] is one
            // edge and [2]-[3] the opposite edge.
            for (int i = 0; i < AllTopPolysPoints.Count; i++)
            {
                List<Vector3> citem = AllTopPolysPoints[i];
                Vector3 diff = (citem[1] - citem[0]).normalized;
                // Turning the edge direction 90 degrees about world up gives a horizontal sideways
                // vector, so the midpoints below can be nudged by 10% of the spiral step length
                // (0.1 for a length of 1.0).
                diff = Quaternion.AngleAxis(90, Vector3.up) * diff;

                Vector3 midlepoint = (citem[0] + citem[1]) * .5f + diff * spilength * .1f;//内侧上面2个点的中心点
                // This midpoint is nudged the opposite way from the upper one.
                Vector3 downmidlepoint = (citem[2] + citem[3]) * .5f + -diff * spilength * .1f;//内侧下面2个点的中心点
                // Not normalized, so FindSpiralRailPoint's 0.1 factor offsets its points by 10% of
                // the distance between the two midpoints.
                Vector3 innrerhandrail = downmidlepoint - midlepoint;//内侧栏杆的方向向量

                // A left turn puts its single main pillar at the upper midpoint and splits the
                // [2]-[3] edge; the right-turn branch mirrors this with the lower midpoint and the
                // [0]-[1] edge.
                if (isleft)//如果左转楼梯
                {
                    SetHandrailPillar(midlepoint, downmidlepoint, true, isLStairLink ? !isleft : true);//第一个内侧栏杆柱子，摆在右边
                    //再生成一个特殊粗点的，最后一个外侧粗柱子,摆在由边

                    if ((citem[2] - citem[3]).magnitude > stepinsidedis)//如果当前台阶的内侧线的距离大于内侧台阶长度
                    {
                        // The first of the two pillars lies 30% of the spiral step length from
                        // citem[2] toward citem[3]; only this one is made a short spiral pillar
                        // with the reduced scale.
                        Vector3 insloast = FindSpiralRailPoint(citem[2], citem[3], -innrerhandrail, spilength, .3f);
                        HandrailPillarInfo lp = SetHandrailPillar(insloast, midlepoint, false, isLStairLink ? isleft : true);
                        lp.NowPillarType = HandrailPillarInfo.PillarType.spiralshort;
                        lp.Scale = m_HandrailInfo.SpiralShotScale;

                        // The second pillar, at 70%, keeps the default pillar type and scale.
                        insloast = FindSpiralRailPoint(citem[2], citem[3], -innrerhandrail, spilength, .7f);
                        SetHandrailPillar(insloast, midlepoint, false, isLStairLink ? isleft : true);
                    }
                    else
                    {
                        // A short edge gets one pillar at its own midpoint, with the upper
                        // midpoint as the other end.
                        SetHandrailPillar(downmidlepoint, midlepoint, false, isLStairLink ? isleft : true);
                    }

                }
                else//右转楼梯
                {
                    SetHandrailPillar(downmidlepoint, midlepoint, false, isLStairLink ? isleft : true);
                    //再生成一个特殊粗点的，最后一个外侧粗柱子
                    if ((citem[0] - citem[1]).magnitude > stepinsidedis)//如果当前台阶的内侧线的距离大于内侧台阶长度
                    {
                        // Mirrors the left-turn case, measuring from citem[1] toward citem[0] and
                        // offsetting along the unflipped midpoint vector.
                        Vector3 insloast = FindSpiralRailPoint(citem[1], citem[0], innrerhandrail, spilength, .3f);
                        HandrailPillarInfo lp = SetHandrailPillar(insloast, downmidlepoint, true, isLStairLink ? !isleft : true);
                        lp.NowPillarType = HandrailPillarInfo.PillarType.spiralshort;
                        lp.Scale = m_HandrailInfo.SpiralShotScale;

                        insloast = FindSpiralRailPoint(citem[1], citem[0], innrerhandrail, spilength, .7f);
                        SetHandrailPillar(insloast, downmidlepoint, true, isLStairLink ? !isleft : true);
                    }
                    else
                    {
                        SetHandrailPillar(midlepoint, downmidlepoint, true, isLStairLink ? !isleft : true);//第一个内侧栏杆柱子，摆在右边
                    }
                }
            }

            // Called only once, after every step quad has registered its pillars.
            BulidHandrail();
        }

        /// <summary>
        /// The point lies length*midlle from start along the start-to-end direction, plus 10% of
        /// lrNor: start (0,0,0), end (2,0,0), length 1, midlle 0.3 and lrNor (0,0,1) give
        /// (0.3,0,0.1). The distance does not depend on the edge's own length.
        /// </summary>
        protected Vector3 FindSpiralRailPoint(Vector3 start, Vector3 end, Vector3 lrNor, float length, float midlle)
        {
            Vector3 diff = (end - start).normalized;
            return start + diff * length * midlle + lrNor * .1f;
        }

        /// <summary>
        /// Finds the stair on floor whose base centre lies inside this stair's base polygon and
        /// returns a 10-point 2D outline of the area where the two stairs join. It returns null for
        /// a null floor. It returns an empty list when no linked stair has a handrail or when a
        /// poly has fewer than four points. linkStair keeps the caller's value when no stair
        /// matches.
        /// </summary>
        public override List<Vector2> LinkStairOverLap(Floor floor, ref StairBase linkStair)
        {
            if (null == floor)
            {
                return null;
            }
            List<Vector2> lsOverLap = new List<Vector2>();

            List<Vector2> handPolyPoints = m_HandrailInfo.GetHandrailStair().StairBasePoints;
            List<StairBase> relevants = floor.GetStairBases();

            for (int i = 0; i < relevants.Count; i++)//找出楼梯相连的那个楼梯
            {
                // The first match wins because of the break.
                if (CGMath.IsPointInPolygonByScanlineAndCheckSide(relevants[i].StairBasePoints.GetCenterPoint(), handPolyPoints))
                {
                    linkStair = relevants[i];
                    break;
                }
            }
            if (linkStair == null || linkStair.Handrail == null)
            {
                return lsOverLap;
            }
            // The floor counts as a downward link when it starts at or above the hole height.
            bool isDownLink = (floor.GetStartHeight() >= m_HandrailInfo.GetHoleHeight());
            List<Vector3> LinKStairAABB = new List<Vector3>();

            float stepWidth = m_HandrailInfo.GetStepWidth();
            List<Vector3> lastsIn = linkStair.Handrail.GetPolyPoints(0);
            List<Vector3> lastsOut = linkStair.Handrail.GetPolyPoints(2);

            List<Vector3> nextsIn = GetPolyPoints(AllTopPolysPoints.Count - 1);
            if (lastsIn.Count < 4 || lastsOut.Count < 4 || nextsIn.Count < 4)
            {
                return lsOverLap;
            }

            // For an upward link, both side quads come from this handrail's own polys 0 and 2
            // instead of the linked handrail's.
            if (!isDownLink)
            {
                lastsOut = GetPolyPoints(2);
                lastsIn = GetPolyPoints(0);
                nextsIn = GetPolyPoints(AllTopPolysPoints.Count - 1);
            }

            // Points 1 and 2 of the inner quad are pushed one step width further along the 0→1 and
            // 3→2 edges, which widens the outline past the quad.
            lastsIn[1] = lastsIn[1] + stepWidth * (lastsIn[1] - lastsIn[0]).normalized;
            lastsIn[2] = lastsIn[2] + stepWidth * (lastsIn[2] - lastsIn[3]).normalized;

            // The two groups walk out along one side and back along the other, so the ten points
            // form a closed ring starting and ending on this stair's last poly.
            LinKStairAABB.AddRange(new List<Vector3> {
                nextsIn[0], lastsIn[1], lastsIn[0], lastsOut[1], lastsOut[0] });
            LinKStairAABB.AddRange(new List<Vector3> {
                lastsOut[3], lastsOut[2], lastsIn[3], lastsIn[2], nextsIn[3]});

            for (int i = 0; i < LinKStairAABB.Count; i++)
            {
                // Only the horizontal projection is kept; the list is 2D.
                Vector3 V3 = CGMath.Vector3ToVector2(LinKStairAABB[i]);
                lsOverLap.Add(V3);
            }

            return lsOverLap;
        }

        /// <summary>
        /// Turns the hole outline into pillar positions at height posy, also returning the kept 2D
        /// points through holePos2dtage. A vertex is dropped when it lies within half a step length
        /// of the last kept vertex: with a step length of 1, a vertex 0.3 from the previous kept
        /// one is skipped. The kept list is then rotated to start at the index GetOrderedHoleIndex
        /// picks from the two end pillars.
        /// </summary>
        protected override List<Vector3> GetHoleAllPillarPos(float posy, out List<Vector2> holePos2dtage)
        {
            List<Vector2> holePos2d = m_HandrailInfo.GetHolePoints();
            holePos2dtage = new List<Vector2>();
            Vector2 holePos2dtageNow = Vector2.zero;

            int holePos2dCount = holePos2d.Count;
            float curstepWidth = m_HandrailInfo.GetStepLength();
            float curstepHalfWidth = curstepWidth * .5f;
            for (int i = 0; i < holePos2dCount; i++)
            {
                int tagnowCount = holePos2dtage.Count;
                holePos2dtageNow = holePos2d[i];
                // Neighbour indices wrap around the closed outline.
                Vector2 nextpos = holePos2d[i < holePos2dCount - 1 ? i + 1 : 0];
                Vector2 lastpos = holePos2d[i > 0 ? i - 1 : holePos2dCount - 1];
                float angle = Vector2.Angle(nextpos - holePos2dtageNow, holePos2dtageNow - lastpos);
                // Only the last kept point is compared, so the first and last kept points can
                // still lie close together across the wrap.
                if (tagnowCount >= 1 && tagnowCount > 0 && (holePos2dtage[tagnowCount - 1] - holePos2dtageNow).magnitude < curstepHalfWidth)
                {
                    continue;
                }

                holePos2dtage.Add(holePos2dtageNow);
            }
            int index = GetOrderedHoleIndex(holePos2dtage, RightEndPillar, LeftEndPillar);
            CGMath.ShiftPolygon(ref holePos2dtage, index);

            // The first point is dropped when it is within one full step length of RightEndPillar,
            // because the right end main pillar already stands there; this happens only when more
            // than one point remains.
            if (null != holePos2dtage && holePos2dtage.Count > 1)
            {
                Vector2 holefirst = holePos2dtage[0];
                if ((holefirst - CGMath.Vector3ToVector2(RightEndPillar)).magnitude < curstepWidth)
                {
                    holePos2dtage.Remove(holefirst);
                }
            }

            List<Vector3> holePos = new List<Vector3>();
            Vector3 holePosItem = Vector3.zero;
            for (int i = 0; i < holePos2dtage.Count; i++)
            {
                holePosItem = CGMath.Vector2ToVector3(holePos2dtage[i], posy);
                holePos.Add(holePosItem);
            }

            return holePos;
        }



        /// <summary>
        /// Coroutine that builds pillars around the floor hole in outline order. The first hole
        /// pillar is preceded by the right end main pillar, and the last is followed by the left
        /// end main pillar. Fill pillars go between neighbours through SetHoleLinkPillar. After the
        /// loop, the links are built directly or after their resources are downloaded.
        /// </summary>
        protected override IEnumerator BulidHolePillar()
        {
            float posy = m_HandrailInfo.GetHoleHeight();
            float stepWidth = m_HandrailInfo.GetStepWidth();

            List<Vector2> holePos2dtage = null;
            List<Vector3> holePos = GetHoleAllPillarPos(posy, out holePos2dtage);
            if (holePos.Count <= 0)
            {
                yield return null;
            }

            HandrailPillarInfo endPillarNear = new HandrailPillarInfo(RightEndPillar);
            endPillarNear.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
            HandrailPillarInfo lsEndPillarNear = new HandrailPillarInfo(LeftEndPillar);
            lsEndPillarNear.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;

            Room curRoom = m_HandrailInfo.GetHoleRoom();
            Transform p = HandrailParent.transform;
            Resource res = m_HandrailInfo.HandrailPillarRes;
            Vector2 c2d = holePos2dtage.GetCenterPoint();
            Vector3 c = new Vector3(c2d.x, posy, c2d.y);

            // When the upper-stair overlap has points, fill pillars between neighbouring hole
            // pillars are skipped; the fills beside the two end main pillars are still built.
            bool getPartInPos = null != HoleLinkUpperStairOverlap && HoleLinkUpperStairOverlap.Count > 0;
            int count = holePos.Count;

            HandrailPillarInfo hpItem = null;
            HandrailPillar hp = null;
            string name = "";
            Vector3 item = Vector3.zero;
            for (int i = 0; i < count; i++)
            {
                // Neighbours wrap around so the position adjustment can use both sides of the
                // first and last pillars.
                Vector3 last = (i > 0 ? holePos[i - 1] : holePos[count - 1]);
                Vector3 next = (i >= count - 1 ? holePos[0] : holePos[i + 1]);
                item = GetHolePillarPos(holePos[i], last, next, false);

                bool bPasteWall = PasteWall(curRoom, new Vector2[] { CGMath.Vector3ToVector2(holePos[i]) });
                bool isLinkStair = HoleLinkStair(item);
                PasteWall(curRoom, new Vector2[] { CGMath.Vector3ToVector2(next) });
                // A pillar that touches a wall or a linked stair is flagged PasteWallOrDiscard.
                bPasteWall |= isLinkStair;

                hpItem = new HandrailPillarInfo(item);
                if (isLinkStair)
                {
                    hpItem.NowPillarType = HandrailPillarInfo.PillarType.normallinknextstair;
                }
                hpItem.PasteWallOrDiscard = (bPasteWall);
                // For the first hole pillar, the right end main pillar is built first. It is
                // flagged only when both this hole pillar and the last right-side rail pillar are
                // flagged, so RHandrailPos must not be empty here. The fill links it to this hole
                // pillar.
                if (i == 0)
                {
                    name = "RightPillarEnd";
                    endPillarNear.fDelta = m_HandrailInfo.PillarMainDiff;
                    endPillarNear.PasteWallOrDiscard = (bPasteWall && RHandrailPos[RHandrailPos.Count - 1].PasteWallOrDiscard);
                    hp = BuildOnePillar(endPillarNear, HandrailParent.transform, m_HandrailInfo.HandrailMainPillarRes, name);
                    m_RHandrail.Add(hp);

                    List<HandrailPillar> rightLinks = SetHoleLinkPillar(endPillarNear, hpItem, holePos[i], curRoom);
                    if (rightLinks != null)
                    {
                        m_HoleHandrail.AddRange(rightLinks);
                    }
                }

                if (!getPartInPos)//不需要生成中间的转角
                {
                    if (i < count && i > 0)
                    {
                        // At this point the last entry of m_HoleHandrail is the pillar built for
                        // index i-1, so the fill runs between consecutive hole pillars; the
                        // unadjusted previous position is passed for the linked-stair test.
                        List<HandrailPillar> midLinks = SetHoleLinkPillar(hpItem, m_HoleHandrail[m_HoleHandrail.Count - 1].m_Info, holePos[i - 1], curRoom);
                        if (midLinks != null)
                        {
                            m_HoleHandrail.AddRange(midLinks);
                        }
                    }
                }
                // The name counts every child of the parent, not just hole pillars.
                name = p.childCount + "_HolePillar";
                hp = BuildOnePillar(hpItem, p, res, name);
                m_HoleHandrail.Add(hp);

                // With a single hole point, both the right-end branch and this left-end branch run
                // on the same pass.
                if (i == count - 1)
                {
                    name = "LeftPillarEnd";
                    lsEndPillarNear.fDelta = m_HandrailInfo.PillarMainDiff;
                    // As on the right side, the flag needs both this pillar and the last left-side
                    // rail pillar flagged, so LHandrailPos must not be empty.
                    lsEndPillarNear.PasteWallOrDiscard = (bPasteWall && LHandrailPos[LHandrailPos.Count - 1].PasteWallOrDiscard);
                    hp = BuildOnePillar(lsEndPillarNear, HandrailParent.transform, m_HandrailInfo.HandrailMainPillarRes, name);
                    m_LHandrail.Add(hp);

                    List<HandrailPillar> leftLinks = SetHoleLinkPillar(lsEndPillarNear, m_HoleHandrail[m_HoleHandrail.Count - 1].m_Info, holePos[i], curRoom);
                    if (leftLinks != null)
                    {
                        m_HoleHandrail.AddRange(leftLinks);
                    }
                }

                // Yields at i = 0, 10, 20, …, so a long outline is spread over several frames.
                if (i % 10 == 0)
                {
                    yield return null;
                }
            }

            Resource res0 = m_HandrailInfo.HandrailLinkRes;
            Resource res1 = m_HandrailInfo.HandrailLinkCornerRes;
            // If either link resource is null or its asset file is not on disk, both GUIDs are
            // downloaded through a SystemManager coroutine and BuildLink runs as its callback;
            // otherwise BuildLink runs at once.
            if (res0 == null || !System.IO.File.Exists(res0.GetAssetPathByLevel()) || res1 == null || !System.IO.File.Exists(res1.GetAssetPathByLevel()))
            {
                string[] guids = new string[2] { m_HandrailInfo.LinkGuid, m_HandrailInfo.LinkCornerGuid };
                m_DownloadCoroutine = TSingletonComponent<SystemManager>.Instance().StartCoroutine(DownLoadGood(guids, BuildLink));
            }
            else
            {
                BuildLink();
            }
        }

        /// <summary>
        /// Spawns one rail link at the info's position and rotation, parents it keeping its world
        /// pose, and then corrects its tilt, length and, for corner pieces, its position. It
        /// returns null when res is null.
        /// </summary>
        protected override SatirHandrailLink BuildOneLink(SatirHandrailLinkInfo info, Transform parent, Resource res, string name)
        {
            SatirHandrailLink link = null;
            if (res != null)
            {//rotate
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

                Transform linkrtran = link.GetTransform();
                // Only a tilted link is corrected: Vector3.Angle gives an unsigned 0 to 180
                // degrees between the link's up and info.LinkUp, and its sign is taken from the
                // cross product's y. A right turn also flips the link 180 degrees about its up
                // axis, but only inside this tilted case.
                if (linkrtran.up != Vector3.up)
                {
                    float linkcrossy = Vector3.Angle(linkrtran.up, info.LinkUp);
                    if (Vector3.Cross(linkrtran.up, info.LinkUp).y < 0)
                    {
                        linkcrossy = -linkcrossy;
                    }
                    if (!linkcrossy.IsZeroFloat())
                    {
                        link.SetRotation(linkcrossy, linkrtran.right);
                    }
                    if(!isleft)
                    {
                        link.SetRotation(180, linkrtran.up);
                    }
                }

                Vector3 linksize = res.GetSize();
                // When both pillars are set, LinkScale's length is taken as the span to cover and
                // divided by the mesh width: a length of 2 and a size.x of 0.5 give an x scale of
                // 4.
                if (info.PillarLast != null && info.PillarNext != null)
                {
                    float dis1 = 1 / linksize.x;
                    info.LinkScale = new Vector3(info.LinkScale.magnitude * dis1, 1, 1);
                }

                // Adds 3.5% to the x scale so neighbouring links overlap slightly: an x scale of 4
                // becomes 4.14.
                float xnew = info.LinkScale.x / 1 * (0.035f);
                info.LinkScale += new Vector3(xnew, 0, 0);
                link.SetScale(info.LinkScale);
                if (res == m_HandrailInfo.HandrailLinkCornerRes)//拐角
                {
                    Vector3 curpos = info.LinkPos;
                    // A corner piece is shifted 30% of its width back along the previous link's
                    // direction and 30% forward along the next link's, with y zeroed; for a width
                    // of 0.1 each part moves it 0.03.
                    Vector3 pospos = -info.LinkLast.Info().LinkRotate * (linksize.x) * .3f + info.LinkNext.Info().LinkRotate * linksize.x * .3f;
                    pospos = new Vector3(pospos.x, 0, pospos.z);
                    link.SetPosition(curpos + pospos);

                    // For non-spiral stairs, the previous link's end pillar also moves by half of
                    // this shift.
                    if (!(m_HandrailInfo.GetHandrailStair() is StairSpiralBase))
                    {
                        HandrailPillar hp2 = info.LinkLast.LinkInfo.PillarNext;
                        hp2.SetPosition(hp2.GetPosition() + pospos * .5f);
                    }
                }
            }

            return link;
        }


        /// <summary>
        /// Builds evenly spaced fill pillars between pillar2 and pillar1. It returns null when
        /// either pillar is flagged and either one links to the next stair. It returns an empty
        /// list when the two are at most one step width apart horizontally, or when either position
        /// is the zero vector.
        /// </summary>
        protected override List<HandrailPillar> SetHoleLinkPillar(HandrailPillarInfo pillar1, HandrailPillarInfo pillar2, Vector3 pos2origin, Room room)
        {
            if (pillar1.PasteWallOrDiscard || pillar2.PasteWallOrDiscard)//一个柱子不放置，就不能放置岔开位置，而是放置联接楼梯
            {
                if (pillar1.NowPillarType == HandrailPillarInfo.PillarType.normallinknextstair || pillar2.NowPillarType == HandrailPillarInfo.PillarType.normallinknextstair)
                {
                    return null;
                }
            }

            List<HandrailPillar> ls = new List<HandrailPillar>();
            float stepWidth = m_HandrailInfo.GetStepWidth();
            HandrailPillarInfo nhd = null;
            HandrailPillar np = null;
            Transform p = HandrailParent.transform;
            Resource res = m_HandrailInfo.HandrailPillarRes;
            string str = "";
            bool isPaste = true;
            Vector3 result = Vector3.zero;

            Vector3 postion1 = pillar1.HandrailPos;
            Vector3 postion2 = pillar2.HandrailPos;
            Vector2 pos21 = CGMath.Vector3ToVector2(postion1);
            Vector2 pos22 = CGMath.Vector3ToVector2(postion2);
            if ((pos21 - pos22).magnitude > stepWidth && !postion1.IsZeroVector() && !postion2.IsZeroVector())
            {
                Vector2 xz = pos21 - pos22;
                Vector3 movediff = postion1 - postion2;
                if (xz.magnitude > stepWidth)
                {
                    Vector3 sumpos = Vector3.zero;
                    // The gap is cut into floor(d/stepWidth) equal parts. For d = 3.5 and a step
                    // width of 1 that is three parts of 1.167, so sumpos reaches 1.167, 2.333 and
                    // 3.5, and only the first two leave at least one step width to pillar1 and get
                    // pillars.
                    float baditem = xz.magnitude / stepWidth;
                    float partdelta = xz.magnitude / (int)baditem;
                    for (int j = 0; j < (int)baditem; j++)
                    {
                        // The step follows the full 3D direction, so a height difference shortens
                        // each horizontal advance; the y offset is dropped when the pillar is
                        // placed.
                        sumpos += partdelta * movediff.normalized;

                        if ((postion2 + sumpos - postion1).magnitude >= stepWidth)
                        {
                            str = m_HoleHandrail.Count + "_HolePillar";
                            result = postion2 + new Vector3(sumpos.x, 0, sumpos.z);
                            isPaste = PasteWall(room, new Vector2[] { CGMath.Vector3ToVector2(result) });

                            // The linked-stair test uses the unadjusted origin plus the full 3D
                            // offset, not the placed position.
                            bool islinkStairTag = HoleLinkStair(pos2origin + sumpos);
                            isPaste |= islinkStairTag;

                            nhd = new HandrailPillarInfo(result);
                            if (islinkStairTag)
                            {
                                nhd.NowPillarType = HandrailPillarInfo.PillarType.normallinknextstair;
                            }
                            nhd.PasteWallOrDiscard = (isPaste);
                            np = BuildOnePillar(nhd, p, res, str);
                            ls.Add(np);
                        }
                    }
                }
            }

            return ls;
        }

        /// <summary>
        /// Gives the replacement pillars their types before the positions move: a left turn makes
        /// the right replacement normal and the left one spiralshort, and a right turn swaps them.
        /// It then moves both ref pillars one step width along the overlap outline's edges, at the
        /// floor's start height.
        /// </summary>
        public override void LinkStair(ref HandrailPillarInfo rightInfo, ref HandrailPillarInfo leftInfo, out HandrailPillarInfo rightReplace, out HandrailPillarInfo leftReplace)
        {
            rightReplace = null;
            leftReplace = null;

            rightReplace = new HandrailPillarInfo(rightInfo);
            leftReplace = new HandrailPillarInfo(leftInfo);
            if (isleft)
            {
                rightReplace.NowPillarType = HandrailPillarInfo.PillarType.normal;
                leftReplace.NowPillarType = HandrailPillarInfo.PillarType.spiralshort;
            }
            else
            {
                rightReplace.NowPillarType = HandrailPillarInfo.PillarType.spiralshort;
                leftReplace.NowPillarType = HandrailPillarInfo.PillarType.normal;
            }

            float stepWidth = m_HandrailInfo.GetStepWidth();
            float yvalue = m_HandrailInfo.GetHandrailStair().GetOwner<Floor>().GetStartHeight();

            // Needs HoleLinkLowerStairOverlap to have at least nine points; only the horizontal
            // directions between points 1 and 2 and between 8 and 7 are used.
            Vector2 diff1 = (HoleLinkLowerStairOverlap[1] - HoleLinkLowerStairOverlap[2]).normalized;
            Vector2 diff2 = (HoleLinkLowerStairOverlap[8] - HoleLinkLowerStairOverlap[7]).normalized;

            Vector2 rp = CGMath.Vector3ToVector2(rightInfo.HandrailPos);
            Vector2 lp = CGMath.Vector3ToVector2(leftInfo.HandrailPos);
            rp += stepWidth * diff1;
            lp += stepWidth * diff2;
            Vector3 rnew = CGMath.Vector2ToVector3(rp, yvalue);
            Vector3 lnew = CGMath.Vector2ToVector3(lp, yvalue);

            rightInfo.HandrailPos = rnew;
            leftInfo.HandrailPos = lnew;
        }

        /// <summary>
        /// Returns one pillar placed 30% of a step length beyond the upper stair's pillar on the
        /// turn side, continuing the right-to-left line for a left turn and the left-to-right line
        /// for a right turn; with a step length of 1 that is 0.3 past it. It returns null when
        /// either pillar is missing or the upper overlap has fewer than six points.
        /// </summary>
        public override List<HandrailPillarInfo> GetLinkHoleInfo(HandrailPillar upperStairRight, HandrailPillar upperStairLeft)
        {
            if (upperStairRight == null || upperStairLeft == null ||
                null == HoleLinkUpperStairOverlap || HoleLinkUpperStairOverlap.Count < 6)
            {
                return null;
            }

            HandrailPillarInfo cpr = upperStairRight.m_Info;
            HandrailPillarInfo cpl = upperStairLeft.m_Info;
            Vector3 cDiff = (upperStairLeft.m_Info.HandrailPos - upperStairRight.m_Info.HandrailPos).normalized;
            List<HandrailPillarInfo> result = new List<HandrailPillarInfo>();
            float dis = m_HandrailInfo.GetStepLength() * .3f;

            Vector3 pos = Vector3.zero;
            HandrailPillarInfo info = null;

            if (isleft)
            {
                pos = cpl.HandrailPos + dis * cDiff;
            }
            else
            {
                cDiff = (upperStairRight.m_Info.HandrailPos - upperStairLeft.m_Info.HandrailPos).normalized;
                pos = cpr.HandrailPos + dis * cDiff;
            }
            info = new HandrailPillarInfo(pos);
            result.Add(info);

            return result;
        }

        public override void SetDefaultLinkStair(List<HandrailPillarInfo> linkpillars, HandrailPillar upperStairRight, HandrailPillar upperStairLeft)
        {
            if (null == linkpillars || null == upperStairRight || null == upperStairLeft)
            {
                return;
            }

            HandrailPillar nearpillar1 = null;
            HandrailPillar nearpillar2 = null;
            // Only the first hole pillar of type linknextstair is kept, and it goes to nearpillar1
            // for a right turn and to nearpillar2 for a left turn.
            for (int i = 0; i < m_HoleHandrail.Count; i++)
            {
                if (m_HoleHandrail[i].m_Info.NowPillarType == HandrailPillarInfo.PillarType.linknextstair)
                {
                    if (null == nearpillar1 && !isleft)
                    {
                        nearpillar1 = m_HoleHandrail[i];
                    }

                    if (null == nearpillar2 && isleft)
                    {
                        nearpillar2 = m_HoleHandrail[i];
                    }
                }
            }
            float stepWidth = m_HandrailInfo.GetStepWidth();
            HandrailPillar mainInside = m_RHandrail[m_RHandrail.Count - 1];
            HandrailPillar mainOutside = m_LHandrail[m_LHandrail.Count - 1];
            // For a left turn, nearpillar1 ends up as the last right main pillar and nearpillar2
            // as the found pillar or the last left main pillar; a right turn mirrors this.
            if (nearpillar1 == null || (isleft && (upperStairRight.m_Info.HandrailPos - mainInside.m_Info.HandrailPos).magnitude <= stepWidth))
            {
                nearpillar1 = mainInside;
            }

            if (nearpillar2 == null || (!isleft && (upperStairLeft.m_Info.HandrailPos - mainOutside.m_Info.HandrailPos).magnitude <= stepWidth))
            {
                nearpillar2 = m_LHandrail[m_LHandrail.Count - 1];
            }

            // Needs at least one entry, such as the single pillar GetLinkHoleInfo returns.
            HandrailPillarInfo lineEnd = linkpillars[0];

            HandrailPillar upperMainInside = upperStairRight;
            HandrailPillar upperMainOutside = upperStairLeft;
            HandrailPillar currentMainInside = mainInside;
            HandrailPillar startOutside = nearpillar2;

            // A right turn swaps which upper pillar and which main pillar count as inside and
            // outside, so BuildLinkPillarAndLink can treat both turns the same way.
            if (!isleft)
            {
                upperMainInside = upperStairLeft;
                upperMainOutside = upperStairRight;
                currentMainInside = mainOutside;
                startOutside = nearpillar1;
            }

            BuildLinkPillarAndLink(upperMainInside, upperMainOutside, currentMainInside, startOutside, lineEnd);
        }

        /// <summary>
        /// Builds a pillar at the outer end position, then up to two rails around the spiral
        /// centre. The outer rail runs from upperMainOutside through that pillar and the outer arc
        /// to startOutside. The inner rail runs from currentMainInside through the inner arc to
        /// upperMainInside. Each rail is skipped when its upper pillar is flagged
        /// PasteWallOrDiscard.
        /// </summary>
        void BuildLinkPillarAndLink(HandrailPillar upperMainInside, HandrailPillar upperMainOutside,
            HandrailPillar currentMainInside, HandrailPillar startOutside, HandrailPillarInfo endPillarOutsidePos)
        {
            List<HandrailPillar> hds = new List<HandrailPillar>();
            Transform p = HandrailParent.transform;
            Resource res = m_HandrailInfo.HandrailPillarRes;
            Vector2 circlePos = m_stair.Get2DPos();
            HandrailPillarInfo infoItem = new HandrailPillarInfo(endPillarOutsidePos);
            HandrailPillar handrailPillarItem = BuildOnePillar(infoItem, p, res, "LinkStair_pillar");
            hds.Add(handrailPillarItem);

            Vector3 endPos = endPillarOutsidePos.HandrailPos;
            Vector3 startPos = startOutside.m_Info.HandrailPos;
            // spos starts from the end position and epos from the start position; the branches
            // below set the final order.
            Vector2 spos = CGMath.Vector3ToVector2(endPos);
            Vector2 epos = CGMath.Vector3ToVector2(startPos);

            List<SatirHandrailLink> linkList = new List<SatirHandrailLink>();
            SatirHandrailLink linkitem = null;

            if (!upperMainOutside.m_Info.PasteWallOrDiscard)
            {
                List<Vector2> cs = null;
                List<Vector3> cs2 = null;
                // For a left turn, the arc starts at the last point of an arc interpolated from
                // startOutside toward the end pillar and runs back toward startOutside. For a
                // right turn it runs from startOutside to the end pillar and is reversed by
                // FilterCirclePos, so both turns list the arc from the end pillar side toward
                // startOutside.
                if (isleft)
                {
                    List<Vector2> cs1 = CGMath.InterpolateCirclePoints(circlePos, epos, spos);
                    if (cs1.Count > 0)
                    {
                        spos = cs1[cs1.Count - 1];
                    }
                }
                else
                {
                    spos = CGMath.Vector3ToVector2(startPos);
                    epos = CGMath.Vector3ToVector2(endPos);
                }

                cs = CGMath.InterpolateCirclePoints(circlePos, spos, epos);
                cs2 = FilterCirclePos(cs);

                for (int i = 0; i < cs2.Count; i++)
                {
                    infoItem = new HandrailPillarInfo(cs2[i]);
                    hds.Add(BuildOnePillar(infoItem, p, res, "LinkStair_pillar"));
                }

                // The order of this chain matters: GetLink joins only neighbours in the list.
                List<HandrailPillar> allhds1 = new List<HandrailPillar>();
                allhds1.Add(upperMainOutside);
                allhds1.AddRange(hds);
                allhds1.Add(startOutside);

                for (int i = 0; i < allhds1.Count - 1; i++)
                {
                    linkitem = GetLink(allhds1[i], allhds1[i + 1], "LinkStair_link");
                    if (linkitem != null)
                    {
                        linkList.Add(linkitem);
                    }
                }
            }

            if (!upperMainInside.m_Info.PasteWallOrDiscard)
            {
                List<HandrailPillar> hds1 = new List<HandrailPillar>();

                endPos = currentMainInside.m_Info.HandrailPos;
                startPos = upperMainInside.m_Info.HandrailPos;
                // A right turn reverses the arc here, and FilterCirclePos reverses it back, so the
                // arc always runs from currentMainInside to upperMainInside, matching hds1.
                if (!isleft)
                {
                    endPos = upperMainInside.m_Info.HandrailPos;
                    startPos = currentMainInside.m_Info.HandrailPos;
                }
                spos = CGMath.Vector3ToVector2(endPos);
                epos = CGMath.Vector3ToVector2(startPos);
                List<Vector2> cs = CGMath.InterpolateCirclePoints(circlePos, spos, epos);
                List<Vector3> cs2 = FilterCirclePos(cs);
                for (int i = 0; i < cs2.Count; i++)
                {
                    infoItem = new HandrailPillarInfo(cs2[i]);
                    hds1.Add(BuildOnePillar(infoItem, p, res, "LinkStair_pillar"));
                }

                hds1.Insert(0, currentMainInside);
                hds1.Add(upperMainInside);

                for (int i = 0; i < hds1.Count - 1; i++)
                {
                    linkitem = GetLink(hds1[i], hds1[i + 1], "LinkStair_link");
                    if (linkitem != null)
                    {
                        linkList.Add(linkitem);
                    }
                }
            }


            if (hds.Count > 0)
            {
                m_HoleHandrail.AddRange(hds);
                m_HoleHandrailLink.AddRange(linkList);
            }
        }

        /// <summary>
        /// Lifts arc points to the hole height and thins them. Index 1 is always kept; any other
        /// point is kept only when a point is already kept and it lies at least one step length
        /// from the last kept one, so index 0 is always dropped. For points spaced 0.4 apart and a
        /// step length of 1, points 1 and 4 survive. A right turn reverses the result.
        /// </summary>
        public List<Vector3> FilterCirclePos(List<Vector2> originPos)
        {
            List<Vector3> result = new List<Vector3>();
            float yvalue = m_HandrailInfo.GetHoleHeight();
            float spilength = m_HandrailInfo.GetStepLength();

            for (int i = 0; i < originPos.Count; i++)
            {
                Vector3 pos = CGMath.Vector2ToVector3(originPos[i], yvalue);
                if (i != 1)
                {
                    if (result.Count <= 0 || (pos - result[result.Count - 1]).magnitude < spilength)
                    {
                        continue;
                    }
                }
                result.Add(pos);
            }

            if (!isleft)
            {
                result.Reverse();
            }

            return result;
        }
    }
}
