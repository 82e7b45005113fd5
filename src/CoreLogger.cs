/*
 * Writes messages to the Unity console, prefixing each with a local timestamp and the seconds
 * since the previous prefixed message. LogInfo output is dropped unless logInfo is set.
 */
using System;

using UnityEngine;

using Core;

public class CoreLogger : ILogger {
	public bool logInfo;
	
	public bool includeTimestamp = true;
	
	private DateTime? lastTimestamp = null;
	/// <summary>
	/// Reading this property updates lastTimestamp, so it is read once per message. A suppressed
	/// LogInfo never reads it, so elapsed time spans only printed messages. Example: two logs 1.5 s
	/// apart give "... (1.5s) - text", and the first log has no elapsed part.
	/// </summary>
	private string timestamp {
		get {
			if (!includeTimestamp)
				return string.Empty;
			
			string elapsed = string.Empty;
			
			DateTime now = DateTime.Now;
			if (lastTimestamp != null)
				elapsed = string.Format(" ({0}s)", (now - lastTimestamp.Value).TotalSeconds);
			
			lastTimestamp = now;
			
			return now.ToString("dd/MM/yy hh:mm:ss.fff") + elapsed + " - ";
		}
	}
	
	#region ILogger implementation
	public void Log (object message) {
		Debug.Log(timestamp + message);
	}
	public void LogError (object message) {
		Debug.LogError(timestamp + message);
	}
	public void LogWarning (object message) {
		Debug.LogWarning(timestamp + message);
	}
	public void LogInfo (object message) {
		if (logInfo)
			Debug.Log(timestamp + message);
	}
	#endregion
}
