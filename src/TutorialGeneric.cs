using UnityEngine;

/// <summary>
/// One step of a tutorial: IsValid decides whether it is shown, and its OK button completes it.
/// A completed step is kept in the device storage under the object's name and is not shown again.
/// </summary>
public abstract class TutorialGeneric : MonoBehaviour
{
	[SerializeField] protected UIButton m_okButton;

	public abstract bool IsValid { get; }

	public bool isDone
	{
		get { return Core.Env.DeviceStorage.GetBool("tutorial_" + name) ?? false; }
	}

	protected virtual void Start()
	{
		m_okButton.SetValueChangedDelegate(OnOK);
		gameObject.SetActive(IsValid && !isDone);
	}

	protected virtual void OnOK(IUIObject a_obj)
	{
		Core.Env.DeviceStorage.Set("tutorial_" + name, true);
		gameObject.SetActive(false);
	}
}
