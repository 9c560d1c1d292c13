// Stand-in for the Standard Assets SSAO image effect: drawing is not done here, so it only keeps its enabled flag.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
    }
}
