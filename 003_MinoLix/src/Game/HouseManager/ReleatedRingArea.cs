using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.OM;
using MinoLix.GPCWrapper;


namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// 关联墙体圈的面积。
    /// </summary>
    public class ReleatedRingArea : BaseArea
    {
        /// <summary>
        /// The ring is kept only by reference; later ring edits do not update this polygon.
        /// </summary>
        protected Ring m_ReleatedRing;		///<  relative Ring Object. include a list of linepart. no operate ring, no list.
        /// <summary>
        /// 初始化。
        /// </summary>
        /// <param name="ring"></param>
        public virtual void Init(Ring ring)
        {
            m_ReleatedRing = ring;
            // The ring outline is taken as the polygon and then normalised by the base Init.
            List<Vector2> ringPoly = ring.GetPolyon(false);
            base.Init(ringPoly);
        }

        /// <summary>
        /// 获取关联墙体圈。
        /// </summary>
        /// <returns>The ring.</returns>
        public Ring GetRing()
        {
            return m_ReleatedRing;
        }


        /// <summary>
        /// 判断墙体圈是否有用。
        /// </summary>
        /// <returns><c>true</c>, if ring valid was ised, <c>false</c> otherwise.</returns>
        public bool IsRingValid()
        {
            
            return m_ReleatedRing != null && m_ReleatedRing.IsValid() && !m_ReleatedRing.IsDelete();
        }

        /// <summary>
        /// 获取墙体圈的点集合，不含重复基石点（终点和起点属于同一个顶点）。
        /// </summary>
        public List<OperationVertex> GetOperationVertexs()
        {
            // Throws when no ring has been set; check IsRingValid first.
            return m_ReleatedRing.GetVertexArray();
        }
	}
}
