using UnityEngine;

/// <summary>
/// A tutorial popup shown once; that it was shown is kept in the device storage under the
/// object's name.
/// </summary>
public class TutorialTitlePopup : MonoBehaviour
{
	[SerializeField] private string m_text;

	private string StorageKey
	{
		get { return "tutorial_" + name; }
	}

	public bool isDone
	{
		get { return Core.Env.DeviceStorage.GetBool(StorageKey) ?? false; }
	}

	public void ShowTutorial()
	{
		TitleDialogueBox.Instance.ShowDialogueBox(Core.Service.GetLocalisedString(m_text), null, Core.Service.GetLocalisedString("OK"), false);
		Core.Env.DeviceStorage.Set(StorageKey, true);
	}
}
