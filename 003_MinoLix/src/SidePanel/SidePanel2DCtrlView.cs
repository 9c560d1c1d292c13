namespace MinoLix.SidePanel
{
    /// <summary>
    /// Side panels of the 2D floor-plan editor (prefab SidePanel2DCanvas).
    /// </summary>
    public class SidePanel2DCtrlView : SidePanelCtrlView
    {
    }
}
