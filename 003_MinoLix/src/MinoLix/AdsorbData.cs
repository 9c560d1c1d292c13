using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    /// <summary>
    /// A light snapped to line up with others while dragged: the snapped position and the
    /// lights it lines up with, for the guide lines.
    /// </summary>
    public class AdsorbData
    {
        public bool IsPress { get; set; }

        public List<Vector3> NearlyPositions { get; set; } = new List<Vector3>();

        public Vector3 TargetPosition { get; set; }
    }
}
