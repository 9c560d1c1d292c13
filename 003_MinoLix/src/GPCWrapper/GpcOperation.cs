namespace MinoLix.GPCWrapper
{
    /// <summary>
    /// The clipping operations, with the several spellings the callers use.
    /// </summary>
    public enum GpcOperation
    {
        Difference = 0,
        Intersection = 1,
        XOR = 2,
        Union = 3,

        DIFFERENCE = Difference,
        GPC_DIFF = Difference,
        GPC_OP_DIFF = Difference,
        INTERSECTION = Intersection,
        GPC_INT = Intersection,
        UNION = Union,
        GPC_UNION = Union
    }
}
