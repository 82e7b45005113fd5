using System;
using System.Linq;
using System.Collections.Generic;

using Core;

/// <summary>
/// Keeps the scheduled notifications by id. An id is a new Guid, so ids stay unique across launches.
/// </summary>
public class AndroidLocalNotifier : ILocalNotifier {
	private IDictionary<string, Notification> Scheduled = new Dictionary<string, Notification>();
	
#region ILocalNotifier implementation
	public string scheduleLocalNotification (Notification notification)
	{
		string id = Guid.NewGuid().ToString();
		Scheduled[id] = notification;
		return id;
	}
	public void removeNotification (Notification notification)
	{
		foreach (var id in Scheduled.Where(n => n.Value == notification).Select(n => n.Key).ToList())
			Scheduled.Remove(id);
	}
	public void removeNotification (string id)
	{
		Scheduled.Remove(id);
	}
	public void cancelAllLocalNotifications ()
	{
		Scheduled.Clear();
	}
	/// <summary>
	/// Drops the notifications whose time has come, which the device has delivered.
	/// </summary>
	public void clearLocalNotifications ()
	{
		foreach (var id in Scheduled.Where(n => n.Value.time.ToUniversalTime() <= DateTime.UtcNow).Select(n => n.Key).ToList())
			Scheduled.Remove(id);
	}
	public IEnumerable<Notification> getNotifications ()
	{
		return Scheduled.Values.ToList();
	}
#endregion
}
