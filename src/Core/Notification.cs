using System;
using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// A local notification, whatever the platform: what it says, when it fires, and its payload.
	/// </summary>
	public class Notification
	{
		public string type;
		public DateTime time;
		public string action;
		public string text;
		public int badgeCount;
		public Dictionary<string, object> data;

		public Notification()
		{
			data = new Dictionary<string, object>();
		}
	}
}
