/*
 * Camera modes: roam, overlook and top view, with NONE as zero.
 */
namespace MinoLix
{
    public enum ECameraType
    {
        NONE    = 0,
        Roam    = 1,
        OverLook = 2,
        TopView = 3,
    }
}
