/*
 * Declares, as read-only properties, every platform service and device fact the rest of the code
 * reaches through Env, plus one data-update call; each implementation decides how to supply them.
 */
namespace Core
{
	/// <summary>
	/// The platform services that Env hands out.
	/// </summary>
	public interface ISystems
	{
		IReporting Reporting { get; }
		IRemoteNotificationsManager RemoteNotificationsManager { get; }
		ICallbackDispatcher CallbackDispatcher { get; }
		IClock Clock { get; }
		IFileIO FileIO { get; }
		IJobManager JobManager { get; }
		ILocalNotifier LocalNotifier { get; }
		ILogger Logger { get; }
		IRandom Random { get; }
		ILocale Locale { get; }

		/// <summary>
		/// Three stores share one IStorage contract, so callers choose a store by property, not by
		/// type.
		/// </summary>
		IStorage DiskStorage { get; }
		IStorage DeviceStorage { get; }
		IStorage TemporaryStorage { get; }

		IWebClient WebClient { get; }
		IFacebookClient FacebookClient { get; }
		ITwitterClient TwitterClient { get; }
		ICloudStorage CloudStorage { get; }

		bool isCracked { get; }
		bool isDeviceSecure { get; }
		string deviceID { get; }

		void PerformDataUpdate();
	}
}
