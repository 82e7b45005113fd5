// Stand-in for the EZ GUI plug-in, written from the game's callers: the UI manager, its cameras and
// the pointer listeners, and the animations the game calls.
using UnityEngine;

[System.Serializable]
public class EZCameraSettings
{
	public Camera camera;
}

public class UIManager : MonoBehaviour
{
	private static UIManager s_instance;

	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];
	public bool blockInput;

	protected PointerInfoDelegate mouseTouchListeners;

	public static UIManager instance
	{
		get { return s_instance; }
	}

	// With no camera set, the main camera is the UI camera.
	protected virtual void Awake()
	{
		s_instance = this;
		if (uiCameras.Length == 0)
			uiCameras = new EZCameraSettings[] { new EZCameraSettings { camera = Camera.main } };
	}

	protected virtual void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	public void AddMouseTouchPtrListener(PointerInfoDelegate del)
	{
		mouseTouchListeners += del;
	}

	// Hands one pointer event on: to the control under it (targetObj) unless input is blocked,
	// then to every pointer listener.
	public void DispatchInput(POINTER_INFO ptr)
	{
		if (!blockInput && ptr.targetObj != null)
			ptr.targetObj.OnInput(ptr);
		if (mouseTouchListeners != null)
			mouseTouchListeners(ptr);
	}
}

public class EZAnimation
{
	public enum EASING_TYPE
	{
		ExponentialOut,
	}

	public delegate float Interpolator(float time, float start, float delta, float duration);

	public static Interpolator GetInterpolator(EASING_TYPE type)
	{
		return ExponentialOut;
	}

	private static float ExponentialOut(float time, float start, float delta, float duration)
	{
		if (time == duration)
			return start + delta;
		return delta * (1.0f - Mathf.Pow(2.0f, -10.0f * time / duration)) + start;
	}
}

// A punch scales its subject out and back to where it began, so its end value is the scale it
// already has: nothing is changed.
public class PunchScale : EZAnimation
{
	public static PunchScale Do(GameObject sub, Vector3 mag, float dur)
	{
		return new PunchScale();
	}
}
