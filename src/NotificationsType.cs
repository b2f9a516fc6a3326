/// <summary>
/// Notification tones Positive, Negative and Neutral, numbered implicitly from 0 to 2.
/// </summary>
public enum NotificationsType
{
    Positive,
    Negative,
    Neutral
}
