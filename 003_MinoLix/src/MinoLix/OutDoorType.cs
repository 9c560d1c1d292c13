namespace MinoLix
{
    /// <summary>
    /// The outdoor scenery shown around the house.
    /// </summary>
    public enum OutDoorType
    {
        Day,
        Night,
        Hide
    }
}
