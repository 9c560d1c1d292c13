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
        // Other spellings used by the views: open/maximised is Unwind, closed/normal is Shrink.
        Expand = Unwind,
        eOpen = Unwind,
        MaxState = Unwind,
        MAXIMUM = Unwind,
        eClose = Shrink,
        NormalState = Shrink,
    };

    public enum SidePanelType
    {
        /// <summary>
        /// Values are explicit, so they can be stored or compared as integers.
        /// </summary>
        Left = 0,
        Right = 1,
        // Older spellings by the same stored numbers: the single column is the left one.
        Single = Left,
        Double = Right,
    }
}
