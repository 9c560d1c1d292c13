/*
 * A Brush that also carries a BrushData record through its Data property.
 */
using alteNex.selroRex;

namespace MinoLix.Game.selroRex
{
    public class EmBrush : Brush
    {
        public BrushData Data { get; set; }
    }
}
