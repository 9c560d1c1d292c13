using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    /// <summary>
    /// A light snapped to line up with others while dragged: the snapped position and the
    /// lights it lines up with, for the guide lines. A value, so that the drag operation's field
    /// reads as not pressed before any drag has set it.
    /// </summary>
    public struct AdsorbData
    {
        public bool IsPress { get; set; }

        public List<Vector3> NearlyPositions { get; set; }

        public Vector3 TargetPosition { get; set; }
    }
}
