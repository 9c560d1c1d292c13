namespace MinoLix.Game
{
    /// <summary>
    /// Unity和C++联合使用的枚举定义
    /// <see cref="WgObject3D.cs"/>
    /// <seealso cref="wgObject.h"/>
    /// </summary>
    public enum PlaceType
    {
        /// <summary>
        /// Shared with native code, so the numbers must match there. Floor through Pillar run from
        /// 0 to 9 in this order.
        /// </summary>
        Floor,          //放置在地面       0
        Wall,           //放置在墙面       1
        Ceiling,        //放置在顶面        2
        DropCeiling,    //放置在吊顶        3
        Unmovable,      //移动时不变化      4
        Diagonal,       //对角线           5
        DoorAndWindow,  //放置在门窗上     6
        SkirtLine,      //踢脚线           7
        SkyBall,        //天空球           8
        Pillar,         //柱子             9
        HandRail=10,    //扶手             10 
        StairRail=11,   //楼梯栏杆          11
        // Not used by native code. FloorHoleArea marks a material resource, which is dragged onto
        // a surface or model rather than placed; the two lights bound the light range of StartLoading.
        FloorHoleArea = 12,
        FloorLand = 13,
        AreaFloor = 14,
        SimpleDropCeiling = 15,
        EmLightPointLamp = 16,
        EmLightAmbientLight = 17,
        /// <summary>
        /// The cabinet parts start at 100 and run on to 104.
        /// </summary>
        FCL_Drawer = 100,//吸塑橱柜抽屉器件
		FCL_DoorFace,   //吸塑橱柜抽屉面器件
		FCL_Handle,     //吸塑橱柜拉手器件
		FCL_Sterilizer, //吸塑橱柜消毒柜器件
		FCL_MicroWave,  //吸塑橱柜微波炉器件

        /// <summary>
        /// GeomCenter and Invalid are fixed at 1000 and 1024, apart from the ranges above.
        /// </summary>
        GeomCenter = 1000,
        Invalid = 1024,
    }
}
