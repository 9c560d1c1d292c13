/*
 * Collects a stair brush's top polygons, those whose ItemName contains "top", and gives their
 * vertices in world space to handrail code. The cache fills on first access and only while empty.
 * Once filled it is not rebuilt if m_Polys changes, and when no top polygons exist the scan
 * repeats on every access. World points come from the brush transform, one list per polygon, and
 * polygons without vertices are left out. ApplyStairData is an empty hook for subclasses.
 */
using System.Collections.Generic;
using UnityEngine;
using alteNex.selroRex;
using MinoLix.Game.Stair;

namespace MinoLix.Game.selroRex
{
    public class StairBrush : EmBrush
    {
        protected List<Polygon> m_TopPolys = new List<Polygon>();

        public List<Polygon> AllTopPolys
        {
            get
            {
                if (this.m_TopPolys.Count < 1)
                {
                    for (int i = 0; i < this.m_Polys.Count; i++)
                    {
                        if (this.m_Polys[i].ItemName.Contains("top"))
                        {
                            this.m_TopPolys.Add(this.m_Polys[i]);
                        }
                    }
                }
                return this.m_TopPolys;
            }
        }

        public List<List<Vector3>> AllWorldTopPolysPoints()
        {
            List<List<Vector3>> mPoints = new List<List<Vector3>>();
            if (AllTopPolys.Count > 0)
            {
                for (int i = 0; i < AllTopPolys.Count; i++)
                {
                    List<Vector3> mTempPoints = new List<Vector3>();
                    Polygon mPolygon = AllTopPolys[i];
                    for (int j = 0; j < mPolygon.Vertices.Count; j++)
                    {
                        // Vertices are stored in local space, so the brush's own transform places
                        // them in the world.
                        Vector3 mPoint = transform.TransformPoint(mPolygon.Vertices[j].point);
                        mTempPoints.Add(mPoint);
                    }
                    if (mTempPoints.Count > 0)
                    {
                        mPoints.Add(mTempPoints);
                    }
                }
            }
            return mPoints;
        }
        public virtual void ApplyStairData(StairBase stair)
        {
        }
    }
}
