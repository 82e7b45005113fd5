using System.Collections;
using UnityEngine;

/// <summary>
/// Back button. This is used to manage how the application responds when the device's back button is pressed. A function in this class is called when a tap is detected on the back button prefab or an equivalent functionality is implemented.
/// </summary>
public class BackButton : MonoBehaviour
{
	/// <summary>
	/// The m_button.
	/// </summary>
	[SerializeField]
	private UIBtnChangePanel m_button;
	[SerializeField]
	private float m_enableDelay = 0.3f;

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable()
	{
		// The button starts disabled on every enable and turns on only after m_enableDelay, so a
		// back press in that window is ignored.
		m_button.controlIsEnabled = false;
		StartCoroutine(EnableButton());
	}
	
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	private void OnDisable()
	{
		// Disabling before the delay ends leaves the button disabled until the next OnEnable
		// restarts the wait.
		StopAllCoroutines();
	}

	/// <summary>
	/// Enables the button.
	/// </summary>
	/// <returns>The button.</returns>
	private IEnumerator EnableButton()
	{
		// Real time is used so the delay still elapses when Time.timeScale is 0. With 0.3, the
		// loop ends on the first frame more than 0.3 s after enable.
		float startFrameTime = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup - startFrameTime <= m_enableDelay)
		{
			yield return null;
		}

		m_button.controlIsEnabled = true;
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	private void Update()
	{
		// On Android, Unity reports the device back key as KeyCode.Escape.
		if (m_button.controlIsEnabled && Input.GetKeyDown(KeyCode.Escape))
		{
			//if focus changes, need to block button here
			if (TitleDialogueBox.Instance == null || ((TitleDialogueBox.Instance != null) && (TitleDialogueBox.Instance.Panel.IsShowing == false)))
			{
				// Sends the button its own trigger event, so it acts as if tapped.
				m_button.OnInput(new POINTER_INFO{evt = m_button.whenToInvoke, id = -1});
			}
		}
	}
}
