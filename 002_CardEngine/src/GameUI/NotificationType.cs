/*
 * The kinds of notification; NotificationManager logs the kind with each one.
 */
namespace GameUI
{
    public enum NotificationType
    {
        Information,
    }
}
