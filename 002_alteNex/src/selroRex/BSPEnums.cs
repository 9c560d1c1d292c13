namespace alteNex.selroRex
{
    /// <summary>
    /// The native builder subtracts a brush of type 2 and adds any other; the other names are the
    /// callers' names for the same two operations.
    /// </summary>
    public enum BrushType
    {
        Add = 1,
        Sub = 2,
        Additive = Add,
        Addition = Add,
        ADD = Add,
        CSG_ADD = Add,
        CSGADD = Add,
        Type_Add = Add,
        // Stair brushes are added with this type, so it adds.
        DOOR = Add,
        Subtractive = Sub,
        CSG_SUBTRACT = Sub,
        CSGSUBTRACT = Sub,
        CSG_SUBTRACTIVE = Sub,
        Q_BRUSH_SUBTRACT = Sub,
        Type_Subtract = Sub,
        T_DIFFERENCE = Sub,
    }

    public enum TexcoordMeatureType { Measured = 0, Fixed = 1, FixedMeasured = 2 }

    // One byte, as the sphere builder hands it to native code.
    public enum TextureMapping : byte { Half, Full, Distance }

    public enum BuilderType
    {
        Cube = 0,
        PolygonalVolume = 1,
        Cone = 2,
        Cylinder = 3,
        Sphere = 4,
        LinearStair = 5,
        SpiralStair = 6,
        CurvedStair = 7,
        LTypeStair = 8,
        UTypeStair = 9,

        /// <summary>
        /// Values are numbered explicitly and are passed to the builder base, so existing numbers
        /// must stay fixed.
        /// </summary>
        U3TypeStair = 10,
    }

    public enum EStruct_Init { Init }
}
