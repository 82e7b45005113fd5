using System;
using UnityEngine;

/// <summary>
/// The badges on the menu buttons.
/// </summary>
public class ButtonNotificationManager : MonoBehaviour
{
	public void UpdateNotifications()
	{
		throw new NotImplementedException("button notifications (issue 11)");
	}
}
