/*
 * Wraps one vertex with a visited flag for GetShortestPath's search. Reset clears the flag before
 * a search, and Trace sets it when a path reaches the node. TestReach admits only unvisited,
 * directly linked nodes other than an excluded vertex.
 */
namespace MinoLix.OM
{
    internal class TraceNode
    {
        public TraceNode(OperationVertex vertex)
        {
            m_Vertex = vertex;
        }

        static public TraceNode DeepCopy(TraceNode traceNoed)
        {
            // The copy shares the same vertex object; only the flag is duplicated.
            TraceNode node = new TraceNode(traceNoed.m_Vertex);
            node.m_bTraced = traceNoed.m_bTraced;
            return node;
        }
        public void Trace()
        {
            m_bTraced = true;
        }
        public bool IsTraced()
        {
            return m_bTraced;
        }

        public void Reset()
        {
            m_bTraced = false;
        }

        public OperationVertex GetVertex()
        {
            return m_Vertex;
        }

        public bool TestReach(TraceNode node, OperationVertex except)
        {
            // The excluded vertex is compared by reference, so a null except excludes nothing.
            // Reach checks only this node's own link list.
            return  !node.IsTraced() && 
                    node.GetVertex() != except && 
                    m_Vertex.IsLinked(node.GetVertex());
        }

        private OperationVertex m_Vertex;
        private bool m_bTraced;
    }
}
