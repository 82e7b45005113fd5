/*
 * Implements IReporting by passing each call straight to the matching static Apsalar method, with
 * its arguments unchanged and nothing else done. The event overloads take zero to four name/value
 * pairs. StartSession and ResumeSession read the key and secret from CoreController.Instance each
 * time they are called, so the controller must exist by then.
 */
using Core;

/// <summary>
/// Reports events and sessions to Apsalar through the Apsalar JNI wrapper, with the Android key and
/// secret set on the CoreController.
/// </summary>
public class iOSApsalarReporting : IReporting {
	
	#region IReporting implementation
	public void Event (string name) {
		Apsalar.ApsalarEvent(name);
	}
	public void Event (string name, string argName, string argValue) {
		Apsalar.ApsalarEventWithArg(name, argName, argValue);
	}
	public void Event (string name, string argName, string argValue, string argName2, string argValue2) {
		Apsalar.ApsalarEventWithArg(name, argName, argValue, argName2, argValue2);
	}
	public void Event (string name, string argName, string argValue, string argName2, string argValue2, string argName3, string argValue3) {
		Apsalar.ApsalarEventWithArg(name, argName, argValue, argName2, argValue2, argName3, argValue3);
	}
	/// <summary>
	/// Four name/value pairs are the most any overload here accepts, and they are passed on in the
	/// order given.
	/// </summary>
	public void Event (string name, string argName, string argValue, string argName2, string argValue2, string argName3, string argValue3, string argName4, string argValue4) {
		Apsalar.ApsalarEventWithArg(name, argName, argValue, argName2, argValue2, argName3, argValue3, argName4, argValue4);
	}
	
	public void StartSession () {
		Apsalar.ApsalarStartSession(CoreController.Instance.apsalarKeyAndroid, CoreController.Instance.apsalarSecretAndroid);
	}
	public void ResumeSession () {
		// Resuming sends the same key and secret as StartSession.
		Apsalar.ApsalarReStartSession(CoreController.Instance.apsalarKeyAndroid, CoreController.Instance.apsalarSecretAndroid);
	}
	public void EndSession () {
		Apsalar.ApsalarEndSession();
	}
	#endregion
}
