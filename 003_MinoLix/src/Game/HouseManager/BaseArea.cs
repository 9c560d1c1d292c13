/*
 * Holds an area's outline as a GPC polygon of solid and hole contours and provides the operations
 * on it that derived areas share: building it from a point list, clipping it, reading contours,
 * computing acreage and producing triangle strips for drawing. Acreage is cached in m_fRealAcreage
 * and changes only when CaculateAcreage runs, directly or through GetRealtimeAcreage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MinoLix.OM;
using MinoLix.GPCWrapper;
using MinoLix.DatabaseTableObj;
using MinoLix.DescribeMgr;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// Base Area , Indoor's floor ,Ceil etc data.
    /// </summary>
    public class BaseArea : LogicObject
    {
        protected Polygon m_InnerPoly;		///<  polygon, contain many vertexlist
        protected float m_fRealAcreage = 0;		///<  acreage of area.

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="points">多边形顶点集合</param>
        public virtual void Init(List<Vector2> points)
        {
            // Works on a copy so the caller's list is neither merged nor reversed.
            List<UnityEngine.Vector2> wallPoints = new List<UnityEngine.Vector2>(points);
            // Points closer than 0.001 to being collinear are merged so straight edges keep only
            // their end vertices.
            wallPoints = CGMath.MergeCollinearPoints(wallPoints, 0.001f);

            // Contours are stored counter-clockwise, which other code depends on when building brushes.
            if (!CGMath.IsPolygonInClockOrder(wallPoints))
            {
                wallPoints.Reverse();
            }
            Vector2[] vertices = wallPoints.ToArray();
            // Any previous polygon, including its holes, is replaced by this single contour.
            m_InnerPoly = new Polygon();
            m_InnerPoly.AddContour(new VertexList(vertices), false);
        }

        public bool IsValid()
        {
            return (m_InnerPoly != null) && (m_InnerPoly.NofContours > 0);
        }

        /// <summary>
        /// copy of inner-poly
        /// </summary>
        /// <returns></returns>
        public Polygon GetPolygonCopy()
        {
            if (m_InnerPoly == null)
            {
                return null;
            }
            return m_InnerPoly.Copy();
        }
        public Polygon GetPolygon()
        {
            // Returns the live polygon, so changes made through it alter the area itself;
            // GetPolygonCopy avoids that.
            return m_InnerPoly;
        }

        public List<Vector2> GetInnerPoints()
        {
            return m_InnerPoly.GetContourNotHole(0).ToList();
        }

        /// <summary>
        /// 获取全部点集（包含镂空墙面）
        /// </summary>
        /// <returns></returns>
        public List<List<Vector2>> GetAllPoints()
        {
            List<List<Vector2>> allPoints = new List<List<Vector2>>();

            for (int i = 0; i < m_InnerPoly.NofContours; i++)
            {
                // Hole contours are included, unlike GetInnerPoints.
                List<Vector2> points = m_InnerPoly.GetContour(i).ToList();
                allPoints.Add(points);
            }

            return allPoints;
        }

        /// <summary>
        /// 切割面。
        /// </summary>
        /// <param name="polygon">切割面所用的多边形框</param>
        public void Cut(Polygon polygon)
        { 
            // The difference result replaces the outline; the cached acreage stays stale until
            // CaculateAcreage runs.
            m_InnerPoly = GpcWrapper.Clip(GpcOperation.GPC_DIFF, m_InnerPoly, polygon);
        }

        public void Cut(Polygon polygon, GpcOperation ope)
        {
            m_InnerPoly = GpcWrapper.Clip(ope, m_InnerPoly, polygon);
        }

        /// <summary>
        /// 计算面积。
        /// </summary>
        protected float CaculateAcreage()
        {         
            m_fRealAcreage = 0;
            for (int i = 0; i < m_InnerPoly.NofContours; i++)
            {
                if (m_InnerPoly.ContourIsHole[i])
                {
                    // Holes subtract: a solid contour of area 100 with a hole of area 4 gives 96.
                    m_fRealAcreage -= CGMath.PolyArea(m_InnerPoly.GetContour(i));                   
                }
                else
                {
                    m_fRealAcreage += CGMath.PolyArea(m_InnerPoly.GetContour(i));
                }
            }
            return m_fRealAcreage;
        }

        /// <summary>
        /// 获取面积
        /// </summary>
        public float GetAcreage()
        {
            // Returns the cached value from the last calculation without recomputing it.
            return m_fRealAcreage;
        }

        public float GetOuterPolyAcreage()
        {
            if(m_InnerPoly != null && m_InnerPoly.NofContours > 0)
            {
                return CGMath.PolyArea(m_InnerPoly.GetContourNotHole(0));
            }

            return 0;
        }

        /// <summary>
        /// 重新计算并获取面积。
        /// </summary>
        /// <returns>The realtime acreage.</returns>
        public float GetRealtimeAcreage()
        {
            CaculateAcreage();
            return m_fRealAcreage;
        }

        /// <summary>
        /// 获取绘制数据。
        /// </summary>
        /// <returns>面的绘制数据源</returns>
        public Tristrip GetDrawData()
        {
            if (m_InnerPoly == null)
            {
                return null;
            }

            return m_InnerPoly.ToTristrip();
        }
    }
}
