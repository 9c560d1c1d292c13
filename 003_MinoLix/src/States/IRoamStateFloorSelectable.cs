namespace MinoLix.Game.States
{
    /// <summary>
    /// A 3D roam state that can show one floor and place the camera on it.
    /// </summary>
    public interface IRoamStateFloorSelectable
    {
        void InitFloorAndCamera();
    }
}
