using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Data.Database;
using Core.Data.StateManager;
using System;

namespace Core {
	using Core.Data.Repositories;

	public static class Env {
		private class EnvContext {
			public ISystemsFactory Systems {get;set;}
			public IDatabaseFactory DataSet {get;set;}
			public IDictionary<Type, object> StateManagers { get; private set; }
			public string GroupKey { get; set; }
			public string ClientVersion { get; set; }

			public EnvContext() {
				StateManagers = new Dictionary<Type, object>();
			}
		}

		static Env() {
			Reset();
		}

		private static EnvContext Context {get;set;}

		private static ISystems Systems {
			get {
				if(Context.Systems == null) {
					throw new System.Exception("Enviornment Systems must be registered before using CoreFramework");
				}
				return Context.Systems.Current;
			}
		}

		public static IDatabase DataSet {
			get {
				if(Context.DataSet == null) {
					throw new System.Exception("DataSet not defined");
				}
				return Context.DataSet.Current;
			}
		}
		
		public static IRemoteNotificationsManager RemoteNotificationsManager {
			get { return Systems.RemoteNotificationsManager; }
		}

		public static IFacebookClient FacebookClient {
			get { return Systems.FacebookClient; }
		}

		public static ITwitterClient TwitterClient {
			get { return Systems.TwitterClient; }
		}

		public static IClock Clock {
			get { return Systems.Clock; }
		}
		
		public static IStorage TempStorage {
			get { return Systems.TemporaryStorage; }
		}
		
		public static IStorage DiskStorage {
			get { return Systems.DiskStorage; }
		}

		public static IStorage DeviceStorage {
			get { return Systems.DeviceStorage; }
		}

		public static IFileIO File {
			get { return Systems.FileIO; }
		}
		
		public static ILogger Logger {
			get { return Systems.Logger; }
		}

		public static IWebClient WebClient {
			get { return Systems.WebClient; }
		}
		
		public static IRandom Random {
			get { return Systems.Random; }
		}

		public static ILocalNotifier LocalNotifier {
			get { return Systems.LocalNotifier; }
		}

		public static ILocale Locale {
			get { return Systems.Locale; }
		}


		public static IJobManager JobManager {
			get { return Systems.JobManager; }
		}

		public static ICallbackDispatcher CallbackDispatcher {
			get { return Systems.CallbackDispatcher; }
		}
		
		public static IReporting Reporting {
			get { return Systems.Reporting; }
		}

		public static ICloudStorage CloudStorage {
			get { return Systems.CloudStorage; }
		}

		public static bool isCracked {
			get { return Systems.isCracked; }
		}

		public static bool isDeviceSecure {
			get { return Systems.isDeviceSecure; }
		}

		public static string deviceID {
			get { return Systems.deviceID; }
		}

		public static bool isSystemConfigured {
			get { return Context.Systems != null; }
		}

		public static bool isDataConfigured {
			get { return Context.DataSet != null; }
		}

		public static string GroupKey {
			get { return Context.GroupKey; }
		}

		public static void Reset() {
			Context = new EnvContext();
		}

		public static DeviceType DeviceType {
			get {
				#if UNITY_IPHONE
					return DeviceType.iOS;
				#elif UNITY_BLACKBERRY
					return DeviceType.Blackberry;
				#elif UNITY_ANDROID
					return DeviceType.Android;
				#elif UNITY_WINPHONE
					return DeviceType.WinMobile;
				#else
					return DeviceType.Unknown;
				#endif
			}
		}

		public static string ClientVersion {
			get { return Context.ClientVersion; }
		}
		
		public static void RegisterSystems(ISystemsFactory systems, string clientVersion) {
			if(Context.Systems != null)
				throw new Exception("Core Systems already registered");
			Context.Systems = systems;
			Context.ClientVersion = clientVersion;
		}

		public static void RegisterData(IDatabaseFactory dataSet, string groupKey, params Assembly[] assemblies) {
			Context.DataSet = dataSet;
			Context.GroupKey = groupKey;
		}

		public static void RegisterStateManager<TType, TManager>(TManager manager = null) 
			where TType : class, IStateEntity, new()
			where TManager : class, IStateManager<TType>, new() {
			Context.StateManagers[typeof(TType)] = manager != null ? manager : new TManager();
		}

		public static StateManager<T> GetStateManager<T>() where T : class, IStateEntity, new() {
			if(!Context.StateManagers.ContainsKey(typeof(T))) {
				throw new Exception("State Manager not registered");
			}
			return Context.StateManagers[typeof(T)] as StateManager<T>;
		}

		private static void AutoWire(IObjectFactory factory, Type[] types, List<Type> interfaces) {
			foreach(var i in interfaces) {
				if(factory.HasConcreteType(i))
					continue;
				
				var type = types.Where(t => t.Name == i.Name.Substring(1))
					.SingleOrDefault();
				if(type == null) {
					Logger.LogWarning("Could not find concrete type for "+i.Name);
					continue;
				}
				if(type.IsAbstract)
					continue;
				Logger.LogInfo("Autowiring "+i.Name+" to "+type.Name);
				factory.Register(i, type);
			}
		}

		private static void WireByInterface(ObjectFactory factory, Assembly assembly, Type typeInterface) {
			var types = assembly.GetTypes();
			var interfaces = new List<Type>();
			foreach(var iface in types) {
				if(!iface.IsInterface || iface == typeInterface)
					continue;
				if(iface.Name.StartsWith("I") && iface.GetInterfaces().Contains(typeInterface)) {
					interfaces.Add(iface);
				}
			}
			AutoWire(factory, types, interfaces);
		}

		private static void WireByConvention(ObjectFactory factory, Assembly assembly, string name) {
			var types = assembly.GetTypes();
			var interfaces = new List<Type>();
			foreach(var iface in types) {
				if (!iface.IsInterface || iface.Name == ("I"+name))
					continue;
				if(iface.Name.StartsWith("I") && iface.Name.EndsWith(name)) {
					interfaces.Add(iface);
				}
			}
			AutoWire(factory, types, interfaces);
		}
		
		
		public static void PerformDataUpdate() {
			Systems.PerformDataUpdate();
		}
	}
}
