// Engine stand-in: UnityEngine.MeshFilter.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        // The filter's own copy of the mesh, made on first use as the engine does.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh { m_Owner = this };
                }
                else if (!ReferenceEquals(m_Mesh.m_Owner, this))
                {
                    m_Mesh = m_Mesh.Copy();
                    m_Mesh.m_Owner = this;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                if (value != null)
                {
                    value.m_Owner = this;
                }
            }
        }
    }
}
