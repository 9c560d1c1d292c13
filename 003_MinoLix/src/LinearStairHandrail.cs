/*
 * Builds the handrail for a straight stair by placing a pair of pillars on each top polygon and
 * then assembling the rail. GenerateRail runs the base step and stops early when no rebuild is
 * needed. Otherwise it reinitialises the handrail info and walks AllTopPolysPoints, testing both
 * side edges of each polygon against the room's walls and computing an offset point for each side.
 * It registers the left and right pillars for every polygon and only then calls BulidHandrail.
 * GetLinkHoleInfo supplies two pillar positions derived from the upper stair's pillars.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix;
using MinoLix.Core.IO;
using MinoLix.Game.Stair;

public class LinearStairHandrail : MinoLix.Game.selroRex.StairHandrail
{
    public override void GenerateRail(StairBase mystair, MinoLix.Game.selroRex.StairBrush brush)
    {
        base.GenerateRail(mystair, brush);
        // NeedRecreate is read after base.GenerateRail, so the base call decides whether this
        // rebuild goes ahead.
        if (!NeedRecreate)
        {
            return;
        }
        InitHandrail(mystair, brush);

        MinoLix.Game.HouseManager.Room room = m_HandrailInfo.GetStairRoom();
        // A stair that is not a LinearStair is logged and abandoned before any pillar is
        // registered.
        LinearStair stair = m_HandrailInfo.GetHandrailStair() as LinearStair;
        if (stair == null)
        {
            StaticLogger.Error("Start Bulid But Not Find LinearStair");
            return;
        }

        int platformStep = stair.GetPlatformStep();
        float stepWidth = stair.GetStepWidth();
        float stepLength = stair.GetStepLength();
        // The platform is taken as twice a step wide, so the platform offset below reduces to
        // stepLength + stepWidth.
        float platformWidth = stepWidth * 2f;

        for (int i = 0; i < AllTopPolysPoints.Count; i++)
        {
            List<Vector3> points = AllTopPolysPoints[i];
            // Points 0→1 form the left edge and 3→2 the right edge, flattened to 2D. Each free
            // flag is the negation of PasteWall for that edge and is passed on to
            // SetHandrailPillar.
            Vector2[] leftEdge = new Vector2[] { CGMath.Vector3ToVector2(points[0]), CGMath.Vector3ToVector2(points[1]) };
            Vector2[] rightEdge = new Vector2[] { CGMath.Vector3ToVector2(points[3]), CGMath.Vector3ToVector2(points[2]) };
            bool leftFree = !PasteWall(room, leftEdge);
            bool rightFree = !PasteWall(room, rightEdge);

            //平台处的扶手需要额外偏移
            float distance = stepWidth;
            // Only the polygon at index platformStep - 1 gets the larger offset, and only when
            // platformStep > 1. For example, stepWidth 1 and stepLength 0.3 give 0.3 + (2 - 1) =
            // 1.3 instead of 1.
            if (platformStep > 1 && i == platformStep - 1)
            {
                distance = stepLength + (platformWidth - stepWidth);
            }

            // The left edge direction is turned 90° about the up axis. The right side uses its
            // negation, so the two sides get mirrored perpendicular directions. Both FindRailPoint
            // calls pass a tenth of the step length as their last argument.
            Vector3 dir = (points[1] - points[0]).normalized;
            dir = Quaternion.AngleAxis(90f, Vector3.up) * dir;
            Vector3 leftPoint = FindRailPoint(points[0], points[1], dir, distance, stepLength * 0.1f);
            dir = -dir;
            Vector3 rightPoint = FindRailPoint(points[3], points[2], dir, distance, stepLength * 0.1f);
            // Each pillar is paired with the opposite side's point, and the bool marks the right
            // pillar (true) against the left.
            SetHandrailPillar(leftPoint, rightPoint, false, leftFree);
            SetHandrailPillar(rightPoint, leftPoint, true, rightFree);
        }

        BulidHandrail();
    }

    public override List<MinoLix.Game.HandrailPillarInfo> GetLinkHoleInfo(MinoLix.Game.HandrailPillar upperStairRight, MinoLix.Game.HandrailPillar upperStairLeft)
    {
        // Returns null unless both pillars exist and HoleLinkUpperStairOverlap holds exactly four
        // entries.
        if (upperStairRight == null || upperStairLeft == null || HoleLinkUpperStairOverlap == null || HoleLinkUpperStairOverlap.Count != 4)
        {
            return null;
        }

        MinoLix.Game.HandrailPillarInfo rightInfo = upperStairRight.m_Info;
        MinoLix.Game.HandrailPillarInfo leftInfo = upperStairLeft.m_Info;
        // The offset is 24% of the step length; a step length of 0.25 gives 0.06. The right point
        // moves along left→right and the left point along right→left, so the pair spreads apart.
        // The list always has two entries, right first.
        float offset = m_HandrailInfo.GetStepLength() * 0.24f;

        List<MinoLix.Game.HandrailPillarInfo> result = new List<MinoLix.Game.HandrailPillarInfo>();
        Vector3 dir = (rightInfo.HandrailPos - leftInfo.HandrailPos).normalized;
        result.Add(new MinoLix.Game.HandrailPillarInfo(rightInfo.HandrailPos + offset * dir));
        dir = (leftInfo.HandrailPos - rightInfo.HandrailPos).normalized;
        result.Add(new MinoLix.Game.HandrailPillarInfo(leftInfo.HandrailPos + offset * dir));
        return result;
    }
}
