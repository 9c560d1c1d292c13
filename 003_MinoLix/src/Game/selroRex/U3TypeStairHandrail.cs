/*
 * Builds the handrail for a U3TypeStair that has two turning platforms. GenerateRail reads the
 * platform indices, step counts and step sizes from the stair, then walks AllTopPolysPoints. It
 * places a pillar pair on two opposite edges of each ordinary step and skips the platform steps.
 * On the step just before each platform it calls SetU3Corner, which adds the turn pillars at
 * heights taken from the platform's start, middle and end polygons. BulidHandrail runs once, after
 * all of these pillars have been added.
 */
using System.Collections.Generic;
using MinoLix.Core.IO;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Stair;
using UnityEngine;
namespace MinoLix.Game.selroRex
{
    public class U3TypeStairHandrail : StairHandrail
    {

        /// <summary>
        /// GenerateRail fills these on each rebuild, and SetU3Corner reads them without refreshing
        /// them.
        /// </summary>
        int FirstPlatIndex;
        int FirstRotateNum;
        int NumSteps;
        int SecondPlatIndex;
        int SecondRotateNum;
        float StepLength;
        float StepWidth;
        bool TurnBack;

        public override void GenerateRail(StairBase mystair, StairBrush brush)
        {
            base.GenerateRail(mystair, brush);
            // When the base call leaves NeedRecreate false, nothing below runs and the cached
            // fields keep their earlier values.
            if (!NeedRecreate)
            {
                return;
            }
            InitHandrail(mystair, brush);
            var room = m_HandrailInfo.GetStairRoom();
            U3TypeStair T3Stair = m_HandrailInfo.GetHandrailStair() as U3TypeStair;
            // A stair of any other type makes the cast null, so the build logs an error and stops
            // before it adds any pillar.
            if (T3Stair == null)
            {
                StaticLogger.Error("Start Bulid But Not Find U3TypeStair");
                return;
            }
            FirstRotateNum = T3Stair.GetPlatformStepNum();               //第一个平台踩步数
            FirstPlatIndex = T3Stair.GetPlatformStep();               //第一个平台的踩步index
            TurnBack = T3Stair.GetIsTurnLeft();                        //右旋还是左旋
            SecondRotateNum = T3Stair.GetSecondPlatformStepNum();               //第二个平台踩步数
            SecondPlatIndex = T3Stair.GetSecondPlatformStep();               //第二个平台的踩步index

            NumSteps = T3Stair.GetStepNum();                  //总踩步数
            StepLength = T3Stair.GetStepWidth();                  //踩步宽
            StepWidth = T3Stair.GetStepLength();                  //踩步长
            int StairStart = FirstPlatIndex - 1;      //楼梯开始的索引
            // Example: FirstPlatIndex 5, FirstRotateNum 3, NumSteps 12 and 12 top polygons give
            // StairStart 4, FPStepEnd 12-(12-6)=6 and FPStepMiddle 4+1=5; with a count of 1 or
            // less, all three are StairStart.
            int FPStepEnd = FirstRotateNum > 1 ? AllTopPolysPoints.Count - (NumSteps - (FirstPlatIndex + FirstRotateNum - 2)) : StairStart;      //平台1结束的索引
            int FPStepMiddle = FirstRotateNum > 1 ? (FirstPlatIndex - 1) + FirstRotateNum / 2 : StairStart;      //平台1中间的索引

            int SecondStairStart = SecondPlatIndex - 1;      //楼梯开始的索引
            int SPStepEnd = SecondRotateNum > 1 ? AllTopPolysPoints.Count - (NumSteps - (SecondPlatIndex + SecondRotateNum - 2)) : SecondStairStart;      //平台2结束的索引
            int SPStepMiddle = SecondRotateNum > 1 ? (SecondPlatIndex - 1) + SecondRotateNum / 2 : SecondStairStart;      //平台2中间的索引
            for (int i = 0; i < AllTopPolysPoints.Count; i++)
            {
                var stepPoints = AllTopPolysPoints [ i ];
                // Only steps outside both half-open platform ranges are built; in the example,
                // polygons 4, 5 and 6 are skipped.
                if (i < FirstPlatIndex - 1 || i >= (FirstPlatIndex - 1 + FirstRotateNum))
                {
                    if(i >= SecondPlatIndex - 1 && i < SecondPlatIndex - 1 + SecondRotateNum)
                    {
                        continue;
                    }

                    // The 1→0 edge direction, turned -90° about up, is passed to FindRailPoint for
                    // edge 0-1, and its negation is passed for the opposite edge 3-2.
                    Vector3 dir1 = (stepPoints [ 0 ] - stepPoints [ 1 ]).normalized;
                    dir1 = Quaternion.AngleAxis(-90, Vector3.up) * dir1;
                    Vector3 window1 = FindRailPoint(stepPoints[0], stepPoints[1], dir1, StepLength, StepWidth * 0.1f);
                    dir1 = -dir1;
                    Vector3 window2 = FindRailPoint(stepPoints[3], stepPoints[2], dir1, StepLength, StepWidth * 0.1f);
                    

                    Vector2 [ ] points1 = new Vector2 [ 2 ] { stepPoints [ 0 ].Vector3ToVector2 ( ), stepPoints [ 1 ].Vector3ToVector2 ( ) };
                    // Each side gets one pillar aimed at the other side's point; the last argument
                    // is the negated PasteWall result for that edge against the stair room.
                    SetHandrailPillar ( window1, window2, false, !PasteWall ( room, points1 ) );
                    Vector2 [ ] points2 = new Vector2 [ 2 ] { stepPoints [ 3 ].Vector3ToVector2 ( ), stepPoints [ 2 ].Vector3ToVector2 ( ) };
                    SetHandrailPillar ( window2, window1, true, !PasteWall ( room, points2 ) );
                    // The step just before a platform (polygon 3 in the example) also anchors the
                    // corner; if both platform indices are equal, only the first branch runs.
                    if (i == FirstPlatIndex - 2)
                    {
                        SetU3Corner(stepPoints, window1, window2, StairStart, FPStepEnd, FPStepMiddle);
                    }
                    else if(i == SecondPlatIndex - 2)
                    {
                        SetU3Corner(stepPoints, window1, window2, SecondStairStart, SPStepEnd, SPStepMiddle);
                    }
                }
                
            }
            BulidHandrail();

        }
        /// <summary>
        /// Adds the turn pillars for one platform from the four corners of the step before it.
        /// Three probe points are each tested with PasteWall. Where the negated result is true, the
        /// pillar uses the computed turn position; otherwise it uses a CGMath.ProjectPointToLine
        /// result, and corner link pillars join the neighbouring turn positions. start, end and
        /// midlle must be valid AllTopPolysPoints indices.
        /// </summary>
        void SetU3Corner(List<Vector3> points, Vector3 center1, Vector3 center2,int start,int end,int midlle)
        {
            if (points.Count != 4)
            {
                return;
            }
            var room = m_HandrailInfo.GetStairRoom();
            Vector3 halfStepWidth      = ( points [ 1 ] - points [ 0 ] ).normalized * StepWidth * 0.1f;
            float halfStepWidthf       = halfStepWidth.magnitude;
            Vector3 dirFirst            = ( points [ 1 ] - points [ 0 ] ).normalized;
            Vector3 dirSecond           = ( points [ 2 ] - points [ 3 ] ).normalized;
            Vector3 dirSecondLeft       = ( points [ 2 ] - points [ 3 ] ).normalized;       
            Vector3 dirThird            = ( points [ 1 ] - points [ 2 ] ).normalized;
            // With TurnBack set, dirSecondLeft follows 3→2 and dirThird follows 2→1; otherwise
            // they follow 0→1 and 1→2.
            if (!TurnBack)
            {
                dirSecondLeft = (points[1] - points[0]).normalized;
                dirThird      = (points[2] - points[1]).normalized;
            }
            Vector3 point1              = (TurnBack ? points[2] : points[1])  - (StepLength * dirSecond);
            Vector3 point2              = point1 + StepWidth * dirSecondLeft;
            Vector3 point3              = point2 + StepWidth * dirThird;
            bool paste1                 = !PasteWall ( room, new Vector2 [ ] { point1.Vector3ToVector2 ( ) } );
            bool paste2                 = !PasteWall ( room, new Vector2 [ ] { point2.Vector3ToVector2 ( ) } );
            bool paste3                 = !PasteWall ( room, new Vector2 [ ] { point3.Vector3ToVector2 ( ) } );
            // Example: StepLength 1 and StepWidth 2 give a halfStepWidthf of 0.2 and an offset of
            // 1-(0.5-0.2)*0.5=0.85 along dirFirst; without TurnBack the two centers swap roles.
            Vector3 posStart            = center1 + (StepLength - (StepLength * 0.5f - halfStepWidthf) * 0.5f) * dirFirst;
            Vector3 posEnd              = center2 + ( StepLength ) * dirSecond;
            if (!TurnBack)
            {
                posStart                    = center2 + (StepLength - (StepLength * 0.5f - halfStepWidthf) * 0.5f) * dirFirst;
                posEnd                      = center1 + ( StepLength ) * dirSecond;
            }
            Vector3 posEndNextL         = posEnd + (StepWidth- StepLength) * dirSecondLeft;
            Vector3 posEndNextF         = posEndNextL + (StepWidth - StepLength) * dirThird;
            // Each position keeps its computed x and z but takes its y from corner 0 of the start,
            // middle or end polygon.
            float startH                = AllTopPolysPoints [ start ] [ 0 ].y;
            float middleH               = AllTopPolysPoints [ midlle ] [ 0 ].y;
            float endH                  = AllTopPolysPoints [ end ] [ 0 ].y;
            posStart                    = new Vector3 ( posStart.x, middleH, posStart.z );
            posEnd                      = new Vector3 ( posEnd.x, startH, posEnd.z );
            posEndNextL                  = new Vector3 ( posEndNextL.x, middleH, posEndNextL.z );
            posEndNextF                  = new Vector3 ( posEndNextF.x, endH, posEndNextF.z );
            point1                      = new Vector3 ( point1.x, startH, point1.z );
            point2                      = new Vector3 ( point2.x, middleH, point2.z );
            point3                      = new Vector3 ( point3.x, endH, point3.z );
            Vector3 middleMainCenter = (posStart + posEndNextL) / 2;
            HandrailPillarInfo pillarInfoMiddle = null;
            // The step count is chosen by comparing start with the first platform's start index. A
            // count other than 1 makes the middle and F pillars connercenter, otherwise
            // mainpillar. SatirHandrailLinkInfo lowers both types by diff.
            bool connerCenter = (start == FirstPlatIndex - 1 ? FirstRotateNum : SecondRotateNum) != 1;
            // Every corner pillar is aimed at middleMainCenter, the midpoint of posStart and
            // posEndNextL.
            pillarInfoMiddle = SetHandrailPillar(posStart, middleMainCenter, !TurnBack, true);
            if (connerCenter)
            {
                pillarInfoMiddle.NowPillarType = HandrailPillarInfo.PillarType.connercenter;

            }
            else
            {
                pillarInfoMiddle.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
            }
            Vector3 pointpos            = CGMath.ProjectPointToLine(point1, point1 - point2, posEnd);
            // If paste1 is set, posEnd is used; otherwise the projection built from point1, the
            // point1-point2 direction and posEnd is used. paste1 itself is passed on as the last
            // argument.
            HandrailPillarInfo pillarInfoLeft = SetHandrailPillar(paste1? posEnd : pointpos, middleMainCenter, TurnBack, paste1);
            pillarInfoLeft.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
            // A corner link pillar between posEnd and posEndNextL, covering polygons start to
            // midlle, is added when either neighbouring probe flag is set; the one further down
            // covers midlle to end.
            if (paste1 || paste2)
            {
                SetCornerLinkPillar(posEnd, posEndNextL , middleMainCenter, StepLength, TurnBack, new int [ 2 ] { start, midlle}) ;
            }
            // The projection direction for the F pillar runs from point1 to point2 when paste3 is
            // set, and from point3 to point2 otherwise.
            Vector3 pointpos1           = CGMath.ProjectPointToLine(point2, point2 - (paste3 ? point1 : point3), posEndNextL);
            HandrailPillarInfo pillarInfoF = SetHandrailPillar(paste2 ? posEndNextL : pointpos1, middleMainCenter, TurnBack, paste2);
            if (connerCenter)
            {
                pillarInfoF.NowPillarType = HandrailPillarInfo.PillarType.connercenter;
            }
            else
            {
                pillarInfoF.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
            }
            if (paste2 || paste3) {
                SetCornerLinkPillar(posEndNextF, posEndNextL, middleMainCenter, StepLength, TurnBack, new int[] { midlle, end });
            }
            Vector3 pointpos2           = CGMath.ProjectPointToLine(point2, point2 - point3, posEndNextF);
            HandrailPillarInfo pillarInfoR = SetHandrailPillar(paste3 ? posEndNextF : pointpos2, middleMainCenter, TurnBack, paste3);
            pillarInfoR.NowPillarType = HandrailPillarInfo.PillarType.mainpillar;
        }
        
        /// <summary>
        /// Returns null unless both pillars exist and HoleLinkUpperStairOverlap holds exactly four
        /// entries. Otherwise it returns one pillar 0.24 step lengths beyond the right pillar,
        /// along the left-to-right direction. Example: right (2,0,0), left (0,0,0) and a step
        /// length of 1 give (2.24,0,0).
        /// </summary>
        public override List<HandrailPillarInfo> GetLinkHoleInfo ( HandrailPillar upperStairRight, HandrailPillar upperStairLeft )
        {
            if (upperStairRight == null || upperStairLeft == null || HoleLinkUpperStairOverlap == null || HoleLinkUpperStairOverlap .Count != 4)
            {
                return null;
            }
            HandrailPillarInfo o1 = upperStairRight.m_Info;
            HandrailPillarInfo o2 = upperStairLeft.m_Info;
            Vector3 dir = (o1.HandrailPos - o2.HandrailPos).normalized;
            List<HandrailPillarInfo> res = new List<HandrailPillarInfo>();
            HandrailPillarInfo pillarInfo1 = new HandrailPillarInfo(o1.HandrailPos + m_HandrailInfo.GetStepLength() * 0.24f * dir);
            res.Add(pillarInfo1);
            return res;
        }
    }

}
