using Core;

/// <summary>
/// Remote notifications where no push service is reachable: registration starts and then fails,
/// so no device token is ever set and nothing is received.
/// </summary>
public class EditorRemoteNotificationsManager : IRemoteNotificationsManager {
	
	#region IRemoteNotificationsManager implementation
	public event OnRemoteNotificationRegistrationStartHandler OnRemoteNotificationRegistrationStart;
	public event OnRemoteNotificationRegistrationSuccessHandler OnRemoteNotificationRegistrationSuccess;
	public event OnRemoteNotificationRegistrationFailedHandler OnRemoteNotificationRegistrationFailed;
	public event OnRemoteNotificationReceivedHandler OnRemoteNotificationReceived;
	
	public void register () {
		if (OnRemoteNotificationRegistrationStart != null)
			OnRemoteNotificationRegistrationStart();
		
		registrationError = "Remote notifications are not supported on this device";
		
		if (OnRemoteNotificationRegistrationFailed != null)
			OnRemoteNotificationRegistrationFailed(registrationError);
	}
	
	public DeviceType deviceDescriptor {
		get { return Env.DeviceType; }
	}
	
	public string deviceToken { get; private set; }
	
	public string registrationError { get; private set; }
	#endregion
}
