/*
 * ILocalNotifier whose members all throw NotImplementedException, so any code given this notifier
 * gets an exception from its first scheduling, removal, clearing or listing call.
 */
using System;
using System.Collections.Generic;

using Core;

public class CoreLocalNotifier : ILocalNotifier {
#region ILocalNotifier implementation
	public string scheduleLocalNotification (Notification notification)
	{
		throw new NotImplementedException();
	}
	public void removeNotification (Notification notification)
	{
		throw new NotImplementedException();
	}
	public void removeNotification (string id)
	{
		throw new NotImplementedException();
	}
	public void cancelAllLocalNotifications ()
	{
		throw new NotImplementedException();
	}
	public void clearLocalNotifications ()
	{
        throw new NotImplementedException();
	}
	public IEnumerable<Notification> getNotifications ()
	{
        throw new NotImplementedException();
	}
#endregion
}
