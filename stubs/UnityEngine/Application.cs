// Stand-in for the Unity engine (written from the game's callers): Application (levels, paths, reachability, language), Debug,
// Screen, SystemInfo, QualitySettings, Input, Resources and their enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Spanish = 34
	}

	public enum LogType
	{
		Error,
		Warning,
		Log,
		Exception
	}

	public sealed class Application
	{
		internal static string s_loadedLevelName = "";

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback s_logCallback;

		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }

		public static string loadedLevelName { get { return s_loadedLevelName; } }

		// Loads at the start of the next frame (Engine.Step), from the scene table (Engine.RegisterScene).
		public static void LoadLevel(string name) { Engine.LoadLevel(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.LoadLevel(name, true); }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.Quit();
		}

		/// <summary>
		/// Only logs the URL here; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static NetworkReachability internetReachability
		{
			// A host with any network reads as local area network, unless
			// Engine.InternetReachability is set; Unity also reports carrier data networks, which
			// this enum lacks.
			get { return Engine.InternetReachability ?? (NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable); }
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				// Any other culture reads as English here; Unity reports the device's own
				// language.
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "it": return SystemLanguage.Italian;
					case "es": return SystemLanguage.Spanish;
					default: return SystemLanguage.English;
				}
			}
		}

		public static string persistentDataPath { get { return Folder(Engine.Root, "persistent"); } }
		public static string temporaryCachePath { get { return Folder(Engine.Root, "cache"); } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		internal static string Folder(string root, string name)
		{
			string path = Path.Combine(root, name);
			Directory.CreateDirectory(path);
			return path;
		}
	}

	public sealed class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		/// <summary>
		/// The context is ignored here; Unity ties the message to that object.
		/// </summary>
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.s_logCallback?.Invoke(text, message is Exception e ? e.StackTrace ?? "" : "", type);
		}
	}

	public sealed class Screen
	{
		/// <summary>
		/// Fixed values here, not the real screen as in Unity.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 240f; } }
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in"; } }
		// Made once and kept beside the PlayerPrefs file, like a device's own id.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Engine.Root, "device-id.txt");
				if (!File.Exists(path))
				{
					Directory.CreateDirectory(Engine.Root);
					File.WriteAllText(path, Guid.NewGuid().ToString("N"));
				}
				return File.ReadAllText(path).Trim();
			}
		}
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	public sealed class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public sealed class Input
	{
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_next = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }

		// Engine.PressKey: the key reads as down during the next frame.
		internal static void Press(KeyCode key) { s_next.Add(key); }

		internal static void NextFrame()
		{
			s_down.Clear();
			s_down.UnionWith(s_next);
			s_next.Clear();
		}
	}

	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// No art ships with the scripts: a blank object of the asked type, named after the path, the same one per path; a
		// blank prefab gives a blank component of each kind asked of it.
		public static Object Load(string path, Type systemTypeInstance)
		{
			// Unity gives null when nothing is at the path; here any path yields a blank.
			if (path == null)
				return null;
			if (s_loaded.TryGetValue(path, out Object found) && found && systemTypeInstance.IsInstanceOfType(found))
				return found;
			Object blank;
			if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject))
				blank = new GameObject(Path.GetFileName(path), false);
			else if (typeof(Component).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
				blank = new GameObject(Path.GetFileName(path), false).AddComponent(systemTypeInstance);
			else if (typeof(Object).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract && !typeof(Component).IsAssignableFrom(systemTypeInstance))
				blank = (Object)Activator.CreateInstance(systemTypeInstance, true);
			else
				return null;
			blank.name = Path.GetFileName(path);
			if (blank is GameObject placeholder)
				placeholder.m_placeholder = true;
			else if (blank is Component part)
				part.gameObject.m_placeholder = true;
			s_loaded[path] = blank;
			return blank;
		}

		/// <summary>
		/// Unloads nothing here; the cache keeps every blank it made.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}
