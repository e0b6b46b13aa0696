/// <summary>
/// The kind of a local notification. Names are the keys of NotificationsConfig.
/// </summary>
public enum LocalNotificationType
{
    None,
    Ad,
    Retention,
    Shop
}
