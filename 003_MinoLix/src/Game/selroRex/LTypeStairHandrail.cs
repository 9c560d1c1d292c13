/*
 * Lays out handrail pillars for an L-shaped stair that turns on a platform, then asks the base
 * class to build the rail from them. GenerateRail reads the stair's platform index, platform step
 * count, turn side, hollow flag and step sizes. It walks the top polygon of every step outside the
 * platform range and places a pillar at each of its two side edges. At the step just below the
 * platform it also builds a hub of four corner pillars, lifted to the platform step heights,
 * around a centre point. GetSublevelPillarPos pulls those corners toward the hub. GetLinkHoleInfo
 * proposes two extra pillar positions beyond an upper stair's end pillars.
 */
using UnityEngine;
using System.Collections.Generic;
using alteNex.selroRex;
using MinoLix.Game.Stair;
using MinoLix.Core.IO;
namespace MinoLix.Game.selroRex
{
    public class LTypeStairHandrail : StairHandrail
    {
        public override void GenerateRail(StairBase mystair, StairBrush brush)
        {
            base.GenerateRail(mystair, brush);
            // The base call decides NeedRecreate; leaving here keeps the rail that already exists
            // untouched.
            if (!NeedRecreate) return;

            // InitHandrail must run first, since m_HandrailInfo is read immediately after it.
            InitHandrail(mystair, brush);
            LTypeStair handrailstair = m_HandrailInfo.GetHandrailStair() as LTypeStair;
            if (null == handrailstair)
            {
                StaticLogger.Error("Start Bulid But Not Find LTypeStair");
                return;
            }
            var platformstep = handrailstair.GetPlatformStep();
            var platformsteunum = handrailstair.GetPlatformStepNum();
            var isleft = handrailstair.GetIsTurnLeft();
            var ishollow = handrailstair.GetIsHollow();
            var stepwidth = handrailstair.GetStepWidth();
            var steplength = handrailstair.GetStepLength();
            var room = m_HandrailInfo.GetStairRoom();
            // Example: platformstep 5 and 3 platform steps give first 4, sec 6, third 4 + 3/2 = 5.
            // With a single platform step all three collapse to index 4.
            int firstTopStepIndex = platformstep - 1;
            int secTopStepIndex = platformstep - 2 + platformsteunum;
            int thirdTopStepIndex = platformsteunum > 1 ? platformstep - 1 + platformsteunum / 2 : firstTopStepIndex;
            HandrailPillarInfo railpillarinfo = null;
            for (int i = 0; i < AllTopPolysPoints.Count; i++)
            {
                var temppoints = AllTopPolysPoints[i];
                // For the example above, indexes 4 to 6 are skipped, so only steps below and
                // beyond the platform get edge pillars.
                if (i >= platformstep - 1 && i < platformstep - 1 + platformsteunum) continue;         //不遍历平台以上的踏步

                // The edge direction from point 1 to point 0 is turned 90 degrees about the up
                // axis to give an inward normal, and the pillar is inset along it by a tenth of
                // the step length.
                Vector3 startnor = (temppoints[0] - temppoints[1]).normalized;
                startnor = Quaternion.AngleAxis(-90, Vector3.up) * startnor;
                Vector3 pillar1 = FindRailPoint(temppoints[0], temppoints[1], startnor, stepwidth, steplength * 0.1f);

                // The opposite edge (3 to 2) runs the other way, so the normal is flipped to point
                // inward from that side.
                startnor = -startnor;
                Vector3 pillar2 = FindRailPoint(temppoints[3], temppoints[2], startnor, stepwidth, steplength * 0.1f);

                Vector2[] tmpPoint = new Vector2[] { CGMath.Vector3ToVector2(temppoints[0]),CGMath.Vector3ToVector2(temppoints[1]) };
                Vector2[] tmpPoint2 = new Vector2[] { CGMath.Vector3ToVector2(temppoints[3]),CGMath.Vector3ToVector2(temppoints[2]) };

                // Each edge is tested against the room's walls, and the last argument is true only
                // when the edge does not touch a wall. Both calls are made, with the points
                // swapped.
                railpillarinfo = SetHandrailPillar(pillar1, pillar2, false, !PasteWall(room, tmpPoint));
                railpillarinfo = SetHandrailPillar(pillar2, pillar1, true, !PasteWall(room, tmpPoint2));
                // This is the last step before the platform. Because the platform indexes are
                // skipped, it is the only place the corner hub is built.
                if (i == platformstep - 2)//顶上扇形扶手
                {
                    var dir = (temppoints[1] - temppoints[0]).normalized;
                    var oppdir = (temppoints[2] - temppoints[3]).normalized;
                    var toppillar = temppoints[1] - stepwidth * dir;
                    var opptoppillar = temppoints[2] - stepwidth * oppdir;
                    // A right turn mirrors the layout, so the roles of the two side edges are
                    // swapped.
                    if (!isleft)
                    {
                        dir = (temppoints[2] - temppoints[3]).normalized;
                        oppdir = (temppoints[1] - temppoints[0]).normalized;
                        toppillar = temppoints[2] - stepwidth * dir;
                        opptoppillar = temppoints[1] - stepwidth * oppdir;
                    }
                    // The two far corners sit one step length past the near ones, along their
                    // edges.
                    var lefttoppillar = opptoppillar + steplength * oppdir;
                    var righttoppillar = toppillar + steplength * dir;
                    // When the stair is not hollow, every corner moves one more step width
                    // outward, so the hub covers the filled middle.
                    if (!ishollow)
                    {
                        toppillar += stepwidth * dir;
                        opptoppillar += stepwidth * oppdir;
                        lefttoppillar += stepwidth * oppdir;
                        righttoppillar += stepwidth * dir;
                    }
                    // Each flag is true when that corner point lies off the room's walls. Such a
                    // corner keeps its own pillar; otherwise a projected point is used further
                    // down.
                    bool leftopppillar = !PasteWall(room, new Vector2[] { CGMath.Vector3ToVector2(opptoppillar) });
                    bool rightopppillar = !PasteWall(room, new Vector2[] { CGMath.Vector3ToVector2(righttoppillar) });
                    bool rightleftpillar = !PasteWall(room, new Vector2[] { CGMath.Vector3ToVector2(lefttoppillar) });
                    // Corners take the heights of the platform steps they belong to: opptoppillar
                    // the first, toppillar and righttoppillar the middle, lefttoppillar the last.
                    var y0 = AllTopPolysPoints[firstTopStepIndex][0].y;
                    var y1 = AllTopPolysPoints[thirdTopStepIndex][0].y;
                    var y2 = AllTopPolysPoints[secTopStepIndex][0].y;
                    toppillar = new Vector3(toppillar.x, y1, toppillar.z);
                    opptoppillar = new Vector3(opptoppillar.x, y0, opptoppillar.z);
                    righttoppillar = new Vector3(righttoppillar.x, y1, righttoppillar.z);
                    lefttoppillar = new Vector3(lefttoppillar.x, y2, lefttoppillar.z);

                    // The hub centre is the midpoint of toppillar and righttoppillar, and every
                    // branch below runs from a corner to it.
                    Vector3 newpoint = (toppillar + righttoppillar) / 2;
                    // Each corner is pulled toward the hub using its two neighbouring corners. The
                    // step length is passed in the stepwidth slot.
                    var newpillar = GetSublevelPillarPos(toppillar, newpoint, opptoppillar, lefttoppillar, steplength);
                    var newpillar2 = GetSublevelPillarPos(opptoppillar, newpoint, toppillar, righttoppillar, steplength);
                    var newpillar3 = GetSublevelPillarPos(righttoppillar, newpoint, lefttoppillar, opptoppillar, steplength);
                    var newpillar4 = GetSublevelPillarPos(lefttoppillar, newpoint, toppillar, righttoppillar, steplength);

                    // The type is connercenter when there are several platform steps and
                    // mainpillar when there is only one.
                    railpillarinfo = SetHandrailPillar(newpillar, newpoint, !isleft, true);//中空时只显示中心两个分支扶手
                    if (platformsteunum != 1)
                        railpillarinfo.NowPillarType = HandrailPillarInfo.PillarType.connercenter;
                    else
                        railpillarinfo.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;

                    // For a corner against a wall, the nudged corner is projected onto the line
                    // through opptoppillar toward righttoppillar and used instead.
                    var pt0 = CGMath.ProjectPointToLine(opptoppillar, opptoppillar - righttoppillar, newpillar2);
                    railpillarinfo = SetHandrailPillar(leftopppillar ? newpillar2 : pt0, newpoint, isleft, leftopppillar);
                    railpillarinfo.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
                    if (leftopppillar || rightopppillar)
                    {
                        // Link pillars between corners 2 and 3 are spread across the first and
                        // middle platform steps only when at least one of them is off the wall.
                        SetCornerLinkPillar(newpillar2, newpillar3, newpoint, stepwidth, isleft, new int[] { firstTopStepIndex, thirdTopStepIndex });
                    }

                    var pt1 = CGMath.ProjectPointToLine(righttoppillar, righttoppillar - (rightleftpillar ? opptoppillar : lefttoppillar), newpillar3);
                    railpillarinfo = SetHandrailPillar(rightopppillar ? newpillar3 : pt1, newpoint, isleft, rightopppillar);
                    if (platformsteunum != 1)
                        railpillarinfo.NowPillarType = HandrailPillarInfo.PillarType.connercenter;
                    else
                        railpillarinfo.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;

                    if (rightopppillar || rightleftpillar)
                    {
                        SetCornerLinkPillar(newpillar3, newpillar4, newpoint, stepwidth, isleft, new int[] { thirdTopStepIndex, secTopStepIndex });
                    }

                    var pt2 = CGMath.ProjectPointToLine(lefttoppillar, lefttoppillar - righttoppillar, newpillar4);
                    railpillarinfo = SetHandrailPillar(rightleftpillar ? newpillar4 : pt2, newpoint, isleft, rightleftpillar);
                    railpillarinfo.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
                }
            }
            // Building happens once, after every pillar above has been registered.
            BulidHandrail();
        }
        /// <summary>
        /// Returns origin moved horizontally by about stepwidth times coefficient. Which rule
        /// applies depends on how the angle at origin between lastpos and nextpos compares with 45
        /// degrees. One rule moves straight toward center. The other adds the normals of the
        /// vertical planes through origin and each neighbour, each turned to face center. A
        /// neighbour equal to Vector3.zero counts as absent. Example: stepwidth 1 with the default
        /// 0.1 shifts origin 0.1 toward center under the first rule.
        /// </summary>
        protected Vector3 GetSublevelPillarPos(Vector3 origin,
                                               Vector3 center,
                                               Vector3 lastpos,
                                               Vector3 nextpos,
                                               float stepwidth,
                                               float coefficient = 0.1f)
        {
            Vector3 toLast = Vector3.zero;
            Vector3 toNext = Vector3.zero;

            var angle = Vector3.Angle(origin - lastpos, origin - nextpos);
            var result = CGMath.FloatCompare(45.0f, angle, 0.001f);
            if (lastpos != Vector3.zero && nextpos != Vector3.zero && (result == 1 || result == 0))
            {
                var dir = (center - origin);
                toLast = dir.normalized * stepwidth * coefficient;
                toNext = Vector3.zero;
            }
            else
            {
                var normal = Vector3.zero;
                if (lastpos != Vector3.zero)
                {
                    normal = Vector3.zero;
                    List<Vector3> points = new List<Vector3>();
                    points.Add(lastpos);
                    points.Add(origin);
                    // Adding a point straight above origin makes the plane vertical, so its normal
                    // is horizontal and perpendicular to the neighbour line.
                    points.Add(origin + Vector3.up);
                    if (CGMath.PolygonNormal(points, ref normal))
                    {
                        // The normal's sign from PolygonNormal is not fixed, so it is flipped when
                        // it points away from center.
                        if (Vector3.Dot(normal, (center - origin)) < 0)
                            normal = -normal;
                        toLast = normal * stepwidth * coefficient;
                    }
                }
                if (nextpos != Vector3.zero)
                {
                    normal = Vector3.zero;
                    List<Vector3> points = new List<Vector3>();
                    points.Add(nextpos);
                    points.Add(origin);
                    points.Add(origin + Vector3.up);
                    if (CGMath.PolygonNormal(points, ref normal))
                    {
                        if (Vector3.Dot(normal, (center - origin)) < 0)
                            normal = -normal;
                        toNext = normal * stepwidth * coefficient;
                    }
                }
            }
            var pillarpoint = toLast + toNext;
            // Height is dropped, so the pillar keeps origin's y.
            return origin + new Vector3(pillarpoint.x, 0, pillarpoint.z);
        }

        /// <summary>
        /// Returns null unless both upper pillars exist and HoleLinkUpperStairOverlap holds exactly
        /// four entries. Each new point lies 0.24 step lengths beyond an end pillar, along the line
        /// joining the two pillars. Example: step length 0.3 with the right pillar at x=1 and the
        /// left at x=0 gives x=1.072 and x=-0.072.
        /// </summary>
        public override List<HandrailPillarInfo> GetLinkHoleInfo(HandrailPillar upperStairRight, HandrailPillar upperStairLeft)
        {
            if (upperStairRight == null || upperStairLeft == null || HoleLinkUpperStairOverlap == null || HoleLinkUpperStairOverlap.Count != 4)
                return null;
            HandrailPillarInfo rightinfo = upperStairRight.m_Info;
            HandrailPillarInfo leftinfo = upperStairLeft.m_Info;
            Vector3 dir = (rightinfo.HandrailPos - leftinfo.HandrailPos).normalized;
            List<HandrailPillarInfo> newinfos = new List<HandrailPillarInfo>();
            var gap = m_HandrailInfo.GetStepLength();
            HandrailPillarInfo newinfo = new HandrailPillarInfo(rightinfo.HandrailPos + gap * 0.24f * dir);
            newinfos.Add(newinfo);
            dir = (leftinfo.HandrailPos - rightinfo.HandrailPos).normalized;
            newinfo = new HandrailPillarInfo(leftinfo.HandrailPos + gap * 0.24f * dir);
            newinfos.Add(newinfo);
            return newinfos;
        }
    }
}
