/*
 * One-key mode state: none, VR, or VR roam.
 */
namespace MinoLix.Game
{
    enum OneKeyState
    {
        None = 0,

        OneKeyVR,
        OneKeyVRRoam,
    }
}
