// Engine stand-in: UnityEngine.Rendering enums (the engine's numbers).
namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }

    public enum CompareFunction
    {
        LessEqual = 4
    }

    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}
