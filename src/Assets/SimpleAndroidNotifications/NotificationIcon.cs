/*
 * Six icon choices for notifications, numbered 0 to 5 by declaration order.
 */
namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon
	{
		Bell,
		Clock,
		Event,
		Heart,
		Message,
		Star
	}
}
