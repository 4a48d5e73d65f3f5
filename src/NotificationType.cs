/// <summary>
/// Picks the colour a Notification is shown in.
/// </summary>
public enum NotificationType
{
    INFO,
    ALERT,
    ERROR
}
