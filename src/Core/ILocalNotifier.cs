/*
 * Interface over local notifications. Scheduling a notification returns a string, and
 * notifications can be removed by object, by string id, or all at once.
 */
using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Schedules and removes local notifications.
	/// </summary>
	public interface ILocalNotifier
	{
		string scheduleLocalNotification(Notification notification);
		void removeNotification(Notification notification);
		void removeNotification(string id);
		void cancelAllLocalNotifications();
		void clearLocalNotifications();
		IEnumerable<Notification> getNotifications();
	}
}
