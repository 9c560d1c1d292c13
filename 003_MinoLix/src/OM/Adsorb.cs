/*
 * Holds two plain data carriers. AdsorbInfo pairs a Segment with two OperationVertex references
 * and a validity flag. SegmentSplitInfo collects the distinct vertices lying between a start and
 * an end vertex, and SortSplitPoints then orders them along that segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace MinoLix.OM
{
public class AdsorbInfo
{
    public AdsorbInfo()
    {

    }
    internal AdsorbInfo(Segment seg, OperationVertex horPoint, OperationVertex verPoint, bool valid = false)
    {
        AdsorbSeg = seg;
        HorOpPoint = horPoint;
        VerOpPoint = verPoint;
        bValid = valid;
    }
    public Segment  AdsorbSeg;
    public OperationVertex HorOpPoint;
    public OperationVertex VerOpPoint;
    public bool bValid;
}

public class SegmentSplitInfo
{
    internal  SegmentSplitInfo(OperationVertex Start, OperationVertex End)
    {
        m_Start = Start;
        m_End = End;
    }
    public  void    SetStart(OperationVertex Start)
    {
        m_Start = Start;
        // Taking the new start out of the split points keeps an endpoint from also being listed as
        // an interior split.
        m_arrSegmentPoint.Remove(Start);
    }

    public  void    SetEnd(OperationVertex End)
    {
        m_End = End;
        m_arrSegmentPoint.Remove(End);
    }

    public  bool    IsValid()
    {
        // OperationVertex defines no == or != operator, so this is a reference comparison: two
        // distinct vertex objects at the same position still count as valid.
        return m_Start != m_End;
    }

    public  void AddSplitPoint(OperationVertex SplitPoint)
    {
        if (m_Start != SplitPoint && m_End != SplitPoint)
        {
            // nCount is 1 when the point is already present and 2 otherwise. Only new points,
            // compared by reference, are appended, so endpoints and duplicates are ignored.
            int nCount = -1 != m_arrSegmentPoint.FindIndex(test => test == SplitPoint ) ? 1 : 2;
            if(2 == nCount)
            {
                m_arrSegmentPoint.Add(SplitPoint);
            }
        }
         
    }

    public void SortSplitPoints()
    {
        Vector2 vDir = m_End - m_Start;
        Vector2 vStart = m_Start.GetVector();
        m_arrSegmentPoint.Sort((v1, v2) =>
        {
            Vector2 proj1 = CGMath.ProjectPointToLine(vStart, vDir, v1.GetVector());
            Vector2 proj2 = CGMath.ProjectPointToLine(vStart, vDir, v2.GetVector());
            // The dot product is negative when proj2 lies beyond proj1 as seen from the start. For
            // example, start (0,0), direction (1,0), proj1 (1,0) and proj2 (3,0) give (-1,0)·(2,0)
            // = -2, so v1 sorts first. The comparer never returns 0, so ties fall to 1.
            if (Vector2.Dot(vStart - proj1, proj2 - proj1) < -0.001f)
            {
                return -1;
            }
            return 1;
        });
    }

    internal OperationVertex                m_Start;
    internal OperationVertex                m_End;
    internal List<OperationVertex> m_arrSegmentPoint = new List<OperationVertex>();
}
}
