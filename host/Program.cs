using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does the engine's part and no more: builds the objects that the first scenes would hold, with the
/// inspector values they would have, fills the engine stand-in's scene table and runs frames until the
/// title scene has started.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		RegisterScenes();
		Application.LoadLevel("title_preload");
		bool started = RunUntil(TitleStarted, 60);
		Debug.Log(started ? "Title scene started with " + (UIPanelManager.instance.CurrentPanel ? UIPanelManager.instance.CurrentPanel.name : "the dialogue") : "Title scene did not start");
		return started ? 0 : 1;
	}

	public static bool TitleStarted()
	{
		// A panel, or the dialogue that holds the panels back (an update required).
		return Application.loadedLevelName == "title" && UIPanelManager.instance && (UIPanelManager.instance.CurrentPanel || TitleDialogueBox.Instance && TitleDialogueBox.Instance.Panel.IsShowing);
	}

	/// <summary>
	/// Frames at the device's pace, so that work on other threads (data loading, requests) can finish.
	/// </summary>
	public static bool RunUntil(Func<bool> condition, double seconds)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
				return false;
			Engine.Step(1f / 30f);
			System.Threading.Thread.Sleep(5);
		}
		return true;
	}

	public static void RegisterScenes()
	{
		Engine.RegisterScene("title_preload", BuildPreload);
		Engine.RegisterScene("title", BuildTitle);
		MapScene.Register();
	}

	/// <summary>
	/// The Core prefab: CoreController with its data source beside it.
	/// </summary>
	public static CoreController CorePrefab()
	{
		var core = Resources.Load<CoreController>("Core");
		core.dataSource = core.GetComponent<FileDataSource>() ?? core.gameObject.AddComponent<FileDataSource>();
		core.groupKey = "dev";
		core.logInfo = true;
		core.useLocalData = false;
		core.useGamePropertiesServerUrl = true;
		core.allowDataUpdate = true;
		return core;
	}

	static void BuildPreload()
	{
		var preloader = Add<TitlePreLoader>("TitlePreLoader");
		Set(preloader, "m_coreControlerPrefab", CorePrefab());
		Set(preloader, "m_titleScene", "title");
		Wire(preloader);
	}

	static void BuildTitle()
	{
		var panels = Wire(Add<UIPanelManager>("UIPanelManager"));
		Wire(panels.gameObject.AddComponent<ButtonNotificationManager>());
		var goldPacks = Panel(panels, "GoldPackPanel");
		goldPacks.deactivateAllOnDismiss = true;
		var goldMenu = goldPacks.gameObject.AddComponent<GoldCurrencyPackMenu>();
		Set(goldMenu, "m_panel", goldPacks);
		var packButtons = new UIButton[3];
		for (int i = 0; i < packButtons.Length; i++)
		{
			packButtons[i] = Add<UIButton>("Pack" + i);
			packButtons[i].transform.parent = goldPacks.transform;
		}
		Set(goldMenu, "m_packButtons", packButtons);
		Wire(goldMenu);
		Wire(Add<TitleManager>("TitleManager")).globalSingletonPrefabs = new[] { SoundManagerPrefab() };
		var dialogue = Wire(Add<TitleDialogueBox>("TitleDialogueBox"));
		var start = Add<TitleStart>("TitleStart");
		Set(start, "m_initialPanel", Panel(panels, "TitlePanel"));
		Set(start, "m_initialPanelOnStart", Panel(panels, "ClassSelect"));
		Set(start, "m_initialPanelOnReturn", Panel(panels, "Town"));
		Set(start, "m_initialPanelOnLevelUp", Panel(panels, "LevelUpPanel"));
		Panel(panels, "Training").deactivateAllOnDismiss = true;
		Set(start, "m_levelUpPanel", Wire(Add<LevelUpScreen>("LevelUpScreen")));
		start.dialogueBox = dialogue;
		Wire(start);
	}

	// A panel under the panel manager, named as the code brings it in.
	static UIPanel Panel(UIPanelManager manager, string name)
	{
		var panel = Add<UIPanel>(name);
		panel.transform.parent = manager.transform;
		return panel;
	}

	/// <summary>
	/// The SoundManager prefab with a channel of each type, and the music prefab it loads: a title and a game
	/// track on the music channel (no clips: there is no art).
	/// </summary>
	static GameObject SoundManagerPrefab()
	{
		var manager = Resources.Load<SoundManager>("Sound/SoundManager");
		Set(manager, "m_channels", Array.ConvertAll((SoundChannel.Type[])Enum.GetValues(typeof(SoundChannel.Type)), type =>
		{
			var channel = new SoundChannel();
			Set(channel, "m_type", type);
			return channel;
		}));
		var music = Resources.Load<GameObject>("Music/music").GetComponent<Music>();
		foreach (string track in new[] { "title", "game" })
		{
			var sound = Resources.Load<SoundInstance>("Music/" + track);
			sound.transform.parent = music.transform;
			Set(sound, "m_channelType", SoundChannel.Type.Music);
			Set(music, "m_" + track + "Music", sound);
		}
		Set(music, "m_crossFadeTime", 0.5f);
		return manager.gameObject;
	}

	public static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// What the scene holds for a component's serialized fields that nothing set: an empty array, list or
	/// string, and a child object with the referenced component (prefabs, which are assets, stay unset).
	/// </summary>
	public static T Wire<T>(T component, int depth = 2) where T : Component
	{
		for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || (field.Attributes & FieldAttributes.NotSerialized) != 0 || field.GetValue(component) != null)
					continue;
				Type fieldType = field.FieldType;
				if (fieldType == typeof(string))
					field.SetValue(component, "");
				else if (fieldType.IsArray)
					field.SetValue(component, Array.CreateInstance(fieldType.GetElementType(), 0));
				else if (typeof(IList).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
					field.SetValue(component, Activator.CreateInstance(fieldType));
				else if (depth <= 0 || field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
					continue;
				else if ((fieldType == typeof(GameObject) || fieldType == typeof(Transform)))
				{
					var child = new GameObject(field.Name);
					child.transform.parent = component.transform;
					field.SetValue(component, fieldType == typeof(GameObject) ? (object)child : child.transform);
				}
				else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
				{
					var child = new GameObject(field.Name);
					child.transform.parent = component.transform;
					field.SetValue(component, Wire((Component)child.AddComponent(fieldType), depth - 1));
				}
			}
		}
		return component;
	}
}
