// Engine stand-in: UnityEngine.Light (values kept, nothing lit).
namespace UnityEngine
{
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3,
        Rectangle = 3
    }

    public enum LightShadows
    {
        None = 0,
        Soft = 2
    }

    public enum LightRenderMode
    {
        ForcePixel = 1
    }

    public sealed class Light : Behaviour
    {
        private LightType m_Type = LightType.Point;
        private Color m_Color = Color.white;
        private float m_Intensity = 1f;
        private float m_Range = 10f;
        private float m_SpotAngle = 30f;
        private LightShadows m_Shadows;
        private LightRenderMode m_RenderMode;

        public LightType type { get { return m_Type; } set { m_Type = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
        public float range { get { return m_Range; } set { m_Range = value; } }
        public float spotAngle { get { return m_SpotAngle; } set { m_SpotAngle = value; } }
        public LightShadows shadows { get { return m_Shadows; } set { m_Shadows = value; } }
        public LightRenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
    }
}
