/*
 * Choice of render engine: NONE is zero, followed by HRAY and VRAY.
 */
namespace MinoLix
{
    public enum ERenderEngine
    {
        NONE = 0,
        HRAY,
        VRAY,
    }
}
