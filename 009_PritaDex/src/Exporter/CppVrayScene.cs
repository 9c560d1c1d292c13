namespace PritaDex.Exporter
{
    /// <summary>
    /// The scene gathered for the ray-traced renderer: the same native scene as CppScene, with its
    /// rendering setting kept beside it.
    /// </summary>
    public class CppVrayScene : CppScene
    {
        CppVrayRenderingSetting m_RenderingSetting;

        public void SetVrayRendingSetting(CppVrayRenderingSetting setting)
        {
            m_RenderingSetting = setting;
        }

        public void AddVrayDirectionalLight(ILightWrapper dirLight)
        {
            AddDirectionalLight(dirLight);
        }

        public void InitVrayPointLights(ILightWrapper[] lights)
        {
            InitPointLights(lights);
        }

        public void InitVraySpotLights(ILightWrapper[] lights)
        {
            InitSpotLights(lights);
        }

        public void InitVrayAreaLights(ILightWrapper[] lights)
        {
            InitAreaLights(lights);
        }
    }
}
