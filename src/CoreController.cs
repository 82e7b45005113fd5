using System;
using System.Collections.Generic;

using UnityEngine;

using MelviNex;
using MelviNex.Services;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

using Core;
using Core.Data.Database;

public class CoreController : MonoBehaviour, ICallbackDispatcher, IJobManager {
	class CallbackData {
		public Delegate Callback {get; set;}
		public object[] args {get; set;}
	}

	public delegate void OnDataLoadCompleteHandler (bool success);
	public event OnDataLoadCompleteHandler OnDataLoadComplete;
		
	public string dataSetId;
	public int dataSetVersion;
	
	public string editorClientVersion = "dev";
	public string iosClientVersion = "1.0-iOS";
	public string androidClientVersion = "1.0-Android";
	
	public string groupKey = "dev";
	
	public bool logInfo;
	
	public string facebookAppId;
	
	public string twitterConsumerKey;
	public string twitterConsumerSecret;
	
	public string apsalarKey;
	public string apsalarSecret;
	
	public string apsalarKeyAndroid;
	public string apsalarSecretAndroid;
	
	public bool allowDataUpdate;
	public bool corruptProfileOnSave;
	
	public bool useLocalData = true;
	
	public bool useGamePropertiesServerUrl;
	
	public bool loadDataOnAwake;
	public bool loadDataAsync = true;
	
	public CoreDataSource dataSource;
				
	private Queue<CallbackData> Callbacks {get; set;}
	private bool doResourceDump;
	
	private static CoreController _Instance;
	
	private string clientVersion {
		get {
#if UNITY_ANDROID
			return androidClientVersion;
#elif UNITY_IPHONE
			return iosClientVersion;
#else
			return editorClientVersion;
#endif
		} 
	}
	
	public static CoreController Instance {
		get {
			return _Instance;
		}
	}
	
	private void Init () {
		Debug.Log("Starting Core Systems");
		
        DontDestroyOnLoad(this);
		
		OnDataLoadComplete += HandleOnDataLoadComplete;
		
		Env.Reset();
		
		Service.SetRemoteServices(new RemoteServices(
            new MelviNex.Services.Remoting.ProfileService(),
            new MelviNex.Services.Remoting.SocialService(),
            new MelviNex.Services.Remoting.MessagingService()
        ));

#if UNITY_IPHONE || UNITY_ANDROID
		IFacebookClient facebookClient = new iOSFacebookClient (facebookAppId);
        ILocalNotifier localNotifier = new AndroidLocalNotifier ();
#else
		IFacebookClient facebookClient = new EditorFacebookClient (facebookAppId);
        ILocalNotifier localNotifier = new CoreLocalNotifier ();
#endif
		
#if UNITY_IPHONE
		ITwitterClient twitterClient = new iOSTwitterClient(twitterConsumerKey, twitterConsumerSecret); 
#elif UNITY_ANDROID
		ITwitterClient twitterClient = new AndroidTwitterClient(twitterConsumerKey, twitterConsumerSecret); 
#else
		ITwitterClient twitterClient = new EditorTwitterClient(twitterConsumerKey, twitterConsumerSecret);
#endif
		
#if UNITY_IPHONE
        ICloudStorage cloudStorage = new iOsCloudStorage();
#else
        ICloudStorage cloudStorage = new EditorCloudStorage();
#endif
		
#if UNITY_IPHONE || UNITY_ANDROID
		IReporting reporting = new iOSApsalarReporting();
#else
		IReporting reporting = new EditorReporting();
#endif
		
#if UNITY_IPHONE
		IRemoteNotificationsManager remotenotifications = new iOSRemoteNotificationsManager();
#else
		IRemoteNotificationsManager remotenotifications = new EditorRemoteNotificationsManager();
#endif

        Env.RegisterSystems(new SystemsFactory(new CoreSystems(this, this, localNotifier, facebookClient, twitterClient, reporting, cloudStorage, remotenotifications)), clientVersion);
		
		if (!useGamePropertiesServerUrl)
			MelviNexDataSet.SetServerUrl(MelviNexDataSet.ServerDefaultUrl);
		
		if (Env.Logger is CoreLogger)
			(Env.Logger as CoreLogger).logInfo = logInfo;
		
		Callbacks = new Queue<CallbackData>();
	}
	
	void HandleOnDataLoadComplete (bool success) {
		Env.RemoteNotificationsManager.OnRemoteNotificationRegistrationStart += delegate {
			Env.Logger.Log("Starting notification registration");
		};
		
		Env.RemoteNotificationsManager.OnRemoteNotificationRegistrationSuccess += HandleEnvRemoteNotificationsManagerOnRemoteNotificationSuccess;
		Env.RemoteNotificationsManager.OnRemoteNotificationRegistrationFailed += HandleEnvRemoteNotificationsManagerOnRemoteNotificationFailed;
		
		Env.RemoteNotificationsManager.register();
		
		Env.Reporting.StartSession();
	}
	
	void HandleEnvRemoteNotificationsManagerOnRemoteNotificationFailed (string error) {
		Debug.LogWarning("Remote notification registration error: " + error);
	}

	void HandleEnvRemoteNotificationsManagerOnRemoteNotificationSuccess (string token) {
		Debug.Log("Notification Registration successful with token " + token);
	}
	
	public void PerformClientUpdate () {
		Debug.LogWarning("Updating client");
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.ObsaRio.heroescall.THD");
		Application.Quit();
	}
	
	public void ResetToPreloader () {
		Env.Reset();
		_Instance = null;
		TitleStart.Reset();
		Destroy(this.gameObject);
		Application.LoadLevel("title_preload");
	}
	
	public void Awake() {
		_Instance = this;
		
		Init();
		
		if (loadDataOnAwake)
			LoadData();
	}
	
	void OnDestroy () {
	}
	
	void DataLoadComplete (bool success) {
		if (success) {
			if (useGamePropertiesServerUrl)
				MelviNexDataSet.SetServerUrl (GameProperties.Instance.server.url);
			else
				MelviNexDataSet.SetServerUrl (MelviNexDataSet.ServerDefaultUrl);
			
			Env.Logger.Log("Data load completed successfully");
		} else {
			Env.Logger.LogWarning("Data load failed and is using local cache");
		}
		
		if (OnDataLoadComplete != null)
			OnDataLoadComplete(success);
	}
	
	public void LoadData () {
		Env.Logger.LogInfo("Loading Data");
		
		Env.RegisterData(new DatabaseFactory(dataSource.Load()), groupKey, new System.Reflection.Assembly[] { typeof(PlayerProfile).Assembly });
			
		if (loadDataAsync) {
			Env.DataSet.RefreshAsync(DataLoadComplete);
		} else {
			DataLoadComplete(Env.DataSet.Refresh());
		}
	}
	
	void OnApplicationQuit () {
		Env.Reporting.EndSession();
	}
	
	void OnApplicationFocus(bool focus) {
		if (focus && Env.isSystemConfigured)
			Env.Reporting.ResumeSession();
	}
	
	public void MessageHandler (string message) {
		switch (message) {
		case "lowmem":
			doResourceDump = true;
			break;
		}
	}
		
	void Update () {
		if (Env.isDataConfigured) {
			dataSetId = Env.DataSet.ID;
			dataSetVersion = Env.DataSet.Version;
		}
		
		if (doResourceDump) {
			Resources.UnloadUnusedAssets();
			doResourceDump = false;
		}
		
		DispatchCallbacks();
	}
	
	public void StartWork (System.Collections.IEnumerator work) {
		StartCoroutine(work);
	}
	
	public void Dispatch (Delegate callback, params object[] args) {
		Callbacks.Enqueue(new CallbackData() { Callback = callback, args = args });
	}
	
	void DispatchCallbacks () {
		if (!Env.isSystemConfigured)
			return;
		
		while (Callbacks != null && Callbacks.Count > 0) {
			var cb = Callbacks.Dequeue();
			cb.Callback.DynamicInvoke(cb.args);
		}
	}
}
