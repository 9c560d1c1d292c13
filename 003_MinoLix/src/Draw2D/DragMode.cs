namespace MinoLix.Draw2D
{
    /// <summary>
    /// What the current 2D plan drag is moving.
    /// </summary>
    public enum DragMode
    {
        None = 0,
        Canvas,             // 当前用于"Corridor"道路的画布拖动
        Wall,               // 墙体拖动
        Corner,             // 转角点
        WinDoor,            // 门窗拖动
        WallHole,           // 墙洞拖动
        Rail,               // 楼梯图片拖动
        DragItemCorner,     // 拖拽模式中，选中item的角度控制方式
        Room,               // 场景分析
        Pillar,             // 柱子
        Flue,               // 烟道
        StairBase,          // 楼梯
        InnerWall,          // 内墙线拖动
    }
}
