/*
 * Bit-flag codes for point, segment and ring removal, addition and movement, and curve updates;
 * values can be OR-combined.
 */
namespace MinoLix.CPPOPERATIONLAYER
{
    public enum OpeLayerEvent
    {
        LE_PointRemove = 0x01,
        LE_SegmentRemove = 0x02,
        LE_RingRemove = 0x08,
        LE_PointAdd = 0x10,
        LE_SegmentAdd = 0x20,
        LE_RingAdd = 0x80,
        LE_PointMove = 0x100,
        LE_SegmentMove = 0x200,
        LE_RingMove = 0x800,
        lE_CurveUpdate = 0x1000
    }
}
