namespace MinoLix
{
    /// <summary>
    /// A top-view state that can show one floor and place the camera over it.
    /// </summary>
    public interface ITopViewStateFloorSelectable
    {
        void InitFloorAndCamera();
    }
}
