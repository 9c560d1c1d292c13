/*
 * Wraps a CppRing as a logic object and exposes its boundary polygon and outer points. Init must
 * run first, because both getters read through ReleatedRing.
 */
using MinoLix.GPCWrapper;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MinoLix.CPPOPERATIONLAYER
{
    public class ReleatedRingArea : LogicObject
    {
        /// <summary>
        /// 相關聯的環
        /// </summary>
        public CppRing ReleatedRing { get; protected set; }


        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void Init(CppRing ring)
        {
            ReleatedRing = ring;
        }


        /// <summary>
        /// 取得邊界多邊形
        /// </summary>
        public Polygon GetRingPolygon()
        {
            return ReleatedRing.GetPolygon();
        }

        /// <summary>
        /// 取得外圍點
        /// </summary>
        public List<Vector2> GetRingPoints()
        {
            // Takes the first non-hole contour (index 0) of the ring polygon and copies its points
            // into a new list.
            return GetRingPolygon().GetContourNotHole(0).ToList();
        }
    } 
}
