using UnityEngine;
using MinoLix.GPCWrapper;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// One piece of a tile preview: its outline in screen space with y negated, the index of its
    /// material in the tile's MatData, and its texture coordinates.
    /// </summary>
    public class DrawData
    {
        public Tristrip Tristrip { get; set; }
        public int MatIdx { get; set; }
        public Vector2[] UVs { get; set; }
    }
}
