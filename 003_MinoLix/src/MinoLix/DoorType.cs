namespace MinoLix
{
    /// <summary>
    /// Doors by where they stand.
    /// </summary>
    public enum DoorType
    {
        EntryDoor,
        InteriorDoor,
        KitchenAndBathroomDoor
    }
}
