using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;

namespace MinoLix.SidePanel
{
    /// <summary>
    /// None is never set by SidePanelItem, which only uses Shrink and Unwind.
    /// </summary>
    public enum SidePanelScaleState
    {
        None,
        Shrink,
        Unwind,
    };

    public enum SidePanelType
    {
        /// <summary>
        /// Values are explicit, so they can be stored or compared as integers.
        /// </summary>
        Left = 0,
        Right = 1,
    }
}
