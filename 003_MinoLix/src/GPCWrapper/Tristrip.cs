namespace MinoLix.GPCWrapper
{
    /// <summary>
    /// Triangle strips: in each strip every three consecutive points make a triangle.
    /// </summary>
    public class Tristrip
    {
        private VertexList[] m_Strip = new VertexList[0];

        public Tristrip()
        {
        }

        public Tristrip(VertexList[] strips)
        {
            m_Strip = strips;
        }

        public int NofStrips
        {
            get { return m_Strip.Length; }
        }

        public VertexList[] Strip
        {
            get { return m_Strip; }
        }
    }
}
