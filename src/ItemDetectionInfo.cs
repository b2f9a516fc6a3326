/// <summary>
/// Tells whether an item is being held, for those that should not detect a held item.
/// </summary>
public class ItemDetectionInfo : ItemInfo
{
    /// <summary>
    /// The same flag as ItemPickedUp, which picking up and dropping set.
    /// </summary>
    public bool _isHolding => ItemPickedUp;
}
