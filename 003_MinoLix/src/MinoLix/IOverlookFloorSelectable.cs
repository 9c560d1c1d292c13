namespace MinoLix
{
    /// <summary>
    /// An overlook state that can show one floor or all of them.
    /// </summary>
    public interface IOverlookFloorSelectable
    {
        void LookOneFloor();

        void LookAllFloor();
    }
}
