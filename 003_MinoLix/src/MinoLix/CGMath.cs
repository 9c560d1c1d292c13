using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    /// <summary>
    /// The program's geometry helper: zero and equality tests within a tolerance, vector
    /// conversions, projections and polygon tests on the floor plan (x, y in 2D; x, z in 3D).
    /// </summary>
    public static class CGMath
    {
        public const float ZeroTolerance = 0.0001f;

        /// <summary>
        /// Stands for "no point" where a position is returned or kept.
        /// </summary>
        public static readonly Vector2 INVALID_VECTOR2 = new Vector2(float.MaxValue, float.MaxValue);

        public static bool IsZeroFloat(this float f, float fTolerance = ZeroTolerance)
        {
            return Mathf.Abs(f) <= fTolerance;
        }

        public static bool IsZeroVector2(this Vector2 v, float fTolerance = ZeroTolerance)
        {
            return IsZeroFloat(v.x, fTolerance) && IsZeroFloat(v.y, fTolerance);
        }

        public static bool IsZeroVector(this Vector3 v, float fTolerance = ZeroTolerance)
        {
            return IsZeroFloat(v.x, fTolerance) && IsZeroFloat(v.y, fTolerance) && IsZeroFloat(v.z, fTolerance);
        }

        /// <summary>
        /// The left-hand unit normal: v turned a quarter counter-clockwise, (-y, x), of length 1
        /// (callers scale it by a thickness or width).
        /// </summary>
        public static Vector2 VectorNormal(Vector2 v)
        {
            return new Vector2(-v.y, v.x).normalized;
        }

        public static Vector3 Vector2ToVector3(this Vector2 v, float fHeight = 0f)
        {
            return new Vector3(v.x, fHeight, v.y);
        }

        public static Vector2 Vector3ToVector2(this Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }

        public static float VectorCross(this Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        /// <summary>
        /// 0 when a and b are within fTolerance of each other, else 1 when a is larger, -1 when smaller.
        /// </summary>
        public static int FloatCompare(float a, float b, float fTolerance = ZeroTolerance)
        {
            if (Mathf.Abs(a - b) <= fTolerance)
            {
                return 0;
            }
            return a > b ? 1 : -1;
        }

        public static bool IsSameVector(Vector2 a, Vector2 b, float fTolerance = ZeroTolerance)
        {
            return IsZeroVector2(a - b, fTolerance);
        }

        public static bool IsSameVector(Vector3 a, Vector3 b, float fTolerance = ZeroTolerance)
        {
            return IsZeroVector(a - b, fTolerance);
        }

        /// <summary>
        /// Whether the two directions are at right angles: the cosine between them is within fTolerance of 0.
        /// </summary>
        public static bool IsVertical(Vector2 a, Vector2 b, float fTolerance = 0.001f)
        {
            if (IsZeroVector2(a) || IsZeroVector2(b))
            {
                return false;
            }
            return Mathf.Abs(Vector2.Dot(a.normalized, b.normalized)) <= fTolerance;
        }

        /// <summary>
        /// Arc cosine in radians, with the argument clamped to [-1, 1] so rounding never gives NaN.
        /// </summary>
        public static float Acos(float f)
        {
            return Mathf.Acos(Mathf.Clamp(f, -1f, 1f));
        }

        /// <summary>
        /// An angle in degrees wrapped once into (-360, 360) and clamped to [fMin, fMax].
        /// </summary>
        public static float ClampAngle(float fAngle, float fMin, float fMax)
        {
            if (fAngle < -360f)
            {
                fAngle += 360f;
            }
            if (fAngle > 360f)
            {
                fAngle -= 360f;
            }
            return Mathf.Clamp(fAngle, fMin, fMax);
        }

        public static void NormalizeQuaternion(ref Quaternion q)
        {
            float fLen = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (fLen < ZeroTolerance)
            {
                q = Quaternion.identity;
                return;
            }
            q = new Quaternion(q.x / fLen, q.y / fLen, q.z / fLen, q.w / fLen);
        }

        /// <summary>
        /// v turned by fAngle degrees counter-clockwise about vCenter.
        /// </summary>
        public static Vector2 RotateVector2(Vector2 v, Vector2 vCenter, float fAngle)
        {
            float fRad = fAngle * Mathf.Deg2Rad;
            float fCos = Mathf.Cos(fRad);
            float fSin = Mathf.Sin(fRad);
            Vector2 d = v - vCenter;
            return vCenter + new Vector2(d.x * fCos - d.y * fSin, d.x * fSin + d.y * fCos);
        }

        public static List<Vector2> RotateVectors(IList<Vector2> points, Vector2 vCenter, float fAngle)
        {
            List<Vector2> result = new List<Vector2>(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                result.Add(RotateVector2(points[i], vCenter, fAngle));
            }
            return result;
        }

        /// <summary>
        /// The points' coordinates in axes turned fAngle degrees counter-clockwise (the points turned by -fAngle).
        /// </summary>
        public static List<Vector2> TransferOfAxis(IList<Vector2> points, float fAngle)
        {
            return RotateVectors(points, Vector2.zero, -fAngle);
        }

        public static Vector2 TransferOfAxis(Vector2 v, float fAngle)
        {
            return RotateVector2(v, Vector2.zero, -fAngle);
        }

        public static List<Vector2> Vector2Translate(IList<Vector2> points, Vector2 vOffset)
        {
            List<Vector2> result = new List<Vector2>(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                result.Add(points[i] + vOffset);
            }
            return result;
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// Which quadrant vPoint lies in around vOrigin (x right, y up); points on an axis go to
        /// the quadrant counter-clockwise after it.
        /// </summary>
        public static Quadrant GetPointQuadrantRelativeAnotherPoint(Vector2 vPoint, Vector2 vOrigin)
        {
            Vector2 d = vPoint - vOrigin;
            if (d.x > 0f && d.y >= 0f)
            {
                return Quadrant.First;
            }
            if (d.x <= 0f && d.y > 0f)
            {
                return Quadrant.Second;
            }
            if (d.x < 0f && d.y <= 0f)
            {
                return Quadrant.Third;
            }
            if (d.y < 0f)
            {
                return Quadrant.Fourth;
            }
            return Quadrant.First;
        }

        /// <summary>
        /// The foot of the perpendicular from vPoint on the line through vStart along vDir.
        /// </summary>
        public static Vector2 ProjectPointToLine(this Vector2 vStart, Vector2 vDir, Vector2 vPoint)
        {
            float fLen2 = vDir.sqrMagnitude;
            if (fLen2 < ZeroTolerance * ZeroTolerance)
            {
                return vStart;
            }
            return vStart + vDir * (Vector2.Dot(vPoint - vStart, vDir) / fLen2);
        }

        public static Vector3 ProjectPointToLine(this Vector3 vStart, Vector3 vDir, Vector3 vPoint)
        {
            float fLen2 = vDir.sqrMagnitude;
            if (fLen2 < ZeroTolerance * ZeroTolerance)
            {
                return vStart;
            }
            return vStart + vDir * (Vector3.Dot(vPoint - vStart, vDir) / fLen2);
        }

        public static float PointDistToLine(Vector2 vStart, Vector2 vDir, Vector2 vPoint)
        {
            return (vPoint - ProjectPointToLine(vStart, vDir, vPoint)).magnitude;
        }

        public static float PointDistToLine(Vector2 vStart, Vector2 vDir, Vector2 vPoint, ref Vector2 vProject)
        {
            vProject = ProjectPointToLine(vStart, vDir, vPoint);
            return (vPoint - vProject).magnitude;
        }

        /// <summary>
        /// The side of the line through vStart along vDir that vPoint lies on: 1 left
        /// (counter-clockwise), -1 right, 0 within fTolerance of the line.
        /// </summary>
        public static int PointLineTest(this Vector2 vStart, Vector2 vDir, Vector2 vPoint, float fTolerance = ZeroTolerance)
        {
            float fLen = vDir.magnitude;
            if (fLen < ZeroTolerance)
            {
                return 0;
            }
            float fDist = VectorCross(vDir, vPoint - vStart) / fLen;
            if (Mathf.Abs(fDist) <= fTolerance)
            {
                return 0;
            }
            return fDist > 0f ? 1 : -1;
        }

        /// <summary>
        /// Where a point of the segment's line lies along it: 1 between the ends, 0 within
        /// fTolerance of an end, -1 outside.
        /// </summary>
        public static int PointSegmentTest(Vector2 vStart, Vector2 vEnd, Vector2 vPoint, float fTolerance = ZeroTolerance)
        {
            Vector2 vDir = vEnd - vStart;
            float fLen = vDir.magnitude;
            if ((vPoint - vStart).magnitude <= fTolerance || (vPoint - vEnd).magnitude <= fTolerance)
            {
                return 0;
            }
            if (fLen < ZeroTolerance)
            {
                return -1;
            }
            float fAlong = Vector2.Dot(vPoint - vStart, vDir) / fLen;
            return fAlong > 0f && fAlong < fLen ? 1 : -1;
        }

        /// <summary>
        /// Projects vPoint on the segment's line into vProject and tells where it falls as
        /// PointSegmentTest does.
        /// </summary>
        public static int ProjectPointSegmentTest(Vector2 vStart, Vector2 vEnd, Vector2 vPoint, ref Vector2 vProject, float fTolerance = ZeroTolerance)
        {
            vProject = ProjectPointToLine(vStart, vEnd - vStart, vPoint);
            return PointSegmentTest(vStart, vEnd, vProject, fTolerance);
        }

        public static bool IsPointOnSegment(Vector2 vStart, Vector2 vEnd, Vector2 vPoint, float fTolerance = 0.001f)
        {
            return DistToSegment(vStart, vEnd, vPoint) <= fTolerance;
        }

        public static bool IsPointOnSegment(Vector3 vStart, Vector3 vEnd, Vector3 vPoint, float fTolerance = 0.001f)
        {
            Vector3 vDir = vEnd - vStart;
            float fLen2 = vDir.sqrMagnitude;
            float t = fLen2 < ZeroTolerance * ZeroTolerance ? 0f : Clamp01(Vector3.Dot(vPoint - vStart, vDir) / fLen2);
            return (vStart + vDir * t - vPoint).magnitude <= fTolerance;
        }

        /// <summary>
        /// On the segment when the two distances to its ends add up to its length within fTolerance.
        /// </summary>
        public static bool IsPointOnSegmentByDistance(Vector2 vStart, Vector2 vEnd, Vector2 vPoint, float fTolerance = 0.001f)
        {
            float fSum = (vPoint - vStart).magnitude + (vPoint - vEnd).magnitude;
            return fSum - (vEnd - vStart).magnitude <= fTolerance;
        }

        /// <summary>
        /// Whether both ends of b lie within fDistance of segment a.
        /// </summary>
        public static bool IsSegmentOnSegmentByDistance(Segment2D a, Segment2D b, float fDistance)
        {
            return DistToSegment(a.Start, a.End, b.Start) <= fDistance && DistToSegment(a.Start, a.End, b.End) <= fDistance;
        }

        /// <summary>
        /// Moves vPoint onto the segment, kept at least fMargin from either end (the middle when
        /// the segment is shorter than two margins).
        /// </summary>
        public static void ClampPointOnSegment(Vector2 vStart, Vector2 vEnd, float fMargin, ref Vector2 vPoint)
        {
            Vector2 vDir = vEnd - vStart;
            float fLen = vDir.magnitude;
            if (fLen < ZeroTolerance)
            {
                vPoint = vStart;
                return;
            }
            vDir /= fLen;
            float fAlong = Vector2.Dot(vPoint - vStart, vDir);
            fAlong = fLen < 2f * fMargin ? fLen * 0.5f : Mathf.Clamp(fAlong, fMargin, fLen - fMargin);
            vPoint = vStart + vDir * fAlong;
        }

        /// <summary>
        /// The two lines (point and direction) cross at vInter: 0, or -1 when they are parallel
        /// (the sine between them within fTolerance).
        /// </summary>
        public static int LineLineIntersection(Vector2 vStart1, Vector2 vDir1, Vector2 vStart2, Vector2 vDir2, ref Vector2 vInter, float fTolerance = ZeroTolerance)
        {
            float fDen = VectorCross(vDir1, vDir2);
            float fLens = vDir1.magnitude * vDir2.magnitude;
            if (fLens < ZeroTolerance * ZeroTolerance || Mathf.Abs(fDen) <= fTolerance * fLens)
            {
                return -1;
            }
            float t = VectorCross(vStart2 - vStart1, vDir2) / fDen;
            vInter = vStart1 + vDir1 * t;
            return 0;
        }

        /// <summary>
        /// Lines in space: 0 when they pass within fTolerance of each other (vInter is then the
        /// nearest point of the second line), 1 when they pass further apart, -1 when parallel.
        /// </summary>
        public static int LineLineIntersection(Vector3 vStart1, Vector3 vDir1, Vector3 vStart2, Vector3 vDir2, ref Vector3 vInter, float fTolerance = 0.01f)
        {
            Vector3 n = Vector3.Cross(vDir1, vDir2);
            float fN2 = n.sqrMagnitude;
            if (fN2 < ZeroTolerance * ZeroTolerance * vDir1.sqrMagnitude * vDir2.sqrMagnitude || fN2 == 0f)
            {
                return -1;
            }
            Vector3 w = vStart1 - vStart2;
            float s = Vector3.Dot(Vector3.Cross(vDir1, n), w) / fN2;
            vInter = vStart2 + vDir2 * s;
            float fDist = Mathf.Abs(Vector3.Dot(w, n)) / Mathf.Sqrt(fN2);
            return fDist <= fTolerance ? 0 : 1;
        }

        /// <summary>
        /// Segments a and b: -1 when parallel; otherwise vInter is where their lines cross, and
        /// the result is 0 when that lies on both segments (up to fTolerance past an end), else 1.
        /// fCrossTolerance is the sine between them under which they count as parallel.
        /// </summary>
        public static int SegmentsIntersection(Vector2 vStart1, Vector2 vEnd1, Vector2 vStart2, Vector2 vEnd2, ref Vector2 vInter, float fTolerance = 0f, float fCrossTolerance = ZeroTolerance)
        {
            Vector2 vDir1 = vEnd1 - vStart1;
            Vector2 vDir2 = vEnd2 - vStart2;
            if (LineLineIntersection(vStart1, vDir1, vStart2, vDir2, ref vInter, fCrossTolerance) < 0)
            {
                return -1;
            }
            return IsOnSegmentLine(vStart1, vDir1, vInter, fTolerance) && IsOnSegmentLine(vStart2, vDir2, vInter, fTolerance) ? 0 : 1;
        }

        /// <summary>
        /// Short form: 0 when the segments cross (fRatio is how far along the first one), -1 when they don't.
        /// </summary>
        public static int SegmentsIntersection(Vector2 vStart1, Vector2 vEnd1, Vector2 vStart2, Vector2 vEnd2, out Vector2 vInter, out float fRatio, float fCrossTolerance = ZeroTolerance)
        {
            vInter = Vector2.zero;
            fRatio = 0f;
            if (SegmentsIntersection(vStart1, vEnd1, vStart2, vEnd2, ref vInter, 0f, fCrossTolerance) != 0)
            {
                return -1;
            }
            float fLen2 = (vEnd1 - vStart1).sqrMagnitude;
            fRatio = fLen2 > 0f ? Vector2.Dot(vInter - vStart1, vEnd1 - vStart1) / fLen2 : 0f;
            return 0;
        }

        /// <summary>
        /// Segments on (nearly) one line that share a stretch: fDistance is how far b lies from a's line.
        /// </summary>
        public static bool SegmentOverlapTest(Vector2 vStart1, Vector2 vEnd1, Vector2 vStart2, Vector2 vEnd2, out float fDistance)
        {
            List<Vector2> overlap = null;
            fDistance = 0f;
            return SegmentOverlapTest(vStart1, vEnd1, vStart2, vEnd2, ref overlap, ref fDistance);
        }

        /// <summary>
        /// As above, also giving the shared stretch, as two points on a's line.
        /// </summary>
        public static bool SegmentOverlapTest(Vector2 vStart1, Vector2 vEnd1, Vector2 vStart2, Vector2 vEnd2, ref List<Vector2> overlap, ref float fDistance)
        {
            Vector2 vDir1 = vEnd1 - vStart1;
            Vector2 vDir2 = vEnd2 - vStart2;
            float fLen1 = vDir1.magnitude;
            float fLen2 = vDir2.magnitude;
            fDistance = float.MaxValue;
            if (fLen1 < ZeroTolerance || fLen2 < ZeroTolerance)
            {
                return false;
            }
            vDir1 /= fLen1;
            if (Mathf.Abs(VectorCross(vDir1, vDir2 / fLen2)) > 0.001f)
            {
                return false;
            }
            fDistance = Mathf.Max(PointDistToLine(vStart1, vDir1, vStart2), PointDistToLine(vStart1, vDir1, vEnd2));
            float a = Vector2.Dot(vStart2 - vStart1, vDir1);
            float b = Vector2.Dot(vEnd2 - vStart1, vDir1);
            float fMin = Mathf.Max(0f, Mathf.Min(a, b));
            float fMax = Mathf.Min(fLen1, Mathf.Max(a, b));
            if (fMax - fMin <= ZeroTolerance)
            {
                return false;
            }
            overlap = new List<Vector2> { vStart1 + vDir1 * fMin, vStart1 + vDir1 * fMax };
            return true;
        }

        /// <summary>
        /// The ray from vOrigin along vDir meets the plane at vInter: 1, or -1 when the plane is
        /// behind, 0 when the ray runs parallel to it.
        /// </summary>
        public static int LinePlaneIntersect(Vector3 vOrigin, Vector3 vDir, Plane plane, ref Vector3 vInter)
        {
            float fDist = plane.GetDistanceToPoint(vOrigin);
            float fDen = plane.GetDistanceToPoint(vOrigin + vDir) - fDist;
            if (Mathf.Abs(fDen) < ZeroTolerance)
            {
                return 0;
            }
            float t = -fDist / fDen;
            vInter = vOrigin + vDir * t;
            return t >= 0f ? 1 : -1;
        }

        /// <summary>
        /// The two lines from vCorner towards vStart and towards vEnd, each moved its own
        /// distance towards the other one (away from it when bInner is false), and where they
        /// now cross; vCorner moved when they are parallel.
        /// </summary>
        public static List<Vector2> NearbyLineIntersection(Vector2 vStart, Vector2 vCorner, Vector2 vEnd, float fStartOffset, float fEndOffset, bool bInner)
        {
            Vector2 vDir1 = vStart - vCorner;
            Vector2 vDir2 = vEnd - vCorner;
            float fSign = bInner ? 1f : -1f;
            Vector2 vNormal1 = VectorNormal(vDir1).normalized;
            if (Vector2.Dot(vNormal1, vDir2) < 0f)
            {
                vNormal1 = -vNormal1;
            }
            Vector2 vNormal2 = VectorNormal(vDir2).normalized;
            if (Vector2.Dot(vNormal2, vDir1) < 0f)
            {
                vNormal2 = -vNormal2;
            }
            Vector2 p1 = vCorner + vNormal1 * fStartOffset * fSign;
            Vector2 p2 = vCorner + vNormal2 * fEndOffset * fSign;
            Vector2 vInter = p1;
            if (LineLineIntersection(p1, vDir1, p2, vDir2, ref vInter) < 0)
            {
                vInter = p1;
            }
            return new List<Vector2> { vInter };
        }

        /// <summary>
        /// The quad of a line pair points[0], points[1] thickened to fWidth (half on each side).
        /// </summary>
        public static Vector2[] LineExtension(Vector2[] points, float fWidth, float fTolerance)
        {
            Vector2 vDir = points[1] - points[0];
            if (vDir.magnitude <= fTolerance)
            {
                return new Vector2[] { points[0], points[0], points[1], points[1] };
            }
            Vector2 vOffset = VectorNormal(vDir).normalized * fWidth * 0.5f;
            return new Vector2[] { points[0] + vOffset, points[1] + vOffset, points[1] - vOffset, points[0] - vOffset };
        }

        private static float Clamp01(float t)
        {
            return t < 0f ? 0f : (t > 1f ? 1f : t);
        }

        private static float DistToSegment(Vector2 vStart, Vector2 vEnd, Vector2 vPoint)
        {
            Vector2 vDir = vEnd - vStart;
            float fLen2 = vDir.sqrMagnitude;
            float t = fLen2 < ZeroTolerance * ZeroTolerance ? 0f : Clamp01(Vector2.Dot(vPoint - vStart, vDir) / fLen2);
            return (vStart + vDir * t - vPoint).magnitude;
        }

        private static bool IsOnSegmentLine(Vector2 vStart, Vector2 vDir, Vector2 vPoint, float fTolerance)
        {
            float fLen = vDir.magnitude;
            float fAlong = fLen > 0f ? Vector2.Dot(vPoint - vStart, vDir) / fLen : 0f;
            return fAlong >= -fTolerance - ZeroTolerance && fAlong <= fLen + fTolerance + ZeroTolerance;
        }

        /// <summary>
        /// Twice the signed area, positive when the points run counter-clockwise.
        /// </summary>
        private static float SignedArea2(IList<Vector2> points)
        {
            float fSum = 0f;
            for (int i = 0, n = points.Count; i < n; i++)
            {
                Vector2 a = points[i];
                Vector2 b = points[(i + 1) % n];
                fSum += a.x * b.y - b.x * a.y;
            }
            return fSum;
        }

        public static float PolyArea(IList<Vector2> points)
        {
            return Mathf.Abs(SignedArea2(points)) * 0.5f;
        }

        /// <summary>
        /// True when the points run counter-clockwise (positive signed area), as the program's
        /// callers read it (DropCeilOpera: 判断是否逆时针).
        /// </summary>
        public static bool IsPolygonInClockOrder(this IList<Vector2> points)
        {
            return SignedArea2(points) > 0f;
        }

        /// <summary>
        /// Makes the outline run clockwise.
        /// </summary>
        public static void SortPolygon(ref List<Vector2> points)
        {
            if (points != null && points.Count > 2 && IsPolygonInClockOrder(points))
            {
                points.Reverse();
            }
        }

        /// <summary>
        /// Turns the ring so that points[nIndex] comes first.
        /// </summary>
        public static void ShiftPolygon(ref List<Vector2> points, int nIndex)
        {
            int n = points.Count;
            if (n == 0)
            {
                return;
            }
            nIndex = ((nIndex % n) + n) % n;
            List<Vector2> result = new List<Vector2>(n);
            for (int i = 0; i < n; i++)
            {
                result.Add(points[(nIndex + i) % n]);
            }
            points = result;
        }

        /// <summary>
        /// Even-odd scan line test; a point on the outline may fall either way.
        /// </summary>
        public static bool IsPointInPolygonByScanline(Vector2 vPoint, IList<Vector2> polygon)
        {
            bool bIn = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                Vector2 a = polygon[i];
                Vector2 b = polygon[j];
                if ((a.y > vPoint.y) != (b.y > vPoint.y)
                    && vPoint.x < (b.x - a.x) * (vPoint.y - a.y) / (b.y - a.y) + a.x)
                {
                    bIn = !bIn;
                }
            }
            return bIn;
        }

        /// <summary>
        /// Inside, or on the outline within fTolerance.
        /// </summary>
        public static bool IsPointInPolygon(Vector2 vPoint, IList<Vector2> polygon, float fTolerance = 0.001f)
        {
            if (polygon == null || polygon.Count < 3)
            {
                return false;
            }
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                if (DistToSegment(polygon[j], polygon[i], vPoint) <= fTolerance)
                {
                    return true;
                }
            }
            return IsPointInPolygonByScanline(vPoint, polygon);
        }

        public static bool IsPointInPolygonByScanlineAndCheckSide(Vector2 vPoint, IList<Vector2> polygon)
        {
            return IsPointInPolygon(vPoint, polygon, ZeroTolerance);
        }

        /// <summary>
        /// Every point of inner is inside outer or on its outline, and no edges cross.
        /// </summary>
        public static bool IsPolygonInPolygonByScanline(IList<Vector2> inner, IList<Vector2> outer)
        {
            for (int i = 0; i < inner.Count; i++)
            {
                if (!IsPointInPolygonByScanlineAndCheckSide(inner[i], outer))
                {
                    return false;
                }
            }
            return !DetectPolygonIntersect(inner, outer);
        }

        public static bool IsPolygonInPolygon(IList<Vector2> inner, IList<Vector2> outer)
        {
            for (int i = 0; i < inner.Count; i++)
            {
                if (!IsPointInPolygon(inner[i], outer, 0.001f))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Whether an edge of a crosses an edge of b at a point inside both (touching at an end does not count).
        /// </summary>
        public static bool DetectPolygonIntersect(IList<Vector2> a, IList<Vector2> b)
        {
            Vector2 vInter = Vector2.zero;
            for (int i = 0; i < a.Count; i++)
            {
                Vector2 a1 = a[i];
                Vector2 a2 = a[(i + 1) % a.Count];
                for (int j = 0; j < b.Count; j++)
                {
                    Vector2 b1 = b[j];
                    Vector2 b2 = b[(j + 1) % b.Count];
                    if (SegmentsIntersection(a1, a2, b1, b2, ref vInter, -0.001f) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static Vector2 GetCenterPoint(this IList<Vector2> points)
        {
            Vector2 vSum = Vector2.zero;
            if (points == null || points.Count == 0)
            {
                return vSum;
            }
            for (int i = 0; i < points.Count; i++)
            {
                vSum += points[i];
            }
            return vSum / points.Count;
        }

        /// <summary>
        /// The area centroid; the mean of the points when the area is zero.
        /// </summary>
        public static Vector2 GetCenterOfGravityPoint(IList<Vector2> points)
        {
            float fArea2 = SignedArea2(points);
            if (Mathf.Abs(fArea2) < ZeroTolerance * ZeroTolerance)
            {
                return GetCenterPoint(points);
            }
            float cx = 0f, cy = 0f;
            for (int i = 0, n = points.Count; i < n; i++)
            {
                Vector2 a = points[i];
                Vector2 b = points[(i + 1) % n];
                float f = a.x * b.y - b.x * a.y;
                cx += (a.x + b.x) * f;
                cy += (a.y + b.y) * f;
            }
            return new Vector2(cx, cy) / (3f * fArea2);
        }

        public static Rect GetBoxRect(IList<Vector2> points)
        {
            if (points == null || points.Count == 0)
            {
                return new Rect();
            }
            Vector2 vMin = points[0], vMax = points[0];
            for (int i = 1; i < points.Count; i++)
            {
                vMin = new Vector2(Mathf.Min(vMin.x, points[i].x), Mathf.Min(vMin.y, points[i].y));
                vMax = new Vector2(Mathf.Max(vMax.x, points[i].x), Mathf.Max(vMax.y, points[i].y));
            }
            return new Rect(vMin.x, vMin.y, vMax.x - vMin.x, vMax.y - vMin.y);
        }

        /// <summary>
        /// 1 inside the rectangle, 0 on its border, -1 outside.
        /// </summary>
        public static int PointRectTest(Rect rc, Vector2 vPoint)
        {
            float fXMax = rc.x + rc.width;
            if (vPoint.x < rc.x - ZeroTolerance || vPoint.x > fXMax + ZeroTolerance
                || vPoint.y < rc.yMin - ZeroTolerance || vPoint.y > rc.yMax + ZeroTolerance)
            {
                return -1;
            }
            if (vPoint.x <= rc.x + ZeroTolerance || vPoint.x >= fXMax - ZeroTolerance
                || vPoint.y <= rc.yMin + ZeroTolerance || vPoint.y >= rc.yMax - ZeroTolerance)
            {
                return 0;
            }
            return 1;
        }

        public static void MinMaxPoints(this IList<Vector3> points, ref Vector3 vMin, ref Vector3 vMax)
        {
            if (points == null || points.Count == 0)
            {
                return;
            }
            vMin = points[0];
            vMax = points[0];
            for (int i = 1; i < points.Count; i++)
            {
                Vector3 p = points[i];
                vMin = new Vector3(Mathf.Min(vMin.x, p.x), Mathf.Min(vMin.y, p.y), Mathf.Min(vMin.z, p.z));
                vMax = new Vector3(Mathf.Max(vMax.x, p.x), Mathf.Max(vMax.y, p.y), Mathf.Max(vMax.z, p.z));
            }
        }

        public static Vector2 CalculateNearPoint(IList<Vector2> points, Vector2 vTarget)
        {
            Vector2 vNear = vTarget;
            float fBest = float.MaxValue;
            for (int i = 0; i < points.Count; i++)
            {
                float f = (points[i] - vTarget).sqrMagnitude;
                if (f < fBest)
                {
                    fBest = f;
                    vNear = points[i];
                }
            }
            return vNear;
        }

        /// <summary>
        /// Drops each point within fTolerance of the one before it (the last one also against the first).
        /// </summary>
        public static void MergeSamePoints(ref List<Vector2> points, float fTolerance = ZeroTolerance)
        {
            List<Vector2> result = new List<Vector2>(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                if (result.Count == 0 || !IsSameVector(result[result.Count - 1], points[i], fTolerance))
                {
                    result.Add(points[i]);
                }
            }
            while (result.Count > 1 && IsSameVector(result[0], result[result.Count - 1], fTolerance))
            {
                result.RemoveAt(result.Count - 1);
            }
            points = result;
        }

        /// <summary>
        /// The ring without repeated points and without corners that go straight on (the sine
        /// of the turn within fTolerance).
        /// </summary>
        public static List<Vector2> MergeCollinearPoints(IList<Vector2> points, float fTolerance = 0.001f)
        {
            List<Vector2> result = new List<Vector2>(points);
            MergeSamePoints(ref result, fTolerance);
            bool bChanged = true;
            while (bChanged && result.Count > 3)
            {
                bChanged = false;
                for (int i = 0; i < result.Count && result.Count > 3; i++)
                {
                    Vector2 vPrev = result[(i + result.Count - 1) % result.Count];
                    Vector2 vNext = result[(i + 1) % result.Count];
                    Vector2 d1 = (result[i] - vPrev).normalized;
                    Vector2 d2 = (vNext - result[i]).normalized;
                    if (Mathf.Abs(VectorCross(d1, d2)) <= fTolerance && Vector2.Dot(d1, d2) > 0f)
                    {
                        result.RemoveAt(i);
                        bChanged = true;
                        i--;
                    }
                }
            }
            return result;
        }

        public static bool IsVerticesCollinear(IList<Vector2> points)
        {
            if (points.Count < 3)
            {
                return true;
            }
            Vector2 vStart = points[0];
            int k = 1;
            while (k < points.Count && IsSameVector(points[k], vStart, 0.001f))
            {
                k++;
            }
            if (k == points.Count)
            {
                return true;
            }
            Vector2 vDir = points[k] - vStart;
            for (int i = k + 1; i < points.Count; i++)
            {
                if (PointLineTest(vStart, vDir, points[i], 0.001f) != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Whether every corner turns the same way; concaveIndex is the first corner that turns
        /// against the outline's winding, or -1.
        /// </summary>
        public static bool IsConvexPoly(IList<Vector2> points, out int concaveIndex)
        {
            concaveIndex = -1;
            float fSign = SignedArea2(points) >= 0f ? 1f : -1f;
            for (int i = 0, n = points.Count; i < n; i++)
            {
                Vector2 vPrev = points[(i + n - 1) % n];
                Vector2 vNext = points[(i + 1) % n];
                if (VectorCross(points[i] - vPrev, vNext - points[i]) * fSign < -ZeroTolerance)
                {
                    concaveIndex = i;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Newell's normal of the polygon (unit length); false when the points span no plane.
        /// </summary>
        public static bool PolygonNormal(IList<Vector3> points, ref Vector3 vNormal)
        {
            Vector3 n = Vector3.zero;
            for (int i = 0, c = points.Count; i < c; i++)
            {
                Vector3 a = points[i];
                Vector3 b = points[(i + 1) % c];
                n.x += (a.y - b.y) * (a.z + b.z);
                n.y += (a.z - b.z) * (a.x + b.x);
                n.z += (a.x - b.x) * (a.y + b.y);
            }
            if (n.magnitude < ZeroTolerance)
            {
                return false;
            }
            vNormal = n.normalized;
            return true;
        }

        /// <summary>
        /// The outline moved fDistance outwards (inwards when negative), each corner where its
        /// two moved edges meet; fTolerance is the sine under which two edges count as one line.
        /// </summary>
        public static List<Vector2> PolygonExtension(IList<Vector2> points, float fDistance, float fTolerance)
        {
            int n = points.Count;
            List<Vector2> result = new List<Vector2>(n);
            float fOut = IsPolygonInClockOrder(points) ? -1f : 1f;
            for (int i = 0; i < n; i++)
            {
                Vector2 vPrev = points[(i + n - 1) % n];
                Vector2 vCur = points[i];
                Vector2 vNext = points[(i + 1) % n];
                Vector2 d1 = (vCur - vPrev).normalized;
                Vector2 d2 = (vNext - vCur).normalized;
                // The left-hand normal points out of a clockwise outline.
                Vector2 n1 = VectorNormal(d1) * fOut * fDistance;
                Vector2 n2 = VectorNormal(d2) * fOut * fDistance;
                Vector2 vInter = vCur + n1;
                if (LineLineIntersection(vPrev + n1, d1, vCur + n2, d2, ref vInter, fTolerance) < 0)
                {
                    vInter = vCur + n1;
                }
                result.Add(vInter);
            }
            return result;
        }

        /// <summary>
        /// The band between an outline and its index-matched inset, as one quadrangle per edge.
        /// </summary>
        public static List<List<Vector2>> SplitRingStripToQuadrangle(IList<Vector2> outer, IList<Vector2> inner)
        {
            List<List<Vector2>> result = new List<List<Vector2>>();
            int n = System.Math.Min(outer.Count, inner.Count);
            for (int i = 0; i < n; i++)
            {
                int j = (i + 1) % n;
                result.Add(new List<Vector2> { outer[i], outer[j], inner[j], inner[i] });
            }
            return result;
        }

        /// <summary>
        /// Ear-clipping triangulation: indices into points, three a triangle, each clockwise.
        /// </summary>
        public static void SplitPolygonToTris(IList<Vector2> points, out int[] triangles)
        {
            List<int> result = new List<int>();
            List<int> ring = new List<int>();
            for (int i = 0; i < points.Count; i++)
            {
                ring.Add(i);
            }
            if (IsPolygonInClockOrder(points))
            {
                ring.Reverse();
            }
            int nGuard = 0;
            while (ring.Count > 3 && nGuard++ < points.Count * points.Count)
            {
                bool bCut = false;
                for (int i = 0; i < ring.Count; i++)
                {
                    int ia = ring[(i + ring.Count - 1) % ring.Count];
                    int ib = ring[i];
                    int ic = ring[(i + 1) % ring.Count];
                    if (IsEar(points, ring, ia, ib, ic))
                    {
                        result.Add(ia);
                        result.Add(ib);
                        result.Add(ic);
                        ring.RemoveAt(i);
                        bCut = true;
                        break;
                    }
                }
                if (!bCut)
                {
                    // A degenerate outline: cut a fan from what is left.
                    for (int i = 1; i + 1 < ring.Count; i++)
                    {
                        result.Add(ring[0]);
                        result.Add(ring[i]);
                        result.Add(ring[i + 1]);
                    }
                    ring.Clear();
                }
            }
            if (ring.Count == 3)
            {
                result.AddRange(ring);
            }
            triangles = result.ToArray();
        }

        private static bool IsEar(IList<Vector2> points, List<int> ring, int ia, int ib, int ic)
        {
            Vector2 a = points[ia], b = points[ib], c = points[ic];
            // A clockwise corner turns right.
            if (VectorCross(b - a, c - b) >= 0f)
            {
                return false;
            }
            for (int k = 0; k < ring.Count; k++)
            {
                int ip = ring[k];
                if (ip == ia || ip == ib || ip == ic)
                {
                    continue;
                }
                Vector2 p = points[ip];
                if (VectorCross(b - a, p - a) <= 0f && VectorCross(c - b, p - b) <= 0f && VectorCross(a - c, p - c) <= 0f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Splits the outline into convex pieces: triangles, merged across every diagonal whose
        /// removal keeps the piece convex (Hertel-Mehlhorn). The pieces run as the outline does.
        /// </summary>
        public static void Polygon2Convex(IList<Vector2> points, ref List<List<Vector2>> pieces)
        {
            pieces = new List<List<Vector2>>();
            List<Vector2> ring = MergeCollinearPoints(points, ZeroTolerance);
            if (ring.Count < 3)
            {
                return;
            }
            bool bCounterClockwise = IsPolygonInClockOrder(ring);
            int[] tris;
            SplitPolygonToTris(ring, out tris);
            List<List<int>> polys = new List<List<int>>();
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                polys.Add(new List<int> { tris[i], tris[i + 1], tris[i + 2] });
            }
            bool bMerged = true;
            while (bMerged)
            {
                bMerged = false;
                for (int i = 0; i < polys.Count && !bMerged; i++)
                {
                    for (int j = i + 1; j < polys.Count && !bMerged; j++)
                    {
                        List<int> joined = JoinOnSharedEdge(polys[i], polys[j]);
                        if (joined != null && IsConvexRing(ring, joined))
                        {
                            polys[i] = joined;
                            polys.RemoveAt(j);
                            bMerged = true;
                        }
                    }
                }
            }
            for (int i = 0; i < polys.Count; i++)
            {
                List<Vector2> piece = new List<Vector2>();
                for (int k = 0; k < polys[i].Count; k++)
                {
                    piece.Add(ring[polys[i][k]]);
                }
                if (bCounterClockwise)
                {
                    piece.Reverse();
                }
                pieces.Add(piece);
            }
        }

        /// <summary>
        /// As above; result is the piece of largest area.
        /// </summary>
        public static void Polygon2Convex(IList<Vector2> points, out List<Vector2> result, out List<List<Vector2>> pieces)
        {
            pieces = null;
            Polygon2Convex(points, ref pieces);
            result = new List<Vector2>();
            float fBest = -1f;
            for (int i = 0; i < pieces.Count; i++)
            {
                float fArea = PolyArea(pieces[i]);
                if (fArea > fBest)
                {
                    fBest = fArea;
                    result = pieces[i];
                }
            }
        }

        public static Vector2[] GetPolygonMaxConvexPoly(IList<Vector2> points)
        {
            List<Vector2> result;
            List<List<Vector2>> pieces;
            Polygon2Convex(points, out result, out pieces);
            return result.ToArray();
        }

        private static List<int> JoinOnSharedEdge(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count; i++)
            {
                int a0 = a[i];
                int a1 = a[(i + 1) % a.Count];
                for (int j = 0; j < b.Count; j++)
                {
                    // Both pieces run the same way, so a shared edge runs backwards in b.
                    if (b[j] == a1 && b[(j + 1) % b.Count] == a0)
                    {
                        List<int> joined = new List<int>();
                        for (int k = 0; k < a.Count; k++)
                        {
                            joined.Add(a[(i + 1 + k) % a.Count]);
                        }
                        // joined runs a1 ... a0; b's other corners go from a0 back to a1.
                        for (int k = 2; k < b.Count; k++)
                        {
                            joined.Add(b[(j + k) % b.Count]);
                        }
                        return joined;
                    }
                }
            }
            return null;
        }

        private static bool IsConvexRing(IList<Vector2> points, List<int> ring)
        {
            for (int i = 0, n = ring.Count; i < n; i++)
            {
                Vector2 a = points[ring[(i + n - 1) % n]];
                Vector2 b = points[ring[i]];
                Vector2 c = points[ring[(i + 1) % n]];
                if (VectorCross(b - a, c - b) > ZeroTolerance)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The centre of the circle through a, b and c; their mean when they lie on one line.
        /// </summary>
        public static Vector2 CalculateTriangleOutCircleCenter(Vector2 a, Vector2 b, Vector2 c)
        {
            float d = 2f * (a.x * (b.y - c.y) + b.x * (c.y - a.y) + c.x * (a.y - b.y));
            if (Mathf.Abs(d) < ZeroTolerance * ZeroTolerance)
            {
                return (a + b + c) / 3f;
            }
            float a2 = a.sqrMagnitude, b2 = b.sqrMagnitude, c2 = c.sqrMagnitude;
            return new Vector2((a2 * (b.y - c.y) + b2 * (c.y - a.y) + c2 * (a.y - b.y)) / d,
                (a2 * (c.x - b.x) + b2 * (a.x - c.x) + c2 * (b.x - a.x)) / d);
        }

        /// <summary>
        /// Sides for drawing an arc with this chord: one per 0.1 m, 8 to 64.
        /// </summary>
        public static int CalculateNumSides(Vector2 vStart, Vector2 vEnd)
        {
            return Mathf.Clamp(Mathf.CeilToInt((vEnd - vStart).magnitude / 0.1f), 8, 64);
        }

        /// <summary>
        /// Sides for the arc from vStart through vCtrl to vEnd: one per 0.1 m of arc, 8 to 64.
        /// </summary>
        public static float CalculateCircleCurveNumSides(Vector2 vStart, Vector2 vEnd, Vector2 vCtrl)
        {
            Vector2 vCenter = CalculateTriangleOutCircleCenter(vStart, vEnd, vCtrl);
            float fArc = ArcAngle(vStart, vEnd, vCtrl, vCenter) * (vStart - vCenter).magnitude;
            if (float.IsNaN(fArc) || float.IsInfinity(fArc))
            {
                fArc = (vEnd - vStart).magnitude;
            }
            return Mathf.Clamp(Mathf.CeilToInt(fArc / 0.1f), 8, 64);
        }

        /// <summary>
        /// The arc from vStart through vCtrl to vEnd as nSides + 1 points, and its centre.
        /// </summary>
        public static void CirclePartPoints(Vector2 vStart, Vector2 vEnd, Vector2 vCtrl, uint nSides, out List<Vector2> points, out Vector2 vCenter)
        {
            vCenter = CalculateTriangleOutCircleCenter(vStart, vEnd, vCtrl);
            points = new List<Vector2>();
            int n = System.Math.Max(1, (int)nSides);
            if (Mathf.Abs(VectorCross(vStart - vCtrl, vEnd - vCtrl)) < ZeroTolerance * ZeroTolerance)
            {
                for (int i = 0; i <= n; i++)
                {
                    points.Add(Vector2.Lerp(vStart, vEnd, (float)i / n));
                }
                return;
            }
            float fAngle = ArcAngle(vStart, vEnd, vCtrl, vCenter) * Mathf.Rad2Deg;
            // The arc turns counter-clockwise from vStart when it bulges right of the chord.
            float fSign = PointLineTest(vStart, vEnd - vStart, vCtrl) < 0 ? 1f : -1f;
            for (int i = 0; i <= n; i++)
            {
                points.Add(i == n ? vEnd : RotateVector2(vStart, vCenter, fSign * fAngle * i / n));
            }
        }

        public static void CirclePartPoints(Vector2 vStart, Vector2 vEnd, Vector2 vCtrl, int nSides, ref List<Vector2> points, ref Vector2 vCenter)
        {
            CirclePartPoints(vStart, vEnd, vCtrl, (uint)System.Math.Max(1, nSides), out points, out vCenter);
        }

        /// <summary>
        /// The angle in radians of the arc from s through c to e about vCenter.
        /// </summary>
        private static float ArcAngle(Vector2 s, Vector2 e, Vector2 c, Vector2 vCenter)
        {
            float fMinor = Acos(Vector2.Dot((s - vCenter).normalized, (e - vCenter).normalized));
            // The control point on the centre's side of the chord makes the long way round.
            int nCenter = PointLineTest(s, e - s, vCenter);
            int nCtrl = PointLineTest(s, e - s, c);
            return nCenter != 0 && nCenter == nCtrl ? 2f * Mathf.PI - fMinor : fMinor;
        }

        /// <summary>
        /// Where the line through vStart and vEnd meets the circle (none, one or two points).
        /// </summary>
        public static void LineCircleIntersection(Vector2 vStart, Vector2 vEnd, Vector2 vCenter, float fRadius, out List<Vector2> points)
        {
            points = new List<Vector2>();
            Vector2 vDir = vEnd - vStart;
            if (vDir.magnitude < ZeroTolerance)
            {
                return;
            }
            vDir.Normalize();
            Vector2 vFoot = ProjectPointToLine(vStart, vDir, vCenter);
            float fDist = (vFoot - vCenter).magnitude;
            if (fDist > fRadius + ZeroTolerance)
            {
                return;
            }
            float fHalf = Mathf.Sqrt(Mathf.Max(0f, fRadius * fRadius - fDist * fDist));
            if (fHalf < ZeroTolerance)
            {
                points.Add(vFoot);
                return;
            }
            points.Add(vFoot - vDir * fHalf);
            points.Add(vFoot + vDir * fHalf);
        }

        /// <summary>
        /// Where two circles meet; false when they don't (apart, one inside the other, or the same centre).
        /// </summary>
        public static bool CircleCircleIntersection(Vector2 vCenter1, float fRadius1, Vector2 vCenter2, float fRadius2, out List<Vector2> points)
        {
            points = new List<Vector2>();
            Vector2 d = vCenter2 - vCenter1;
            float fDist = d.magnitude;
            if (fDist < ZeroTolerance || fDist > fRadius1 + fRadius2 + ZeroTolerance || fDist < Mathf.Abs(fRadius1 - fRadius2) - ZeroTolerance)
            {
                return false;
            }
            float a = (fRadius1 * fRadius1 - fRadius2 * fRadius2 + fDist * fDist) / (2f * fDist);
            float h = Mathf.Sqrt(Mathf.Max(0f, fRadius1 * fRadius1 - a * a));
            Vector2 vMid = vCenter1 + d * (a / fDist);
            Vector2 vOff = VectorNormal(d / fDist) * h;
            points.Add(vMid + vOff);
            if (h > ZeroTolerance)
            {
                points.Add(vMid - vOff);
            }
            return true;
        }

        public static void PointProjectToCircle(Vector2 vPoint, Vector2 vCenter, float fRadius, ref Vector2 vResult)
        {
            Vector2 d = vPoint - vCenter;
            vResult = d.magnitude < ZeroTolerance ? vCenter + Vector2.right * fRadius : vCenter + d.normalized * fRadius;
        }

        /// <summary>
        /// Points about vCenter from vStart to vEnd the short way round, one every 10 degrees at
        /// most, both ends included; the radius runs from one end's to the other's.
        /// </summary>
        public static List<Vector2> InterpolateCirclePoints(Vector2 vCenter, Vector2 vStart, Vector2 vEnd)
        {
            Vector2 a = vStart - vCenter;
            Vector2 b = vEnd - vCenter;
            float fAngle = (float)System.Math.Atan2(VectorCross(a, b), Vector2.Dot(a, b)) * Mathf.Rad2Deg;
            int n = System.Math.Max(1, Mathf.CeilToInt(Mathf.Abs(fAngle) / 10f));
            List<Vector2> points = new List<Vector2>();
            for (int i = 0; i <= n; i++)
            {
                float t = (float)i / n;
                Vector2 v = RotateVector2(a.normalized, Vector2.zero, fAngle * t) * Mathf.Lerp(a.magnitude, b.magnitude, t);
                points.Add(i == n ? vEnd : vCenter + v);
            }
            return points;
        }

        public static float VectorSize(Vector2 v)
        {
            return v.magnitude;
        }

        public static float VectorSize(Vector3 v)
        {
            return v.magnitude;
        }

        /// <summary>
        /// The circle around vNormal; empty when the normal is zero.
        /// </summary>
        public static Vector3[] CirclePoints(Vector3 vCenter, Vector3 vNormal, float fRadius, uint nNumSides)
        {
            if (IsZeroVector(vNormal))
            {
                return new Vector3[0];
            }
            Vector3 vX = Vector3.Cross(vNormal, Vector3.up);
            if (IsZeroVector(vX))
            {
                vX = Vector3.Cross(vNormal, Vector3.right);
            }
            Vector3 vY = Vector3.Cross(vNormal, vX);
            return CirclePoints(vCenter, vX, vY, fRadius, nNumSides);
        }

        /// <summary>
        /// nNumSides + 1 points from vX round towards vY; the last repeats the first, so the ring
        /// is closed.
        /// </summary>
        public static Vector3[] CirclePoints(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides)
        {
            return ArcPoints(vCenter, vX, vY, fRadius, Mathf.PI * 2f, nNumSides);
        }

        /// <summary>
        /// The half from vX over vY to -vX; with bIncDaimeter the first point is repeated at the
        /// end, closing it along the diameter.
        /// </summary>
        public static Vector3[] HalfCirclePoints(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, bool bIncDaimeter)
        {
            Vector3[] arc = ArcPoints(vCenter, vX, vY, fRadius, Mathf.PI, nNumSides);
            if (!bIncDaimeter || arc.Length == 0)
            {
                return arc;
            }
            Vector3[] closed = new Vector3[arc.Length + 1];
            arc.CopyTo(closed, 0);
            closed[arc.Length] = arc[0];
            return closed;
        }

        /// <summary>
        /// The arc of fAngle degrees from axilsX towards axilsY; sectorVertex is its far end.
        /// </summary>
        public static Vector3[] SectorPoints(Vector2 vCenter, Vector2 axilsX, Vector2 axilsY, float fAngle, float fRadius, out Vector3 sectorVertex, uint nNumSides)
        {
            Vector3[] arc = ArcPoints(vCenter, axilsX, axilsY, fRadius, fAngle * Mathf.Deg2Rad, nNumSides);
            sectorVertex = arc.Length > 0 ? arc[arc.Length - 1] : (Vector3)vCenter;
            return arc;
        }

        /// <summary>
        /// The 6 faces of a cube with half size fRadius, 4 corners each, wound the same way.
        /// </summary>
        public static Vector3[] CubePoints(Vector3 vCenter, Vector3 vUp, Vector3 vForward, float fRadius)
        {
            Vector3 u = vUp.normalized * fRadius;
            Vector3 f = vForward.normalized * fRadius;
            Vector3 r = Vector3.Cross(vUp, vForward).normalized * fRadius;
            Vector3[] axes = { r, u, f, -r, -u, -f };
            Vector3[] points = new Vector3[24];
            for (int i = 0; i < 6; i++)
            {
                // Each face is spanned by the next two axes of its own.
                Vector3 n = axes[i];
                Vector3 a = axes[(i + 1) % 3];
                Vector3 b = axes[(i + 2) % 3];
                if (i >= 3)
                {
                    a = -a;
                }
                points[i * 4 + 0] = vCenter + n - a - b;
                points[i * 4 + 1] = vCenter + n + a - b;
                points[i * 4 + 2] = vCenter + n + a + b;
                points[i * 4 + 3] = vCenter + n - a + b;
            }
            return points;
        }

        static Vector3[] ArcPoints(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, float fRadian, uint nNumSides)
        {
            if (nNumSides == 0 || IsZeroVector(vX) || IsZeroVector(vY))
            {
                return new Vector3[0];
            }
            Vector3 x = vX.normalized * fRadius;
            Vector3 y = vY.normalized * fRadius;
            Vector3[] points = new Vector3[nNumSides + 1];
            for (int i = 0; i <= nNumSides; i++)
            {
                float t = fRadian * i / nNumSides;
                points[i] = vCenter + x * Mathf.Cos(t) + y * Mathf.Sin(t);
            }
            return points;
        }
    
    }
}
