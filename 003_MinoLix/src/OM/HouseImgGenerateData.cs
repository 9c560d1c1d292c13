/*
 * Collects wall, window and door line segments given in image pixels and converts every endpoint
 * to meters, with the image center as the origin. Each endpoint is stored once in a shared indexed
 * point table. AddPoint merges an endpoint that falls within MeterEpsilon of a stored point, and
 * snaps a near-equal x or y to a stored value, so segments that meet in the image end up sharing
 * exact coordinates. Segments keep only point keys, and the Get*Segments methods turn them into
 * Segment2D objects on each call. Room names are kept apart, keyed by their converted center.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.OM
{
    /// <summary>
    /// Pair of keys into mPointMap that name a segment's two endpoints.
    /// </summary>
    internal struct IntVector2
    {
        public int nStart;
        public int nEnd;

        public IntVector2(int start, int end)
        {
            nStart = start;
            nEnd = end;
        }
    }

    /// <summary>
    /// 由户型图像素线段生成墙、窗、门线段的数据
    /// </summary>
    internal class HouseImgGenerateData
    {
        /// <summary>
        /// Merge and snap tolerance in pixels; the constructor converts it to meters.
        /// </summary>
        private const float PIXEL_EPSILON = 2f;

        private float mPixelPerMeter;
        private Vector2 mImgSize;
        private Vector2 mImgOrigin;
        public float MeterEpsilon { get; private set; }
        private float mImgScale = 1f;
        /// <summary>
        /// Last key handed out by AddPoint; starting at -1 makes the first key 0, and keys are
        /// never reused.
        /// </summary>
        private int Index = -1;

        private Dictionary<int, Vector2> mPointMap = new Dictionary<int, Vector2>();
        private List<IntVector2> mWallSegments = new List<IntVector2>();
        private List<IntVector2> mWindowSegments = new List<IntVector2>();
        private List<IntVector2> mDoorSegments = new List<IntVector2>();
        public Dictionary<Vector2, string> RoomNameMap = new Dictionary<Vector2, string>();

        public HouseImgGenerateData(Vector2 imgSize, float imgScale, float pixelPerMeter)
        {
            mImgSize = imgSize;
            mImgScale = imgScale;
            mPixelPerMeter = pixelPerMeter;
            // Example: at 50 pixels per meter the tolerance is 2 / 50 = 0.04 m.
            MeterEpsilon = PIXEL_EPSILON / mPixelPerMeter;
            // Moves pixel (0,0) to minus half the image size, so the image center becomes the
            // meter origin.
            mImgOrigin = Vector2.zero - imgSize * 0.5f;
        }

        private Vector2 PixelToMeter(Vector2 vPixelPoint)
        {
            // Example: for a 1000x800 image at 50 px/m, pixel (600, 400) shifts to (100, 0) and
            // divides to (2, 0) m.
            vPixelPoint += mImgOrigin;
            vPixelPoint /= mPixelPerMeter;
            return vPixelPoint;
        }

        public void AddWall(Vector2 vStart, Vector2 vEnd)
        {
            Vector2 start = PixelToMeter(vStart);
            Vector2 end = PixelToMeter(vEnd);
            int nStart = AddPoint(start);
            int nEnd = AddPoint(end);
            // If both ends resolve to the same key, the segment collapsed below tolerance and is
            // dropped.
            if (nStart != nEnd)
            {
                mWallSegments.Add(new IntVector2(nStart, nEnd));
            }
        }

        public void AddWindow(Vector2 vStart, Vector2 vEnd)
        {
            Vector2 start = PixelToMeter(vStart);
            Vector2 end = PixelToMeter(vEnd);
            int nStart = AddPoint(start);
            int nEnd = AddPoint(end);
            if (nStart != nEnd)
            {
                mWindowSegments.Add(new IntVector2(nStart, nEnd));
            }
        }

        public void AddDoor(Vector2 vStart, Vector2 vEnd)
        {
            Vector2 start = PixelToMeter(vStart);
            Vector2 end = PixelToMeter(vEnd);
            int nStart = AddPoint(start);
            int nEnd = AddPoint(end);
            if (nStart != nEnd)
            {
                mDoorSegments.Add(new IntVector2(nStart, nEnd));
            }
        }

        public void AddRoomName(string name, Vector2 v1, Vector2 v2)
        {
            Vector2 center = (v1 + v2) * 0.5f;
            Vector2 pos = PixelToMeter(center);
            // Dictionary.Add throws if a name is already stored at exactly the same converted
            // center.
            RoomNameMap.Add(pos, name);
        }

        /// <summary>
        /// 添加点，与已有点重合时返回已有点的索引，坐标接近时对齐
        /// </summary>
        private int AddPoint(Vector2 vPoint)
        {
            bool bAlignX = false;
            bool bAlignY = false;
            // Each stored point is tested for coincidence using the coordinates as snapped so far;
            // each axis snaps to the first stored point reached that is within tolerance on that
            // axis.
            foreach (KeyValuePair<int, Vector2> pair in mPointMap)
            {
                if (CGMath.IsZeroVector2(pair.Value - vPoint, MeterEpsilon))
                {
                    return pair.Key;
                }
                // Once both axes have snapped, the remaining points are still checked for
                // coincidence but no further snapping is done.
                if (bAlignX & bAlignY)
                {
                    continue;
                }
                if (!bAlignX && CGMath.IsZeroFloat(pair.Value.x - vPoint.x, MeterEpsilon))
                {
                    vPoint.x = pair.Value.x;
                    bAlignX = true;
                }
                if (!bAlignY && CGMath.IsZeroFloat(pair.Value.y - vPoint.y, MeterEpsilon))
                {
                    vPoint.y = pair.Value.y;
                    bAlignY = true;
                }
            }
            // No stored point coincided, so the point, possibly snapped, gets the next key.
            Index++;
            mPointMap[Index] = vPoint;
            return Index;
        }

        public List<Segment2D> GetWallSegments()
        {
            return GetSegs(mWallSegments);
        }

        public List<Segment2D> GetWindowSegments()
        {
            return GetSegs(mWindowSegments);
        }

        public List<Segment2D> GetDoorSegments()
        {
            return GetSegs(mDoorSegments);
        }

        private List<Segment2D> GetSegs(List<IntVector2> nSegs)
        {
            // A new list is built on every call from the current point table.
            List<Segment2D> segs = new List<Segment2D>();
            for (int i = 0; i < nSegs.Count; ++i)
            {
                IntVector2 seg = nSegs[i];
                Segment2D segment = new Segment2D(mPointMap[seg.nStart], mPointMap[seg.nEnd]);
                segs.Add(segment);
            }
            return segs;
        }
    }
}
