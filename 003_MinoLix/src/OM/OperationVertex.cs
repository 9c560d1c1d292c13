/*
 * Models a graph vertex as a 2D position, a Guid, a sequence ID from a static counter, and an
 * ordered list of linked neighbours. PushLinked keeps the neighbours after the first one sorted by
 * CompareAngle around this vertex, with the first-linked neighbour as reference. GetPreLinked,
 * GetNextLinked and GetNearbyPointPair walk that order cyclically. Equals compares positions
 * within 0.001, while == stays reference equality and is what the link helpers use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MinoLix.OM
{
public class OperationVertex
{

    public int ID
    {
        get
        {
            return m_nVertexIndex;
        }
    }

	/// <summary>
	/// Incremented by every non-temporary construction, so IDs start at 1. Temporary vertices keep
	/// -1.
	/// </summary>
	private static int s_nVertexIndex = 0;
	//constructor
	internal  OperationVertex(Vector2 vPoint, bool bTemp = false) 
	{
	    if (!bTemp)
	    {
            s_nVertexIndex++;
            m_nVertexIndex = s_nVertexIndex;
	    }
        m_vPoint = vPoint;
    }
	static public OperationVertex	DeepCopy(OperationVertex opVertex)
	{
		// The constructor still advances the static counter, but the copy then takes the source's
		// Guid and ID. Links are not copied.
		OperationVertex opVert = new OperationVertex(opVertex.GetVector());
		opVert.m_Guid = opVertex.m_Guid;
        opVert.m_nVertexIndex = opVertex.m_nVertexIndex;
        
        return opVert;
	}

	public override bool Equals(object o)
	  {
	    OperationVertex v = o as OperationVertex;
	    if (v == null)
	    {
	      return false;
	    }
	    if (this == v)
        {
            return true;
        }
        // Distinct objects count as equal when their positions match within 0.001.
        return CGMath.IsSameVector(v.GetVector(), m_vPoint, 0.001f);
	  }

	public System.Guid GetGuid()
	{
		return m_Guid;
	}
    public void     SetLinkedOpVertex(List<OperationVertex> linkedOpVertexes)
    {
        // Appends without duplicate checks or sorting, so the caller's order is kept as given.
        m_arrLinkedVertex.AddRange(linkedOpVertexes);
    }
    public Vector2 GetVector()
    {
        return m_vPoint;
    }

    public void SetVector(Vector2 vPos)
    {
        m_vPoint = vPos;
    }

    private class CompareAngle : IComparer<OperationVertex>
    {
        public CompareAngle(OperationVertex v)
        {
            vThis = v;
        }

        /// <summary>
        /// Orders neighbours by the sign of their 2D cross product with the direction to linked
        /// index 0. Positive-side vectors come first, collinear ones next, then negative-side ones.
        /// Within a side, ties are broken by the dot product with that direction: ascending on the
        /// positive side, descending on the negative side. For example, on the positive side dots
        /// of -0.5 and 0.5 put the -0.5 vector first.
        /// </summary>
        public int Compare(OperationVertex v1, OperationVertex v2)
        {
            if (v1 == v2)
            {
                return 0;
            }
            float fTolerance = 0.0001f;
            Vector2 vLine, v1Dir, v2Dir;
            float fV1Cross, fV2Cross;
            Vector2 v = vThis.m_arrLinkedVertex[0] - vThis;
            vLine = v.normalized;
            v = (v1 - vThis);
            v1Dir = v.normalized;            
            v = (v2 - vThis);
            v2Dir = v.normalized;
            fV1Cross = CGMath.VectorCross(vLine, v1Dir);
            fV2Cross = CGMath.VectorCross(vLine, v2Dir);
            if (fV1Cross > fTolerance && fV2Cross < -fTolerance)
            {
                return -1;
            }
            if (fV2Cross > fTolerance && fV1Cross < -fTolerance)
            {
                return 1;
            }
            // A collinear v1 sorts after a positive-side v2 and before any other v2, including
            // another collinear one.
            if (CGMath.IsZeroFloat(fV1Cross, fTolerance))
            {
                if (fV2Cross > fTolerance)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            if (CGMath.IsZeroFloat(fV2Cross, fTolerance))
            {
                if (fV1Cross > fTolerance)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            vLine.Normalize();
            float dot1 = Vector2.Dot(vLine, v1Dir.normalized);
            float dot2 = Vector2.Dot(vLine, v2Dir.normalized);
            bool bFlag = (fV1Cross > fTolerance && fV2Cross > fTolerance);
            if (dot1 < dot2)
            {
                return bFlag ? -1 : 1;
            }
            else if (dot1 > dot2)
            {
                return bFlag ? 1 : -1;
            }
            return 0;
        }

        OperationVertex vThis;
    }
    /// <summary>
    /// Returns the neighbours before and after vTest in cyclic order. For example, with links
    /// [A,B,C] and vTest A it returns [C,B]. With exactly two links only the previous one is
    /// returned, since it is also the next. The result is empty when there are fewer than two links
    /// or vTest is not linked.
    /// </summary>
    public List<OperationVertex> GetNearbyPointPair(OperationVertex vTest)
    {
        if (m_arrLinkedVertex.Count < 2)
        {
            return new List<OperationVertex>();
        }
        int nIndex = m_arrLinkedVertex.FindIndex(v =>
        {
            if (v == vTest)
            {
                return true;
            }
            return false;
        });
        if (nIndex < 0)
        {
            return new List<OperationVertex>();
        }
        List<OperationVertex> opPointPair = new List<OperationVertex>();

        int nPreIdx = nIndex == 0? m_arrLinkedVertex.Count - 1: nIndex - 1;
        opPointPair.Add(m_arrLinkedVertex[nPreIdx]);
        if (m_arrLinkedVertex.Count > 2)
        {
            int nNextIdx = (nIndex + 1) % m_arrLinkedVertex.Count;
            opPointPair.Add(m_arrLinkedVertex[nNextIdx]);
        }
        return opPointPair;
    }

    public int PushLinked(OperationVertex vertex)
    {
        // Rejects a vertex that is already linked by reference, or one at this vertex's own
        // position.
        if (!IsLinked(vertex) && !Equals(vertex))
        {
            m_arrLinkedVertex.Add(vertex);
            if (m_arrLinkedVertex.Count > 2)
            {
                // Index 0 is left out of the sort because it is the reference direction for
                // CompareAngle. Sorting starts at three links, since a single element after index
                // 0 needs no order.
                m_arrLinkedVertex.Sort(1, m_arrLinkedVertex.Count - 1, new CompareAngle(this));
            }
        }
        // Returns the vertex's index after sorting. It is -1 when the vertex was rejected for
        // sharing this position and is not already linked.
        return GetLinkedIndex(vertex);
    }

    public int PopLinked(OperationVertex vertex)
    {
        // The rest are not re-sorted, so removing index 0 leaves them ordered against the old
        // reference neighbour.
        int nIdx = GetLinkedIndex(vertex);
        if (nIdx > -1)
        {
            m_arrLinkedVertex.RemoveAt(nIdx);
        }
        return nIdx;
    }

    public int GetLinkedIndex(OperationVertex vertex)
    {
        return m_arrLinkedVertex.FindIndex(vTest => vTest == vertex);
    }

    public OperationVertex GetPreLinked(int nIndex)
    {
        if (m_arrLinkedVertex.Count == 0)
        {
            return null;
        }
        // Out-of-range indices are clamped first, and index 0 wraps to the last entry. For
        // example, with three links, nIndex 5 clamps to 2 and returns entry 1.
        nIndex = Mathf.Clamp(nIndex, 0, m_arrLinkedVertex.Count - 1);
        return m_arrLinkedVertex[nIndex < 1 ? m_arrLinkedVertex.Count - 1 : nIndex - 1];
    }

    public OperationVertex GetNextLinked(int nIndex)
    {
        if (m_arrLinkedVertex.Count == 0)
        {
            return null;
        }
        nIndex = Mathf.Clamp(nIndex, 0, m_arrLinkedVertex.Count - 1);
        // Clamping then modulo wraps the last entry to 0. For example, nIndex -1 clamps to 0 and
        // returns entry 1.
        return m_arrLinkedVertex[(nIndex + 1) % m_arrLinkedVertex.Count];
    }

    public bool IsLinked(OperationVertex vertex)
    {
        return m_arrLinkedVertex.FindIndex(test => test == vertex) > -1;
    }

    public List<OperationVertex> GetLinkedVertices()
    {
        List<OperationVertex> opList = new List<OperationVertex>();
        // A copy, so callers cannot reorder or change the links through it.
        opList.AddRange(m_arrLinkedVertex);
        return opList;
    }

    public int GetLinkedCount()
    {
        return m_arrLinkedVertex.Count;
    }

    public void Sort()
    {
        // Recomputes neighbour order, for example after positions have moved. It follows the same
        // rule and threshold as PushLinked.
        if (m_arrLinkedVertex.Count > 2)
        {
            m_arrLinkedVertex.Sort(1, m_arrLinkedVertex.Count - 1, new CompareAngle(this));
        }
    }

    public override string ToString()
    {
        return (m_vPoint.ToString("f3") + ", id: " + m_nVertexIndex + ", linked count: " + m_arrLinkedVertex.Count);
    }

    public override int GetHashCode()
    {
        // Stays reference-based, so hashed collections keyed by vertices group them by identity,
        // not by the position test in Equals.
        return base.GetHashCode();
    }

    /// <summary>
    /// Yields a Vector2, not a vertex. CompareAngle relies on this to form direction vectors.
    /// </summary>
    public static Vector2 operator- (OperationVertex v1, OperationVertex v2)
    {
        return v1.GetVector() - v2.GetVector();
    }

    public static Vector2 operator+ (OperationVertex v1, OperationVertex v2)
    {
        return v1.GetVector() + v2.GetVector();
    }
    //data
    private int m_nVertexIndex = -1;
	private System.Guid 	m_Guid = System.Guid.NewGuid();
	private	Vector2			m_vPoint = Vector2.zero;
    private List<OperationVertex> m_arrLinkedVertex = new List<OperationVertex>();
}
}
