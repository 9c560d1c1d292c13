// Engine stand-in: UnityEngine.Material and Shader; a material keeps the values it is given, by property name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // Properties of the engine's Standard shader, which every material is taken to have.
        private static readonly HashSet<string> s_Standard = new HashSet<string>
        {
            "_Color", "_MainTex", "_Cutoff", "_Glossiness", "_Metallic", "_BumpMap", "_EmissionColor", "_Mode", "_SrcBlend", "_DstBlend", "_ZWrite"
        };

        private Shader m_Shader;
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector4> m_TextureST = new Dictionary<string, Vector4>();
        private HashSet<string> m_Keywords = new HashSet<string>();
        private int m_RenderQueue = -1;
        // The Renderer that made this material as its own copy (see Renderer.material).
        internal Renderer m_Owner;

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_TextureST = new Dictionary<string, Vector4>(source.m_TextureST);
            m_Keywords = new HashSet<string>(source.m_Keywords);
            m_RenderQueue = source.m_RenderQueue;
            name = source.name;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetST("_MainTex", GetTextureScale("_MainTex"), value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetST("_MainTex", value, GetTextureOffset("_MainTex")); } }

        // Geometry (2000) unless set.
        public int renderQueue { get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; } set { m_RenderQueue = value; } }

        public bool HasProperty(string name)
        {
            return s_Standard.Contains(name) || m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Textures.ContainsKey(name);
        }

        public Color GetColor(string name)
        {
            Color c;
            if (m_Colors.TryGetValue(name, out c))
            {
                return c;
            }
            return name == "_Color" ? Color.white : Color.clear;
        }

        public void SetColor(string name, Color value) => m_Colors[name] = value;

        public float GetFloat(string name)
        {
            float f;
            return m_Floats.TryGetValue(name, out f) ? f : 0f;
        }

        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetInt(string name, int value) => m_Floats[name] = value;

        public Texture GetTexture(string name)
        {
            Texture t;
            return m_Textures.TryGetValue(name, out t) ? t : null;
        }

        public void SetTexture(string name, Texture value) => m_Textures[name] = value;

        public Vector2 GetTextureScale(string name)
        {
            Vector4 st;
            return m_TextureST.TryGetValue(name, out st) ? new Vector2(st.x, st.y) : Vector2.one;
        }

        public Vector2 GetTextureOffset(string name)
        {
            Vector4 st;
            return m_TextureST.TryGetValue(name, out st) ? new Vector2(st.z, st.w) : Vector2.zero;
        }

        private void SetST(string name, Vector2 scale, Vector2 offset) => m_TextureST[name] = new Vector4(scale.x, scale.y, offset.x, offset.y);

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        public bool SetPass(int pass) => true;
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader s;
            if (!s_Found.TryGetValue(name, out s))
            {
                s = new Shader { name = name };
                s_Found[name] = s;
            }
            return s;
        }
    }
}
