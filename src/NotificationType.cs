/// <summary>
/// Notification kinds; None comes last at 2, not at 0.
/// </summary>
public enum NotificationType
{
    Information,
    Warning,
    None
}
