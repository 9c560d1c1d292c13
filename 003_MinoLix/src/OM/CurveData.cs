/*
 * Holds the circular-arc geometry of a curved wall Segment: centre, radius, a control point on the
 * arc, the arc type and swept angle, and three cached point lists for the wall's two faces and
 * centre line, offset by half the owner's extent. The arc is set either from a control point
 * (UpdateCtrlPoint, using the circle through both ends and that point) or from an angle
 * (UpdateRadian). Both then recompute the arc type and rebuild the point lists last, since that
 * step reads CtrlPoint and Radius. Endpoints and extent are read from Owner on each call, and the
 * other methods answer side, intersection and on-arc queries from this state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MinoLix.UI;

namespace MinoLix.OM
{
    public class CurveData
    {
        public Segment Owner { get; private set; }
        public Vector2 CenterPoint { get; private set; } = Vector2.zero;
        public Vector2 CtrlPoint
        {
            get { return m_CtrlPoint; }
            private set { m_CtrlPoint = value; }
        }
        public float Radius { get; private set; }
        public ArcType ArcType { get; private set; } = ArcType.Semi;
        public float Radian { get; private set; } = Mathf.PI;
        /// <summary>
        /// Filled by UpdateCirclePoints with exactly three lists, indexed by casting CircleSide to
        /// int. Their radius offsets by index are minus half, zero and plus half the owner's
        /// extent.
        /// </summary>
        private List<List<Vector2>> CirclePoints { get; set; } = new List<List<Vector2>>();

        private Vector2 m_CtrlPoint = Vector2.zero;

        public CurveData(Segment owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Copies values and duplicates each point list so the two objects share no lists; Owner is
        /// kept as it was.
        /// </summary>
        public void CopyData(CurveData data)
        {
            CtrlPoint = data.CtrlPoint;
            CenterPoint = data.CenterPoint;
            Radius = data.Radius;
            ArcType = data.ArcType;
            Radian = data.Radian;
            CirclePoints.Clear();
            for(int i = 0; i < data.CirclePoints.Count; ++i)
            {
                CirclePoints.Add(new List<Vector2>(data.CirclePoints[i]));
            }
        }

        /// <summary>
        /// Maps the control point, the centre and every cached point through cbChange. Radius,
        /// ArcType and Radian are left unchanged, so they still match only if the mapping keeps
        /// distances.
        /// </summary>
        public void TurnOver(Func<Vector2, Vector2> cbChange)
        {
            CtrlPoint = cbChange(CtrlPoint);
            CenterPoint = cbChange(CenterPoint);
            foreach (List<Vector2> arcPoints in CirclePoints)
            {
                for (int i = 0; i < arcPoints.Count; ++i)
                    arcPoints[i] = cbChange(arcPoints[i]);
            }
        }

        /// <summary>
        /// Returns false and changes nothing when ctrl is collinear with the owner's ends. Example:
        /// ends (-1,0) and (1,0) with ctrl (0,1) give centre (0,0) and radius 1; the ends are
        /// opposite through the centre, so the arc becomes Semi with radian PI.
        /// </summary>
        public bool UpdateCtrlPoint(Vector2 ctrl)
        {
            Vector2 vStart = Owner.GetStart().GetVector();
            Vector2 vEnd = Owner.GetEnd().GetVector();

            if (CGMath.IsZeroFloat(CGMath.VectorCross(vStart - ctrl, vEnd - ctrl)))
            {
                return false;
            }

            CenterPoint = CGMath.CalculateTriangleOutCircleCenter(vStart, vEnd, ctrl);
            CtrlPoint = ctrl;
            Radius = (CtrlPoint - CenterPoint).magnitude;
            UpdateArcType();
            UpdateCirclePoints();
            return true;
        }

        /// <summary>
        /// Accepts angles strictly inside about (0.001, 2PI - 0.001). The chord normal is flipped
        /// for a semicircle when bReverse is set; for other arcs it is flipped when the current
        /// control point lies on the negative side, so the arc keeps its existing side.
        /// </summary>
        public bool UpdateRadian(float radian, bool bReverse = true)
        {
            if (radian < 1e-3f || radian > 2 * Mathf.PI - 1e-3f)
            {
                return false;
            }

            Vector2 vStart, vEnd;
            GetEndPoints(out vStart, out vEnd);

            float fLen = (vEnd - vStart).magnitude;
            Vector2 dirNormal = CGMath.VectorNormal(vEnd - vStart).normalized;
            if (ArcType.Semi == ArcType)
            {
                if (bReverse)
                    dirNormal *= -1f; // 翻转方向
            }
            else
            {
                bool bNeg = IsNegativeSide(vStart, vEnd);
                if (bNeg)
                    dirNormal *= -1f; // 翻转方向
            }

            // A half-turn puts the centre at the chord midpoint with a radius of half the chord.
            if (CGMath.FloatCompare(radian, Mathf.PI) == 0)
            {
                CenterPoint = (Owner.GetStart() + Owner.GetEnd()) * 0.5f;
                Radius = fLen * 0.5f;
            }
            else
            {
                // Minor arcs place the centre opposite the normal, while angles over PI are
                // mirrored to 2PI minus the angle with the centre on the normal side. The centre
                // lies tan(PI/2 - a/2) * L/2 from the midpoint, and the radius is that distance
                // over cos(a/2). With L = 2 and a = PI/2 the distance is 1 and the radius about
                // 1.414, so the control point ends about 0.414 past the chord. With a = 3PI/2 the
                // radius is the same and the control point is about 2.414 out.
                float fSymbol = -1f;
                if (radian > Mathf.PI + 1e-3f)
                {
                    radian = 2f * Mathf.PI - radian; // 如果弧度大于180度，控制点回转
                    fSymbol = 1f;  // 半径取反
                }

                float fCtrlRadian = (Mathf.PI * 0.5f - radian * 0.5f);
                float fCenterDis = Mathf.Tan(fCtrlRadian) * fLen * 0.5f;
                CenterPoint = (Owner.GetStart() + Owner.GetEnd()) * 0.5f + dirNormal * fCenterDis * fSymbol;
                Radius = fCenterDis / Mathf.Cos(radian * 0.5f);
            }

            // The control point is the point of the arc farthest from the chord along the chosen
            // normal.
            CtrlPoint = CenterPoint + dirNormal * Radius;
            UpdateArcType();
            UpdateCirclePoints();
            return true;
        }

        /// <summary>
        /// Moves the control point half the owner's extent along the centre-to-control direction,
        /// toward the centre for inner and away from it for outer.
        /// </summary>
        public void GetBothSidesCtrlPoints(out Vector2 inner, out Vector2 outer)
        {
            float fExt = Owner.GetExtent() * 0.5f;
            Vector2 offsetDir = (CtrlPoint - CenterPoint).normalized; // 偏移方向
            inner = CtrlPoint - offsetDir * fExt;
            outer = CtrlPoint + offsetDir * fExt;
        }

        /// <summary>
        /// Returns a copy, or an empty list while the three lists have not been built.
        /// </summary>
        public List<Vector2> GetCirclePoints (CircleSide side)
        {
            if (CirclePoints.Count != 3)
                return new List<Vector2>();

            int idx = (int)side;
            return new List<Vector2>(CirclePoints[idx]);
        }

        /// <summary>
        /// For the two face lists, the ends and the control point are pushed along their radial
        /// lines onto a circle of radius R minus or plus half the extent, e.g. 1.9 and 2.1 for R =
        /// 2 and extent 0.2. Each side's point count comes from CalculateNumSides for that side's
        /// ends.
        /// </summary>
        private void UpdateCirclePoints()
        {
            float wallExt = Owner.GetExtent() * 0.5f;
            float[] radius = new float[] { -wallExt, 0,  wallExt }; // 内外侧半径偏差

            CirclePoints.Clear();
            for(int i = 0; i < 3; ++i)
            {
                Vector2 start = Owner.GetStart().GetVector();
                Vector2 end = Owner.GetEnd().GetVector();
                Vector2 ctrl = CtrlPoint;
                if (CircleSide.Middle != (CircleSide)i)
                {
                    float circleRadius = Radius + radius[i];
                    // 半径偏差矫正
                    Vector2 offSet = (start - CenterPoint).normalized * circleRadius;
                    start = CenterPoint + offSet;
                    offSet = (end - CenterPoint).normalized * circleRadius;
                    end = CenterPoint + offSet;
                    offSet = (ctrl - CenterPoint).normalized * circleRadius;
                    ctrl = CenterPoint + offSet;
                }

                int nDot = CGMath.CalculateNumSides(start, end);
                List<Vector2> circlePoints = null;
                Vector2 dotStart = Vector2.zero;
                CGMath.CirclePartPoints(start, end, ctrl, nDot, ref circlePoints, ref dotStart);

                CirclePoints.Add(circlePoints);
            }
        }

        /// <summary>
        /// Ends nearly opposite through the centre (unit-vector dot below -0.9999) make a
        /// semicircle. Otherwise the arc is Minor when the centre and the control point lie on
        /// opposite sides of the chord, and Major when they lie on the same side. Example: chord
        /// (-1,0)-(1,0), centre (0,-1) and a control point above the chord give Minor with radian
        /// acos(0) = PI/2.
        /// </summary>
        private void UpdateArcType()
        {
            Vector2 vStart = Owner.GetStart().GetVector();
            Vector2 vEnd = Owner.GetEnd().GetVector();
            Vector2 dir = vEnd - vStart;
            float dot = Vector2.Dot((vStart - CenterPoint).normalized, (vEnd - CenterPoint).normalized);
            if (dot < -0.9999f)
            {
                ArcType = ArcType.Semi;
                Radian = Mathf.PI;
            }
            else
            {
                int flagCenter = CGMath.PointLineTest(vStart, dir, CenterPoint);
                int flagCtrl = CGMath.PointLineTest(vStart, dir, CtrlPoint);
                if (flagCenter != flagCtrl)
                {
                    ArcType = ArcType.Minor;
                    Radian = Mathf.Acos(dot);
                }
                else
                {
                    ArcType = ArcType.Major;
                    Radian = 2 * Mathf.PI - Mathf.Acos(dot);
                }
            }
        }

        public bool IsNegativeSide(Vector2 vStart, Vector2 vEnd)
        {
            return CGMath.PointLineTest(vStart, vEnd - vStart, CtrlPoint) < 0;
        }

        /// <summary>
        /// Intersects the whole circle with the given line, then keeps only points on the control
        /// point's side of the owner's chord or on the chord line, skipping points on the far side.
        /// A kept point counts when PointSegmentTest returns 1 for it against vStart-vEnd.
        /// </summary>
        public bool IsIntersectWith(Vector2 vStart, Vector2 vEnd)
        {
            List<Vector2> vInvertPoints;
            CGMath.LineCircleIntersection(vStart, vEnd, CenterPoint, Radius, out vInvertPoints);
            if (vInvertPoints.Count > 0)
            {
                Vector2 start = Owner.GetStart().GetVector();
                Vector2 dir = Owner.GetEnd().GetVector() - start;
                int flag = CGMath.PointLineTest(start, dir, CtrlPoint);
                for (int i = 0; i < vInvertPoints.Count; ++i)
                {
                    int flagPoint = CGMath.PointLineTest(start, dir, vInvertPoints[i]);
                    if(flagPoint == flag || flagPoint == 0)
                    {
                        int nFlag = CGMath.PointSegmentTest(vStart, vEnd, vInvertPoints[i]);
                        if (1 == nFlag)
                        {
                            return true;
                        }
                    }
                        
                }
            }
            return false;
        }

        /// <summary>
        /// An intersection point counts when it lies on the control-point side of both chords, or
        /// on one chord line while off the other. If the circles do not intersect, the test falls
        /// back to crossing the two chord segments. When the call reports an intersection but
        /// returns no points, the result is false.
        /// </summary>
        public bool IsIntersectWith(CurveData other)
        {
            List<Vector2> vInvertPoints;
            bool bHasIncert = CGMath.CircleCircleIntersection(CenterPoint, Radius, other.CenterPoint, other.Radius, out vInvertPoints);
            if (bHasIncert&&vInvertPoints.Count>0)
            {
                int nDir1 = CGMath.PointLineTest(Owner.GetStart().GetVector(), Owner.GetEnd() - Owner.GetStart(), CtrlPoint);
                int nDir2 = CGMath.PointLineTest(other.Owner.GetStart().GetVector(), other.Owner.GetEnd() - other.Owner.GetStart(), other.CtrlPoint);
                for (int i = 0; i < vInvertPoints.Count; ++i)
                {
                    int nFlag1 = CGMath.PointLineTest(Owner.GetStart().GetVector(), Owner.GetEnd() - Owner.GetStart(), vInvertPoints[i]);
                    int nFlag2 = CGMath.PointLineTest(other.Owner.GetStart().GetVector(), other.Owner.GetEnd() - other.Owner.GetStart(), vInvertPoints[i]);

                    if ((nFlag1 == nDir1&&nFlag2 == nDir2)||(nFlag1==0&&nFlag2!=0)|| (nFlag2 == 0 && nFlag1 != 0))
                        return true;
                }
            }
            else if(!bHasIncert)
            {
                Vector2 vIntersect = Vector2.zero;
                int nFlag = CGMath.LineLineIntersection(Owner.GetStart().GetVector(), Owner.GetDir(), other.Owner.GetStart().GetVector(), other.Owner.GetDir(), ref vIntersect);
                if(nFlag==0)
                {
                    nFlag = CGMath.PointSegmentTest(Owner.GetStart().GetVector(), Owner.GetEnd().GetVector(), vIntersect);
                    if (1 != nFlag)
                    {
                        return false;
                    }
                    nFlag = CGMath.PointSegmentTest(other.Owner.GetStart().GetVector(), other.Owner.GetEnd().GetVector(), vIntersect);
                    if (1 == nFlag)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Left compares against R minus half the extent and other faces against R plus it, using
        /// squared distances. With bOnArc, PointLineTest must also return 1 for the point against
        /// that face's chord, which GetTriangle orients toward the control point.
        /// </summary>
        public bool IsOnCurve(Vector2 point, CircleSide side = CircleSide.Middle, bool bOnArc = false)
        {
            float fTempRadius = 0f;
            if (CircleSide.Middle != side)
            {
                float fFlag = CircleSide.Left == side ? -1f : 1f;
                fTempRadius = Owner.GetExtent() * 0.5f * fFlag;
            }

            if (CGMath.FloatCompare(Mathf.Pow(Radius + fTempRadius, 2f), (point - CenterPoint).sqrMagnitude) != 0)
                return false;

            if (!bOnArc)
                return true;

            Vector2 vStart, vEnd, vCtrl;
            GetTriangle(out vStart, out vEnd, out vCtrl, side);
            int flag = CGMath.PointLineTest(vStart, vEnd - vStart, point);
            return 1 == flag; // 是否在有效弧段上
        }

        /// <summary>
        /// Swaps the ends so the control point is not on the negative side. For a face, it then
        /// pushes all three points radially by half the extent, inward for Left.
        /// </summary>
        public void GetTriangle(out Vector2 vStart, out Vector2 vEnd, out Vector2 vCtrl, CircleSide side = CircleSide.Middle)
        {
            vStart = Owner.GetStart().GetVector();
            vEnd = Owner.GetEnd().GetVector();
            vCtrl = CtrlPoint;

            if (IsNegativeSide(vStart, vEnd))
                CGMath.Swap(ref vStart, ref vEnd); // 保证cross为正

            float fFlag = CircleSide.Left == side ? -1f : 1f;
            if (CircleSide.Middle != side)
            {
                float fTempRadius = Owner.GetExtent() * 0.5f * fFlag;
                vStart = vStart + (vStart - CenterPoint).normalized * fTempRadius;
                vEnd = vEnd + (vEnd - CenterPoint).normalized * fTempRadius;
                vCtrl = vCtrl + (vCtrl - CenterPoint).normalized * fTempRadius;
            }
        }

        /// <summary>
        /// Swaps the ends when the chord's normal points against the owner's normal by more than a
        /// small tolerance, so the results follow the owner's orientation.
        /// </summary>
        public void GetEndPoints(out Vector2 vStart, out Vector2 vEnd)
        {
            vStart = Owner.GetStart().GetVector();
            vEnd = Owner.GetEnd().GetVector();
            if (Vector2.Dot(CGMath.VectorNormal(vEnd - vStart), Owner.GetNormal()) < -1e-4f)
            {
                CGMath.Swap(ref vStart, ref vEnd);
            }
        }
    }
}
