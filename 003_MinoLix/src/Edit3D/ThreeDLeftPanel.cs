/*
 * Which left panel is shown in 3D editing: goods, lights, or none.
 */
using UnityEngine.UI;

namespace MinoLix.Edit3D
{
    enum ThreeDLeftPanel
    {
        GoodsPanel = 0,
        LightsPanel,
        None
    }
}
