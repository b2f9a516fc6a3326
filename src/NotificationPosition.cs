/// <summary>
/// Notification placements: Top is 0 and Middle is 1.
/// </summary>
public enum NotificationPosition
{
    Top,
    Middle,
}
