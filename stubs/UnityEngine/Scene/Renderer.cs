// Engine stand-in: UnityEngine.Renderer and MeshRenderer (materials are kept, nothing is drawn).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private bool m_Enabled = true;
        private bool m_ReceiveShadows = true;
        private ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }
        public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }

        public Material sharedMaterial
        {
            get
            {
                return m_Materials.Length > 0 ? m_Materials[0] : null;
            }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials => (Material[])m_Materials.Clone();

        // The renderer's own copy of the first material, made on first use as the engine does.
        public Material material
        {
            get
            {
                return m_Materials.Length > 0 ? Own(0) : null;
            }
            set
            {
                sharedMaterial = value;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Own(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
            }
        }

        private Material Own(int i)
        {
            Material m = m_Materials[i];
            if (m != null && !ReferenceEquals(m.m_Owner, this))
            {
                m = new Material(m) { name = m.name + " (Instance)", m_Owner = this };
                m_Materials[i] = m;
            }
            return m;
        }

        // The world box around the mesh of the object's MeshFilter.
        public Bounds bounds
        {
            get
            {
                MeshFilter f = gameObject.Own<MeshFilter>();
                Mesh mesh = f != null ? f.sharedMesh : null;
                if (mesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                return WorldBounds(mesh.bounds, transform.localToWorldMatrix);
            }
        }

        internal static Bounds WorldBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 c = m.MultiplyPoint3x4(local.center), e = local.extents;
            Vector3 ext = new Vector3(
                System.Math.Abs(m.m00) * e.x + System.Math.Abs(m.m01) * e.y + System.Math.Abs(m.m02) * e.z,
                System.Math.Abs(m.m10) * e.x + System.Math.Abs(m.m11) * e.y + System.Math.Abs(m.m12) * e.z,
                System.Math.Abs(m.m20) * e.x + System.Math.Abs(m.m21) * e.y + System.Math.Abs(m.m22) * e.z);
            return new Bounds(c, ext * 2f);
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }
}
