namespace MinoLix
{
    /// <summary>
    /// Views shown over the 3D scene.
    /// </summary>
    public enum View3DFlag
    {
        None,
        GoodsContextMenuView,
        GroupContextMenuView,
        WindoorListView
    }
}
