namespace alteNex.selroRex
{
    public enum BrushType { Add = 1, Sub = 2 }

    public enum TexcoordMeatureType { Measured = 0, Fixed = 1, FixedMeasured = 2 }

    public enum TextureMapping { Half, Full, Distance }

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
