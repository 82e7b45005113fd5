/*
 * Forwards analytics events and session start, restart and end calls from C# to static methods of
 * the Java class com.apsalar.sdk.Apsalar through Unity's AndroidJavaClass bridge. Every call opens
 * its own class handle inside a using block, so nothing is cached between calls and each Java
 * reference is released when the call returns. The session calls also read
 * UnityPlayer.currentActivity and pass it as the first Java argument. The event overloads pass the
 * event name followed by one to four name/value string pairs, in the order given.
 */
using UnityEngine;

// C# interface to apsalar.  Only works on android at the moment.

public static class Apsalar
{
	public static void ApsalarEvent(string eventName )
	{
		// Calls the Java method "event" with only the event name and no arguments attached.
		using (AndroidJavaClass obj = new AndroidJavaClass("com.apsalar.sdk.Apsalar")) { obj.CallStatic( "event", eventName ); }
	}

	/// <summary>
	/// Each extra pair adds two more string arguments to the Java eventWithArg call, so the Java
	/// class needs an overload taking exactly that many strings; the overloads here stop at four
	/// pairs.
	/// </summary>
	public static void ApsalarEventWithArg(string eventName, string argName, string argValue )
	{
		using (AndroidJavaClass obj = new AndroidJavaClass("com.apsalar.sdk.Apsalar")) { obj.CallStatic( "eventWithArg", eventName, argName, argValue ); }
	}

	public static void ApsalarEventWithArg(string eventName, string argName, string argValue, string argName2, string argValue2 )
	{
		using (AndroidJavaClass obj = new AndroidJavaClass("com.apsalar.sdk.Apsalar")) { obj.CallStatic( "eventWithArg", eventName, argName, argValue, argName2, argValue2 ); }
	}

	public static void ApsalarEventWithArg(string eventName, string argName, string argValue, string argName2, string argValue2,
		string argName3, string argValue3 )
	{
		using (AndroidJavaClass obj = new AndroidJavaClass("com.apsalar.sdk.Apsalar")) { obj.CallStatic( "eventWithArg", eventName, argName, argValue, argName2, argValue2, argName3, argValue3 ); }
	}

	public static void ApsalarEventWithArg(string eventName, string argName, string argValue, string argName2, string argValue2,
		string argName3, string argValue3, string argName4, string argValue4 )
	{
		using (AndroidJavaClass obj = new AndroidJavaClass("com.apsalar.sdk.Apsalar")) { obj.CallStatic( "eventWithArg", eventName, argName, argValue, argName2, argValue2, argName3, argValue3, argName4, argValue4 ); }
	}

	/// <summary>
	/// The activity handle is fetched fresh on each call and disposed with the other handles once
	/// startSession returns.
	/// </summary>
	public static void ApsalarStartSession(string apiKey, string apiSecret )
	{
		using (AndroidJavaClass obj = new AndroidJavaClass("com.apsalar.sdk.Apsalar")) {
			using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (var activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					obj.CallStatic( "startSession", activity, apiKey, apiSecret );
				}
			}
		}
	}

	/// <summary>
	/// Same steps as ApsalarStartSession, but calls the Java method restartSession.
	/// </summary>
	public static void ApsalarReStartSession(string apiKey, string apiSecret )
	{
		using (AndroidJavaClass obj = new AndroidJavaClass("com.apsalar.sdk.Apsalar")) {
			using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
					obj.CallStatic( "restartSession", activity, apiKey, apiSecret );
				}
			}
		}
	}

	/// <summary>
	/// Needs no activity, so only the Apsalar class handle is opened.
	/// </summary>
	public static void ApsalarEndSession()
	{
		using (AndroidJavaClass obj = new AndroidJavaClass("com.apsalar.sdk.Apsalar")) { obj.CallStatic( "endSession" ); }
	}
}
