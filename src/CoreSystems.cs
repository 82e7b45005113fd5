using System;

using UnityEngine;

using Core;

public class CoreSystems : ISystems {
    public IReporting Reporting { get; private set; }

    public IRemoteNotificationsManager RemoteNotificationsManager { get; private set; }

    public ICallbackDispatcher CallbackDispatcher { get; private set; }
	public IClock Clock { get; private set; }
	public IFileIO FileIO { get; private set; }
	public IJobManager JobManager { get; private set; }
	public ILocalNotifier LocalNotifier { get; private set; }
	public ILogger Logger { get; private set; }
	public IRandom Random { get; private set; }
	public ILocale Locale { get; private set; }
	
	public IStorage DiskStorage { get; private set; }
	public IStorage DeviceStorage { get; private set; }
	public IStorage TemporaryStorage { get; private set; }
	
	public IWebClient WebClient { get; private set; }
	public IFacebookClient FacebookClient { get; private set; }
	public ITwitterClient TwitterClient { get; private set; }
	
	public ICloudStorage CloudStorage { get; private set; }
	
	public bool isDeviceSecure {
		get {
			if (!Core.Service.Data.GameState.IsTrusted)
				return false;
	
			#if UNITY_IPHONE
			if (Ext.Security.SecurityExtension.isJailbroken())
				return false;
			#endif
			
			return true;
		}
	}
	
	public bool isCracked {
		get {
			#if UNITY_IPHONE || UNITY_ANDROID
			return false;
			#else
			return false;
			#endif
		}
	}

	public string deviceID { get; set; }

	public void PerformDataUpdate () {
		CoreController.Instance.ResetToPreloader();
	}

	public CoreSystems (ICallbackDispatcher callbackDispatcher, IJobManager jobManager, ILocalNotifier localNotifier, IFacebookClient facebookClient, ITwitterClient twitterClient, IReporting reporting, ICloudStorage cloudStorage, IRemoteNotificationsManager remoteNotificationsManager) {
		CloudStorage = cloudStorage;
		Reporting = reporting;
		FacebookClient = facebookClient;
		TwitterClient = twitterClient;
		
		TemporaryStorage = new MemoryStorage();
		
		Clock = new CoreClock();
		
		FileIO = new CoreEncryptedFileIO();
			
		JobManager = jobManager;
		LocalNotifier = localNotifier;
		Logger = new CoreLogger();
		Random = new CoreRandom();
		
		Locale = new CoreLocale();
		
		DiskStorage = new CoreStorage();
		DeviceStorage = new PlayerPrefsStorage();
		
		WebClient = new CoreWebClient();

		CallbackDispatcher = callbackDispatcher;
		
		RemoteNotificationsManager = remoteNotificationsManager;
		
		if (cloudStorage.isAvailable)
			cloudStorage.Sync();
		
		deviceID = UnityEngine.SystemInfo.deviceUniqueIdentifier;
	}
}
