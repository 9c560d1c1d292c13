namespace MinoLix.Game.AreaOpe
{
    /// <summary>
    /// What the area editor is doing.
    /// </summary>
    public enum EditMode
    {
        EM_None,
        EM_NewLine,
        EM_NewRect,
        EM_DragLine,
        EM_DragPoint,
        Em_Selected
    }
}
