// Stand-in for the EZ GUI plug-in, written from the game's callers: the sprite controls
// (UIButton, UIBtnChangePanel, UIProgressBar) and the list item that UIScrollList holds.
using UnityEngine;

public class AutoSpriteControlBase : SpriteBase, IUIObject
{
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public string text = "";

	[SerializeField] protected bool m_controlIsEnabled = true;
	[SerializeField] protected bool m_isDraggable;
	protected EZValueChangedDelegate changeDelegate;
	protected EZInputDelegate inputDelegate;

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public bool IsDraggable
	{
		get { return m_isDraggable; }
		set { m_isDraggable = value; }
	}

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}

	public void RemoveValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate -= del;
	}

	public void SetInputDelegate(EZInputDelegate del)
	{
		inputDelegate = del;
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void OnInput(POINTER_INFO ptr)
	{
		OnInput(ref ptr);
	}

	// A disabled or hidden control ignores input. The input delegates see every event; the event
	// named by whenToInvoke is a click, which calls the value-changed delegates and then methodToInvoke.
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled || IsHidden())
			return;
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		if (ptr.evt == whenToInvoke)
		{
			if (changeDelegate != null)
				changeDelegate(this);
			if (scriptWithMethodToInvoke != null && methodToInvoke != "")
				scriptWithMethodToInvoke.SendMessage(methodToInvoke);
		}
	}
}

public class UIButton : AutoSpriteControlBase
{
	public AudioSource soundOnClick;
}

public class UIListItem : UIButton, IUIListObject
{
}

public class UIBtnChangePanel : UIButton
{
	public enum CHANGE_METHOD
	{
		BringIn,
		Back,
	}

	public string panel = "";
	public CHANGE_METHOD changeType = CHANGE_METHOD.BringIn;

	// After the button's own delegates, a click brings in the named panel (or moves back).
	public override void OnInput(ref POINTER_INFO ptr)
	{
		base.OnInput(ref ptr);
		if (!m_controlIsEnabled || IsHidden() || ptr.evt != whenToInvoke)
			return;
		if (changeType == CHANGE_METHOD.Back)
			UIPanelManager.instance.MoveBack();
		else
			UIPanelManager.instance.BringIn(panel);
	}
}

public class UIProgressBar : AutoSpriteControlBase
{
	protected float m_value;

	public float Value
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}

	public void AttachToNode(GameObject go)
	{
	}
}
