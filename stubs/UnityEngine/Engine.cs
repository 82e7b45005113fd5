// Stand-in for the Unity engine (written from the game's callers): the engine's own part, which no script calls.
// The host drives frames with Engine.Step/RunFrames/RunUntil and fills the scene table.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<string> s_sceneOrder = new List<string>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static string s_pendingLevel;
		static bool s_pendingAdditive;
		static float s_fixedAccumulator;
		internal static bool s_deferAwake;
		static string s_root;

		// Folder of persistent/, cache/, prefs.txt and device-id.txt: UNITY_STANDIN_ROOT, else the program's folder.
		// Settable (tests); setting it reloads PlayerPrefs from the new place.
		public static string Root
		{
			get
			{
				if (s_root == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_STANDIN_ROOT");
					s_root = string.IsNullOrEmpty(env) ? AppContext.BaseDirectory : env;
				}
				return s_root;
			}
			set
			{
				s_root = value;
				PlayerPrefs.Reload();
			}
		}

		// Names of layers 0-31 (LayerMask.NameToLayer): Unity's built-in ones; the host names the game's layers.
		public static string[] LayerNames { get { return LayerMask.s_names; } }

		// Unity logs an exception thrown by a script and goes on; when true, it is also thrown out of Step (tests).
		public static bool RethrowExceptions { get; set; }

		internal static void ScriptException(Exception e)
		{
			Debug.LogException(e);
			if (RethrowExceptions)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
		}

		// What Application.internetReachability answers; null: whether this machine has a network.
		public static NetworkReachability? InternetReachability { get; set; }

		// The key reads as down (Input.GetKeyDown) during the next frame.
		public static void PressKey(KeyCode key) { Input.Press(key); }

		class Invocation
		{
			public MonoBehaviour owner;
			public string name;
			public float time;
			public float repeat;
		}

		// Scene table: LoadLevel(name) destroys the scene (but DontDestroyOnLoad objects) and calls build.
		// The level index of a scene is its place in the order of registration.
		public static void RegisterScene(string name, Action build)
		{
			if (!s_scenes.ContainsKey(name))
				s_sceneOrder.Add(name);
			s_scenes[name] = build;
		}

		// One frame: pending level load, Start, FixedUpdate, Update, Invoke timers, coroutines, animation/audio/
		// navigation, LateUpdate, then the objects destroyed during the frame.
		public static void Step(float dt)
		{
			Time.Advance(dt);
			Input.NextFrame();
			if (s_pendingLevel != null)
			{
				string level = s_pendingLevel;
				s_pendingLevel = null;
				LoadNow(level, s_pendingAdditive);
			}
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.m_started && Live(mb))
				{
					mb.m_started = true;
					Messages.Call(mb, "Start");
				}
			s_fixedAccumulator += Time.deltaTime;
			int fixedSteps = 0;
			Time.s_fixedStep = true;
			while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && fixedSteps++ < 10)
			{
				s_fixedAccumulator -= Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				Physics.StepTriggers();
			}
			Time.s_fixedStep = false;
			if (fixedSteps >= 10)
				s_fixedAccumulator = 0f;
			CallAll("Update");
			RunInvokes();
			RunCoroutines();
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.activeInHierarchy)
					foreach (Component c in go.m_components.ToArray())
						if (!c.m_destroyed)
							c.EngineUpdate(Time.deltaTime);
			CallAll("LateUpdate");
			RunCoroutines(true);
			FlushDestroyed();
		}

		public static void RunFrames(int frames, float dt = 1f / 30f)
		{
			for (int i = 0; i < frames; i++)
				Step(dt);
		}

		// Steps until the condition holds (checked before each frame); false when maxFrames ran out first.
		public static bool RunUntil(Func<bool> condition, int maxFrames, float dt = 1f / 30f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
					return true;
				Step(dt);
			}
			return condition();
		}

		// Destroys every object (DontDestroyOnLoad ones too), drops timers and coroutines, sets Time back to 0
		// and Random to seed 0. The scene table stays.
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.m_parent == null)
					go.DestroyNow();
			s_objects.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_pendingLevel = null;
			s_fixedAccumulator = 0f;
			Physics.StepTriggers();
			Time.ResetClock();
			Random.seed = 0;
			AudioListener.volume = 1f;
			InternetReachability = null;
			Application.s_loadedLevelName = "";
		}

		// Lists of engine objects are searched by reference: destroyed objects all compare equal (to null).
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list == null ? -1 : list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0)
				list.RemoveAt(i);
		}

		internal static void Register(GameObject go)
		{
			if (go.m_inScene)
				return;
			go.m_inScene = true;
			s_objects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			go.m_inScene = false;
			RemoveRef(s_objects, go);
		}

		static bool Live(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.enabled && mb.m_gameObject != null && mb.m_gameObject.activeInHierarchy;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.activeInHierarchy)
					foreach (Component c in go.m_components)
						if (c is MonoBehaviour mb && mb.enabled && mb.m_awoken)
							list.Add(mb);
			return list;
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_started && Live(mb) && Messages.Has(mb, message))
					Messages.Call(mb, message);
		}

		internal static List<Object> FindAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in s_objects)
			{
				if (go.m_destroyed || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_components)
					if (!c.m_destroyed && type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found;
		}

		internal static void QueueDestroy(Object obj, float time)
		{
			obj.m_destroyPending = true;
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
		}

		static void FlushDestroyed()
		{
			if (s_destroyQueue.Count == 0)
				return;
			List<KeyValuePair<Object, float>> due = s_destroyQueue.FindAll(p => p.Value <= Time.time);
			s_destroyQueue.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> p in due)
				if (p.Key)
					p.Key.DestroyNow();
		}

		internal static void LoadLevel(string name, bool additive)
		{
			s_pendingLevel = name;
			s_pendingAdditive = additive;
		}

		static void LoadNow(string name, bool additive)
		{
			if (!s_scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in s_objects.ToArray())
					if (!go.m_destroyed && go.transform.m_parent == null && !go.m_keepOnLoad)
						go.DestroyNow();
				s_destroyQueue.RemoveAll(p => !p.Key);
			}
			int index = s_sceneOrder.IndexOf(name);
			Application.s_loadedLevelName = name;
			// The whole scene is built before any Awake runs, as when Unity loads a scene.
			HashSet<GameObject> before = new HashSet<GameObject>(s_objects, ReferenceEqualityComparer.Instance);
			s_deferAwake = true;
			try
			{
				build?.Invoke();
			}
			finally
			{
				s_deferAwake = false;
			}
			foreach (GameObject go in s_objects.ToArray())
				if (!before.Contains(go) && go.transform.m_parent == null)
					go.Activate();
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.m_destroyed && Messages.Has(mb, "OnLevelWasLoaded"))
					Messages.Call(mb, "OnLevelWasLoaded", index);
		}

		// Application.Quit: OnApplicationQuit to every behaviour.
		internal static void Quit()
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (Messages.Has(mb, "OnApplicationQuit"))
					Messages.Call(mb, "OnApplicationQuit");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine continue failure: the routine is null");
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = owner, m_routine = routine };
			s_coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			c.m_lastFrame = Time.frameCount;
			bool more;
			try
			{
				more = c.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				c.m_done = true;
				s_coroutines.Remove(c);
				ScriptException(e);
				return;
			}
			if (!more || c.m_done)
			{
				c.m_done = true;
				s_coroutines.Remove(c);
				return;
			}
			object wait = c.m_routine.Current;
			if (wait is IEnumerator nested)
				wait = StartCoroutine(c.m_owner, nested);
			c.m_wait = wait;
			if (wait is WaitForSeconds w)
				c.m_resumeAt = Time.time + w.m_seconds;
		}

		static void RunCoroutines(bool endOfFrame = false)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done)
					continue;
				if (!c.m_owner || !c.m_owner.gameObject.activeInHierarchy)
				{
					c.m_done = true;
					s_coroutines.Remove(c);
					continue;
				}
				bool ready;
				object wait = c.m_wait;
				if (endOfFrame)
					ready = wait is WaitForEndOfFrame;
				else if (c.m_lastFrame == Time.frameCount || wait is WaitForEndOfFrame)
					ready = false;
				else if (wait is WaitForSeconds)
					ready = Time.time >= c.m_resumeAt;
				else if (wait is Coroutine nested)
					ready = nested.m_done;
				else if (wait is WWW www)
					ready = www.isDone;
				else if (wait is AsyncOperation op)
					ready = op.isDone;
				else
					ready = true;
				if (ready)
					Advance(c);
			}
		}

		// Stops the owner's coroutines, or only the one given.
		internal static void StopCoroutines(MonoBehaviour owner, Coroutine only = null)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
				if (c.m_owner == (object)owner && (only == null || c == only))
				{
					c.m_done = true;
					s_coroutines.Remove(c);
				}
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			s_invokes.Add(new Invocation { owner = owner, name = name, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string name)
		{
			s_invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return s_invokes.Exists(i => i.owner == (object)owner && (name == null || i.name == name));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(i) || i.time > Time.time)
					continue;
				if (!i.owner)
				{
					s_invokes.Remove(i);
					continue;
				}
				if (i.repeat > 0f)
					i.time += i.repeat;
				else
					s_invokes.Remove(i);
				Messages.Invoke(i.owner, i.name, null, out bool found);
				if (!found)
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
			}
		}
	}

	public sealed class Time
	{
		static float s_time;
		static float s_deltaTime;
		static float s_realtime;
		static int s_frameCount;

		public static float time { get { return s_time; } }
		// In FixedUpdate, deltaTime is the fixed step.
		internal static bool s_fixedStep;

		public static float deltaTime { get { return s_fixedStep ? fixedDeltaTime : s_deltaTime; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			s_frameCount++;
			s_deltaTime = dt * timeScale;
			s_time += s_deltaTime;
			s_realtime += dt;
		}

		internal static void ResetClock()
		{
			s_time = s_deltaTime = s_realtime = 0f;
			s_frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
