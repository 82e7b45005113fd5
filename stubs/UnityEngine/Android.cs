// Stand-in for the Unity engine (written from the game's callers): the Java bridge of an Android device. There is no
// Java here: every call is logged and does nothing.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		void Log(string what, string name, object[] args)
		{
			Debug.Log("AndroidJava " + what + " " + m_className + "." + name + "(" + (args == null ? "" : string.Join(", ", args)) + ") - no Java here");
		}

		public void CallStatic(string methodName, params object[] args) { Log("CallStatic", methodName, args); }

		public T GetStatic<T>(string fieldName)
		{
			Log("GetStatic", fieldName, null);
			return Blank<T>(fieldName);
		}

		// A Java object answer is another stand-in object; other answers are their default.
		static T Blank<T>(string name)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(name);
			return default(T);
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
