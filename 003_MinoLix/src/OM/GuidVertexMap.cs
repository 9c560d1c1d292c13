/*
 * Keeps graph vertices in three structures that must stay in step: a list, a TraceNode list
 * aligned index for index with it, and a Guid lookup. Add, remove and clear update all three
 * together. AddVertex merges points within 0.001 of an existing vertex, while PrivateAddVertex
 * always creates a new one. DeepCopy rebuilds the vertices and rewires their links to the copies
 * by Guid. GetShortestPath runs a level-by-level search over the TraceNodes, following each
 * vertex's linked list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.OM
{

public class GuidVertexMap
{
    public GuidVertexMap()
    {

    }

    /// <summary>
    /// Copies the containers only, so both maps share the same vertex and TraceNode objects,
    /// including their links and trace flags.
    /// </summary>
    public GuidVertexMap(GuidVertexMap vMap)
    {
        m_arrVertex = new List<OperationVertex>(vMap.m_arrVertex);
        m_TraceNodes = new List<TraceNode>(vMap.m_TraceNodes);
        m_mapVertex = new Dictionary<Guid, OperationVertex>(vMap.m_mapVertex);
    }

    static public GuidVertexMap DeepCopy(GuidVertexMap vertexMap)
    {
        GuidVertexMap copy = new GuidVertexMap();
        int nCount = vertexMap.m_arrVertex.Count;
        for (int i = 0; i < nCount; ++i)
        {
            // The first pass creates every copy, keeping the Guid and ID, and gives it a fresh,
            // untraced TraceNode. Links can only be resolved once all copies exist, which is why a
            // second pass follows.
            OperationVertex opVertex = OperationVertex.DeepCopy(vertexMap.m_arrVertex[i]);
            copy.m_arrVertex.Add(opVertex);
            copy.m_mapVertex[opVertex.GetGuid()] = opVertex;
            copy.m_TraceNodes.Add(new TraceNode(opVertex));
        }

        for (int j = 0; j < nCount; ++j)
        {
            List<OperationVertex> linkedVertices = new List<OperationVertex>();
            OperationVertex curVertex = vertexMap.m_arrVertex[j];
            List<OperationVertex> srcLinkedVertices = curVertex.GetLinkedVertices();
            for(int _i = 0; _i < srcLinkedVertices.Count; ++_i)
            {
                // Each source neighbour is looked up by Guid, so copied links point at copies
                // rather than at the source vertices. Link order is kept because the copy's list
                // starts empty.
                linkedVertices.Add(copy.GetVertex(srcLinkedVertices[_i].GetGuid()));
            }
            OperationVertex tmpVertex = copy.GetVertex(curVertex.GetGuid());
            tmpVertex.SetLinkedOpVertex(linkedVertices);
        }
        return copy;
    }

    public OperationVertex AddVertex(Vector2 vPoint)
    {
        // A point within 0.001 of an existing vertex returns that vertex, so repeated adds at one
        // position yield a single shared object.
        int nIndex = GetVertexIndex(vPoint, 0.001f);
        if (nIndex >= 0)
        {
            return m_arrVertex[nIndex];
        }
        OperationVertex vertex = new OperationVertex(vPoint);
        m_arrVertex.Add(vertex);
        m_mapVertex[vertex.GetGuid()] = vertex;
        m_TraceNodes.Add(new TraceNode(vertex));
        return vertex;
    }

    public OperationVertex PrivateAddVertex(Vector2 vPoint)
    {
        // Skips the position check, so several vertices may share a position. Lookups by position
        // then return the first of them in list order.
        OperationVertex vertex = new OperationVertex(vPoint);
        m_arrVertex.Add(vertex);
        m_mapVertex[vertex.GetGuid()] = vertex;
        m_TraceNodes.Add(new TraceNode(vertex));

        return vertex;
    }

    public void RemoveVertex(OperationVertex point)
    {
        // Found by reference. The TraceNode at the same index is removed too, which relies on the
        // two lists staying aligned.
        int nIndex = GetVertexIndex(point);
        if (nIndex != -1)
        {
            m_arrVertex.RemoveAt(nIndex);
            m_TraceNodes.RemoveAt(nIndex);
            m_mapVertex.Remove(point.GetGuid());
        }
    }

    public void Clear()
    {
        m_mapVertex.Clear();
        m_TraceNodes.Clear();
        m_arrVertex.Clear();
    }

    public OperationVertex GetVertex(Guid guid)
    {
        if (m_mapVertex.ContainsKey(guid))
        {
            return m_mapVertex[guid];
        }
        return null;
    }

    public OperationVertex this[Guid guid]
    {
        get
        {
            return GetVertex(guid);
        }
    }
    public OperationVertex this[Vector2 vPoint]
    {
        get
        {
            int nIndex = GetVertexIndex(vPoint, 0.001f);
            if (nIndex >= 0)
            {
                return m_arrVertex[nIndex];
            }
            return null;
        }
    }

    public OperationVertex this[int nIndex]
    {
        get
        {
            // A plain list index, so an out-of-range value throws.
            return m_arrVertex[nIndex];
        }
    }
        
    public bool Contains(Vector2 vPoint)
    {
        return GetVertexIndex(vPoint, 0.001f) >= 0;
    }

    public bool Contains(Guid guid)
    {
        return m_mapVertex.ContainsKey(guid);
    }
    
    public List<OperationVertex> GetVertexList()
    {
        // Returns a copy, so callers can change the list without altering the map.
        List<OperationVertex> arrRet = new List<OperationVertex>();
        arrRet.AddRange(m_arrVertex);
        return arrRet;
    }

    public void TurnOver(Func<Vector2, Vector2> cbChange)
    {

        // Moves positions in place. Guid lookups are unaffected, but position lookups use the new
        // coordinates afterwards. Link order in each vertex is not recomputed here;
        // OperationVertex.Sort does that.
        for (int i = 0; i < m_arrVertex.Count; ++i)
        {
            Vector2 vPoint = m_arrVertex[i].GetVector();
            Vector2 vTurned = cbChange(vPoint);
            m_arrVertex[i].SetVector(vTurned);
        }
    }

    public List<Vector2> GetVectors()
    {
        List<Vector2> arrVec = new List<Vector2>();
        for (int i = 0; i < m_arrVertex.Count; ++i)
        {
            arrVec.Add(m_arrVertex[i].GetVector());
        }

        return arrVec;
    }
    //Get points list if possible, or return a empty
    public List<OperationVertex> GetShortestPath(OperationVertex from, OperationVertex to)
    {
        List<OperationVertex> arrRet = new List<OperationVertex>();
        // Vertices are located with Equals, so a vertex at the same position within 0.001 matches
        // even if it is a different object. The method returns an empty list when either one is
        // not found.
        int nFromIndex = GetTraceNodeIndex(from);
        int nToIndex = GetTraceNodeIndex(to);
        if(-1 == nFromIndex || -1 == nToIndex)
        {
            return arrRet;
        }
        for (int i = 0; i < m_TraceNodes.Count; ++i)
        {
            // Clears the visited flags left by any earlier search.
            m_TraceNodes[i].Reset();
        }
        List<List<TraceNode>> arrTrace = new List<List<TraceNode>>();
        List<TraceNode> trace = new List<TraceNode>();
        trace.Add(m_TraceNodes[nFromIndex]);
        m_TraceNodes[nFromIndex].Trace();
        arrTrace.Add(trace);
        // During the first round the target itself is excluded, so the direct edge from-to is
        // never used. A pair joined only by that edge yields an empty list.
        OperationVertex except = m_arrVertex[nToIndex];
        int nCount = 1;
        while (arrTrace.Count > 0 && nCount < m_TraceNodes.Count)
        {
            List<List<TraceNode>> arrDelayedRemove = new List<List<TraceNode>>();
            // Only the traces that existed when the round began are expanded, because the start
            // index is fixed before new traces are appended. Each round therefore extends every
            // path by one edge. For example, with A linked to B and C, and B linked to D: round 1
            // gives [A,B] and [A,C], and round 2 gives [A,B,D].
            for (int i = arrTrace.Count - 1; i > -1; --i)
            {
                trace = arrTrace[i];
                TraceNode node = trace[trace.Count - 1];
                for(int j = 0; j < m_TraceNodes.Count; ++j)
                {
                    // A node is marked traced as soon as one path reaches it, so later paths
                    // cannot reuse it and every vertex joins at most one path.
                    if (node.TestReach(m_TraceNodes[j], except))
                    {
                        List<TraceNode> newTrace = new List<TraceNode>();
                        newTrace.AddRange(trace);
                        newTrace.Add(m_TraceNodes[j]);
                        m_TraceNodes[j].Trace();
                        ++nCount;
                        arrTrace.Add(newTrace);
                        if (to == m_TraceNodes[j].GetVertex())
                        {
                            break;
                        }
                    }
                }
                if (m_TraceNodes[nToIndex].IsTraced())
                {
                    break;
                }
                else
                {
                    // Expanded traces are removed only after the loop, so the indices being
                    // iterated stay valid.
                    arrDelayedRemove.Add(trace);
                }
            }
            if (m_TraceNodes[nToIndex].IsTraced())
            {
                break;
            }
            for(int i = 0; i < arrDelayedRemove.Count; ++i)
            {
                arrTrace.Remove(arrDelayedRemove[i]);
            }
            except = null;
        }

        // Once the target is reached, the last trace added ends at it. If the search runs out of
        // traces without reaching it, the list is empty and so is the result.
        if (arrTrace.Count > 0)
        {
            List<TraceNode> lts = arrTrace[arrTrace.Count - 1];
            for(int i = 0; i < lts.Count; ++i)
            {
                arrRet.Add(lts[i].GetVertex());
            }
        }

        return arrRet;
    }

    /// <summary>
    /// Linear search comparing positions through CGMath.IsSameVector with the given tolerance. It
    /// returns -1 when nothing matches.
    /// </summary>
    public int GetVertexIndex(Vector2 vPoint, float fTolerance)
    {
        return m_arrVertex.FindIndex(
            vertex => CGMath.IsSameVector(vertex.GetVector(), vPoint, fTolerance)
        );
    }

    private int GetVertexIndex(OperationVertex vPoint)
    {
        return m_arrVertex.FindIndex(
            vertex => vertex == vPoint
        );
    }

    private int GetTraceNodeIndex(OperationVertex vertex)
    {
        return m_TraceNodes.FindIndex(
            node => node.GetVertex().Equals(vertex)
        );
    }

    /// <summary>
    /// m_arrVertex and m_TraceNodes are index-aligned, and m_mapVertex holds the same vertices
    /// keyed by Guid.
    /// </summary>
    private List<OperationVertex> m_arrVertex = new List<OperationVertex>();
    private List<TraceNode> m_TraceNodes = new List<TraceNode>();
    private Dictionary<Guid, OperationVertex> m_mapVertex = new Dictionary<Guid, OperationVertex>();
}
}
