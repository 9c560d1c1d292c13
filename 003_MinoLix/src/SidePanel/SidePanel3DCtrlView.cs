namespace MinoLix.SidePanel
{
    /// <summary>
    /// Side panels of the 3D editor (prefab SidePanel3DCanvas).
    /// </summary>
    public class SidePanel3DCtrlView : SidePanelCtrlView
    {
    }
}
