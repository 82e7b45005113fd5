using System;
using UnityEngine;

/// <summary>
/// One step of a tutorial: IsValid decides whether it is shown, and its OK button completes it.
/// </summary>
public abstract class TutorialGeneric : MonoBehaviour
{
	[SerializeField] protected UIButton m_okButton;

	public abstract bool IsValid { get; }

	protected virtual void Start()
	{
		m_okButton.SetValueChangedDelegate(OnOK);
	}

	protected virtual void OnOK(IUIObject a_obj)
	{
		throw new NotImplementedException("tutorial step completion (issue 11)");
	}
}
