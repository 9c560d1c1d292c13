/*
 * Holds one block on a wall face, made of a segment, face info and a static height, and lays it
 * out as a rectangle in face coordinates. x runs from the distance between the face origin and the
 * nearer segment end, across the segment length, and y runs from 0 down to -Height. WallFaceData
 * unions these rectangles into its outer polygon.
 */
using MinoLix.Game.HouseManager;
using MinoLix.GPCWrapper;
using UnityEngine;

namespace MinoLix.WallFace
{
    public class WallFaceBlockData
    {
        public FaceInfo FaceInfo;

        public Polygon Polygon;

        public Segment2D Seg2D;
        /// <summary>
        /// 门、窗、柱模型的静态高度
        /// </summary>
        public float Height;
        /// <summary>
        /// 场景坐标点对应uv原点
        /// </summary>
        private Vector2 m_vUVBase;

        public WallFaceBlockData(Segment2D seg, FaceInfo info, float fHeight)
        {
            this.Seg2D = seg;
            this.FaceInfo = info;
            this.Height = fHeight;
        }

        /// <summary>
        /// Set lazily to the first outer vertex once Polygon exists; a zero vector counts as unset.
        /// </summary>
        public Vector2 UvBase
        {
            get
            {
                if (CGMath.IsZeroVector2(m_vUVBase) && this.Polygon != null)
                {
                    Vector2[] polyPoints = this.Polygon.GetContourNotHole(0);
                    m_vUVBase = polyPoints.Length > 0 ? polyPoints[0] : Vector2.zero;
                }
                return m_vUVBase;
            }
        }

        /// <summary>
        /// Builds the polygon only once; later calls keep the existing one. Example: origin 1 from
        /// Start and 3 from End, length 2 and Height 2.6 give x 1..3 and y 0..-2.6.
        /// </summary>
        public void InitPolygon(Vector2 vOrigin)
        {
            if (this.Polygon == null)
            {
                float fPad = Vector2.Distance(vOrigin, this.Seg2D.Start);
                float fPad2 = Vector2.Distance(vOrigin, this.Seg2D.End);
                float fMinPad = fPad < fPad2 ? fPad : fPad2;
                Vector2 vPointStart = new Vector2(fMinPad, 0);
                Vector2 vPointEnd = new Vector2(vPointStart.x + this.Seg2D.GetLength(), 0);
                Vector2 vPointStart2 = new Vector2(vPointStart.x, vPointStart.y - this.Height);
                Vector2 vPointEnd2 = new Vector2(vPointEnd.x, vPointEnd.y - this.Height);
                Vector2[] points = new Vector2[]
                {
                    vPointStart,
                    vPointStart2,
                    vPointEnd2,
                    vPointEnd
                };
                this.Polygon = new Polygon();
                this.Polygon.AddContour(new VertexList(points), false);
            }
        }

        /// <summary>
        /// Height times segment length.
        /// </summary>
        public float GetAcreage()
        {
            return this.Height * this.Seg2D.GetLength();
        }
    }
}
