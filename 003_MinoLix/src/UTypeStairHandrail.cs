/*
 * Builds the handrail posts for a U-shaped stair. GenerateRail walks the top polygon of each step.
 * Steps outside the landing span get a left and a right post, each flagged by whether its edge
 * touches a room wall. At the last step before the landing it also lays corner, main and
 * corner-link posts around the turn, with heights sampled from the steps across the landing, and
 * then builds the rail. LinkNextStair inserts posts that join this stair to a lower one.
 * GetLinkHoleInfo returns one extra post toward an upper stair.
 */
using MinoLix.Core.IO;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Stair;
using MinoLix.Game.selroRex;
using CGMath = MinoLix.CGMath;
//Unity
using System.Collections.Generic;
using UnityEngine;

public class UTypeStairHandrail : StairHandrail
{
    public override void GenerateRail(StairBase mystair, StairBrush brush)
    {
        base.GenerateRail(mystair, brush);
        // Nothing is rebuilt when the base pass reports that no recreation is needed.
        if(!NeedRecreate)
        {
            return;
        }
        InitHandrail(mystair, brush);
        Room stairRoom = m_HandrailInfo.GetStairRoom();

        UTypeStair handrailStair = m_HandrailInfo.GetHandrailStair() as UTypeStair;
        if (handrailStair == null)
        {
            StaticLogger.Error("Start Bulid But Not Find UTypeStair");
            return;
        }
        int platformStep = handrailStair.GetPlatformStep();
        int stepNum = handrailStair.GetStepNum();
        int platformStepnum = handrailStair.GetPlatformStepNum();
        bool isLeft = handrailStair.GetIsTurnLeft();
        float stepWidth = handrailStair.GetStepWidth();
        float stepLength = handrailStair.GetStepLength();
        float stairWidth = handrailStair.GetStairwayWidth();
        // lowerIndex and higherIndex bound the landing span of step polygons. For example, 20
        // polygons with stepNum 16, platformStep 6 and platformStepnum 2 give lowerIndex 5,
        // higherIndex 11 and allStep 6.
        int lowerIndex = platformStep - 1;
        int higherIndex = AllTopPolysPoints.Count - (stepNum - (platformStep + platformStepnum - 1));
        int allStep = higherIndex - lowerIndex;
        // With allStep 6, second is 5 + 6/4 = 6. When allStep is 1 or less, second falls back to
        // lowerIndex.
        int second = allStep > 1 ? platformStep - 1 + allStep / 4 : lowerIndex;
        float second1 = (allStep * 1f / 4f);
        float second2 = second1 - (int)second1;
        int third = allStep;
        int third1 = allStep / 2 - second;
        // third2 is 1 only when allStep/4 has a fractional part strictly between 0 and 0.5. For
        // example, allStep 5 gives 0.25 and so 1, while allStep 6 gives 0.5 and so 0. With allStep
        // 6, third1 is 3 - 6 = -3 and third3 is 6 - (-3 + 0) = 9.
        int third2 = ((second2 > 0f && second2 < 0.5f) ? 1 : 0);
        int third3 = third - (third1 + third2);
        for (int i = 0; i < AllTopPolysPoints.Count; i++)
        {
            List<Vector3> Item = AllTopPolysPoints[i];
            // Steps inside the landing span get no regular posts here.
            if (i < lowerIndex || i >= higherIndex)
            {
                //只判断前后多边形
                Vector3 LineDir = (Item[0] - Item[1]).normalized;
                // Rotating the edge direction by -90 degrees about up gives the side normal. The
                // right side reuses it negated on edge 3 to 2.
                Vector3 Vertical = Quaternion.AngleAxis(-90, Vector3.up) * LineDir;
                Vector3 LPoint = FindRailPoint(Item[0], Item[1], Vertical, stepWidth, stepLength * 0.1f);//取到左边扶手点
                Vertical = -Vertical;
                Vector3 RPoint = FindRailPoint(Item[3], Item[2], Vertical, stepWidth, stepLength * 0.1f);//取到右边扶手点
                Vector2[] leftPoints = new Vector2[]
                {
                    CGMath.Vector3ToVector2(Item[0]),
                    CGMath.Vector3ToVector2(Item[1])
                };
                // The last argument is true when the edge does not touch a wall, because
                // PasteWall's result is negated. The third argument is false for the left post and
                // true for the right.
                SetHandrailPillar(LPoint, RPoint, false, !PasteWall(stairRoom, leftPoints));
                Vector2[] rightPoints = new Vector2[]
                {
                    CGMath.Vector3ToVector2(Item[3]),
                    CGMath.Vector3ToVector2(Item[2])
                };
                SetHandrailPillar(RPoint, LPoint, true, !PasteWall(stairRoom, rightPoints));
                // platformStep - 2 equals lowerIndex - 1, the last flight step before the landing,
                // so the turn posts are added exactly once.
                if (i == platformStep - 2)
                {
                    // The else branch below runs when this flag is true or when the landing has
                    // only one step.
                    bool isNarrow = stairWidth > stepLength * 2;
                    //转折处点重新求值（2和3角的左右扶手点）将之取代
                    LineDir = Item[1] - Item[0];
                    // LineScale is a tenth of stepLength. For example, 0.3 gives 0.03, unless
                    // Item[0] and Item[1] coincide, in which case it is 0.
                    LineDir = LineDir.normalized * stepLength * 0.1f;
                    float LineScale = LineDir.magnitude;
                    LineDir = Item[1] - Item[0];
                    Vector3 Direction1 = LineDir.normalized;
                    LineDir = Item[2] - Item[3];
                    Vector3 Direction3 = LineDir.normalized;
                    LineDir = Item[1] - Item[2];
                    Vector3 Direction2 = LineDir.normalized;
                    // For a right turn, the roles of the two side edges and the cross direction
                    // are swapped.
                    if (!isLeft)
                    {
                        LineDir = Item[2] - Item[3];
                        Direction1 = LineDir.normalized;
                        LineDir = Item[1] - Item[0];
                        Direction3 = LineDir.normalized;
                        LineDir = Item[2] - Item[1];
                        Direction2 = LineDir.normalized;
                    }

                    //扶手冗余的宽度
                    Vector3 startPoint = isLeft ? Item[2] : Item[1];
                    // From the outer corner, the outline runs one step length along Direction3 to
                    // MovePoint, then the stairway width along Direction2 to EndPoint.
                    // redundancy1Point is the width step taken straight from startPoint.
                    Vector3 MovePoint = startPoint + stepLength * Direction3;
                    Vector3 EndPoint = MovePoint + stairWidth * Direction2;
                    Vector3 redundancy1Point = startPoint + stairWidth * Direction2;

                    //扶手墙面检查结果
                    bool L1Paste = !PasteWall(stairRoom, new Vector2[] { CGMath.Vector3ToVector2(startPoint) });
                    bool M1Paste = !PasteWall(stairRoom, new Vector2[] { CGMath.Vector3ToVector2(MovePoint) });
                    bool L2Paste = !PasteWall(stairRoom, new Vector2[] { CGMath.Vector3ToVector2(EndPoint) });
                    bool R2Paste = !PasteWall(stairRoom, new Vector2[] { CGMath.Vector3ToVector2(redundancy1Point) });

                    Vector3 newLPoint = LPoint + stepWidth * Direction1;
                    Vector3 newRPoint = RPoint + stepWidth * Direction3;
                    if (!isLeft)
                    {
                        newLPoint = RPoint + stepWidth * Direction1;
                        newRPoint = LPoint + stepWidth * Direction3;
                    }
                    Vector3 redundancy1Point2 = newRPoint + (stepLength - stepWidth) * Direction3;//扶手连接处冗余点
                    Vector3 redundancy2Point = redundancy1Point2 + (stairWidth - LineScale * 2) * Direction2;//楼梯一侧扶手上点
                    Vector3 redundancy3Point = newRPoint + (stairWidth - LineScale * 2) * Direction2;
                    //找到扶手角上的点的高度
                    float height1 = AllTopPolysPoints[lowerIndex][0].y;
                    float height2 = AllTopPolysPoints[second][0].y;
                    // With a single landing step, the inner corner post takes height2.
                    float height3 = platformStepnum > 1 ? AllTopPolysPoints[platformStep + allStep / 2 - 2][0].y : height2;
                    float height4 = AllTopPolysPoints[third3][0].y;
                    float height5 = AllTopPolysPoints[higherIndex - 1][0].y;

                    newLPoint = new Vector3(newLPoint.x, height3, newLPoint.z);
                    Vector3 isLeftVector = Quaternion.AngleAxis(90, Vector3.up) * Direction1 * LineScale;
                    Vector3 OutPoint1 = newLPoint;
                    float lineLength = stairWidth - stepLength * 2;
                    // newLPoint1 is the second inner corner point. It lies one lineLength along
                    // the cross direction from newLPoint, shifted sideways by twice LineScale,
                    // with the sign set by the turn side.
                    Vector3 newLPoint1 = OutPoint1 + lineLength * (redundancy3Point - newRPoint).normalized + (isLeft ? -1 : 1) * isLeftVector * 2;
                    newRPoint = new Vector3(newRPoint.x, height1, newRPoint.z);
                    redundancy1Point2 = new Vector3(redundancy1Point2.x, height2, redundancy1Point2.z);
                    redundancy2Point = new Vector3(redundancy2Point.x, height4, redundancy2Point.z);
                    redundancy3Point = new Vector3(redundancy3Point.x, height5, redundancy3Point.z);
                    startPoint = new Vector3(startPoint.x, height1, startPoint.z);
                    MovePoint = new Vector3(MovePoint.x, height2, MovePoint.z);
                    EndPoint = new Vector3(EndPoint.x, height4, EndPoint.z);
                    redundancy1Point = new Vector3(redundancy1Point.x, height5, redundancy1Point.z);


                    // Every turn post below receives this midpoint of newRPoint and
                    // redundancy2Point as its second argument.
                    Vector3 angleCenter = (newRPoint + redundancy2Point) / 2;
                    HandrailPillarInfo turnPillarInfo = null;
                    turnPillarInfo = SetHandrailPillar(newLPoint, angleCenter, !isLeft, true);//找到转折角柱子信息
                    // Both branches mark the inner post as connercenter. The else branch also adds
                    // a second inner post at newLPoint1 and corner-link posts between the two
                    // inner posts over steps second to third3.
                    if (!isNarrow && platformStepnum > 1)//判断楼梯过于狭窄只需要一个拐角方柱，不再需要拐角斜柱
                    {
                        turnPillarInfo.NowPillarType = HandrailPillarInfo.PillarType.connercenter;
                    }
                    else//需要一个拐角1方2斜三根支撑
                    {
                        turnPillarInfo.NowPillarType = HandrailPillarInfo.PillarType.connercenter;
                        newLPoint1 = new Vector3(newLPoint1.x, height4, newLPoint1.z);
                        SetCornerLinkPillar(newLPoint1, newLPoint, angleCenter, stepWidth, !isLeft, new int[] { second, third3 });
                        turnPillarInfo = SetHandrailPillar(newLPoint1, angleCenter, !isLeft, true);
                        turnPillarInfo.NowPillarType = HandrailPillarInfo.PillarType.connercenter;
                    }
                    //扶手连接处冗余处扶手点
                    Vector3 tempConPoint1 = CGMath.ProjectPointToLine(startPoint, startPoint - MovePoint, newRPoint);//角度投影，垂直点投影处理
                    turnPillarInfo = SetHandrailPillar(L1Paste ? newRPoint : tempConPoint1, angleCenter, isLeft, L1Paste);
                    turnPillarInfo.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
                    // Corner-link posts between two consecutive outer points are added only when
                    // at least one of them is off the wall. The index pair gives the step range
                    // whose heights they follow.
                    if (L1Paste || M1Paste)
                    {
                        SetCornerLinkPillar(newRPoint, redundancy1Point2, angleCenter, stepWidth, isLeft, new int[] { lowerIndex, second });
                    }

                    // The projection line runs toward startPoint or EndPoint, depending on whether
                    // EndPoint touches a wall.
                    Vector3 tempConPoint2 = CGMath.ProjectPointToLine(MovePoint, MovePoint - (L2Paste ? startPoint : EndPoint), redundancy1Point2);//角度投影，垂直点投影处理
                    turnPillarInfo = SetHandrailPillar(M1Paste ? redundancy1Point2 : tempConPoint2, angleCenter, isLeft, M1Paste);
                    turnPillarInfo.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
                    if (M1Paste || L2Paste)
                    {
                        SetCornerLinkPillar(redundancy2Point, redundancy1Point2, angleCenter, stepWidth, isLeft, new int[] { second, third3 });
                    }

                    Vector3 tempConPoint3 = CGMath.ProjectPointToLine(EndPoint, EndPoint - (R2Paste ? MovePoint : redundancy1Point), redundancy2Point);//角度投影，垂直点投影处理
                    turnPillarInfo = SetHandrailPillar(L2Paste ? redundancy2Point : tempConPoint3, angleCenter, isLeft, L2Paste);
                    turnPillarInfo.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
                    if (L2Paste || R2Paste)
                    {
                        SetCornerLinkPillar(redundancy3Point, redundancy2Point, angleCenter, stepWidth, isLeft, new int[] { third3, higherIndex });
                    }

                    Vector3 tempConPoint4 = CGMath.ProjectPointToLine(redundancy1Point, redundancy1Point - EndPoint, redundancy3Point);//角度投影，垂直点投影处理
                    turnPillarInfo = SetHandrailPillar(R2Paste ? redundancy3Point : tempConPoint4, angleCenter, isLeft, R2Paste);
                    turnPillarInfo.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
                }
            }
        }
        // The rail is built only after every regular and turn post has been collected.
        BulidHandrail();
    }

    /// <summary>
    /// Needs a lower-stair overlap and a first post on both sides. LinkStair supplies the target
    /// posts. A midpoint post, one step height below the upper right post, and then the target are
    /// inserted after each side's first post.
    /// </summary>
    public override void LinkNextStair()
    {
        if(HoleLinkLowerStairOverlap == null)
        {
            return;
        }
        StairBase handrailStair = m_HandrailInfo.GetHandrailStair();
        HandrailPillarInfo upperRight = null;
        HandrailPillarInfo upperLeft = null;
        if(RHandrailPos.Count > 0)
        {
            upperRight = RHandrailPos[0];
        }
        if(LHandrailPos.Count > 0)
        {
            upperLeft = LHandrailPos[0];
        }
        // LinkStair and the posts below read both sides, so each list needs a post.
        if(upperRight == null || upperLeft == null)
        {
            return;
        }
        // For example, an upper post at y 1.2 with a step height of 0.18 puts both midpoint posts
        // at 1.02.
        float height = upperRight.HandrailPos.y - handrailStair.GetStepHeight();
        List<HandrailPillarInfo> addrRightPillars = new List<HandrailPillarInfo>();
        List<HandrailPillarInfo> addrLeftPillars = new List<HandrailPillarInfo>();
        HandrailPillarInfo targetR = null;
        HandrailPillarInfo targetL = null;
        LinkStair(ref upperRight, ref upperLeft, out targetR, out targetL);
        Vector3 tempConPoint = (targetR.HandrailPos + upperRight.HandrailPos) / 2;
        HandrailPillarInfo firstMiddle = new HandrailPillarInfo(new Vector3(tempConPoint.x, height, tempConPoint.z));
        // Each midpoint post copies the wall flag of the upper post on its own side.
        firstMiddle.PasteWallOrDiscard = upperRight.PasteWallOrDiscard;
        addrRightPillars.Add(firstMiddle);
        tempConPoint = (targetL.HandrailPos + upperLeft.HandrailPos) / 2;
        firstMiddle = new HandrailPillarInfo(new Vector3(tempConPoint.x, height, tempConPoint.z));
        firstMiddle.PasteWallOrDiscard = upperLeft.PasteWallOrDiscard;
        addrLeftPillars.Add(firstMiddle);
        if (targetR != null)
        {
            addrRightPillars.Add(targetR);
        }
        if (targetL != null)
        {
            addrLeftPillars.Add(targetL);
        }
        // Inserting at index 1 keeps the original first post first, so each list becomes first,
        // midpoint, target and then the rest.
        RHandrailPos.InsertRange(1, addrRightPillars);
        LHandrailPos.InsertRange(1, addrLeftPillars);
    }

    public override List<HandrailPillarInfo> GetLinkHoleInfo(HandrailPillar upperStairRight, HandrailPillar upperStairLeft)
    {
        // Returns null unless both upper posts exist and the upper-stair overlap has exactly four
        // entries.
        if(upperStairRight == null || upperStairLeft == null ||
            HoleLinkUpperStairOverlap == null || HoleLinkUpperStairOverlap.Count != 4)
        {
            return null;
        }
        HandrailPillarInfo upperRight = upperStairRight.m_Info;
        HandrailPillarInfo upperLeft = upperStairLeft.m_Info;
        // The single post sits 0.24 step lengths from the upper right post, along the
        // left-to-right direction. For example, a step length of 0.3 gives an offset of 0.072.
        Vector3 IdealWidths = (upperRight.HandrailPos - upperLeft.HandrailPos).normalized;
        List<HandrailPillarInfo> addrAmendPillars = new List<HandrailPillarInfo>();
        HandrailPillarInfo middlePillar = new HandrailPillarInfo(upperRight.HandrailPos
            + m_HandrailInfo.GetStepLength() * 0.24f * IdealWidths);
        addrAmendPillars.Add(middlePillar);
        return addrAmendPillars;
    }
}
