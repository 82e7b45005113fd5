// Stand-in for the EZ GUI plug-in, written from the game's callers: panels and the panel manager.
// Transitions happen at once. A panel is showing from BringIn until Dismiss; with
// deactivateAllOnDismiss it is also deactivated while dismissed, and from its start until brought in.
using System.Collections.Generic;
using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
	public bool deactivateAllOnDismiss;

	protected bool m_showing;

	public bool IsShowing
	{
		get { return m_showing; }
	}

	// A panel starts dismissed: one that deactivates on dismiss goes inactive unless it was brought in first.
	protected virtual void Start()
	{
		if (!m_showing && deactivateAllOnDismiss)
			gameObject.SetActiveRecursively(false);
	}

	public virtual void BringIn()
	{
		if (deactivateAllOnDismiss)
			gameObject.SetActiveRecursively(true);
		m_showing = true;
	}

	public virtual void Dismiss()
	{
		m_showing = false;
		if (deactivateAllOnDismiss)
			gameObject.SetActiveRecursively(false);
	}
}

public class UIPanel : UIPanelBase
{
}

public class UIBistateInteractivePanel : UIPanelBase
{
	public enum STATE
	{
		SHOWING,
		HIDDEN,
	}

	public STATE State
	{
		get { return m_showing ? STATE.SHOWING : STATE.HIDDEN; }
	}

	public void Reveal()
	{
		BringIn();
	}

	public void Hide()
	{
		Dismiss();
	}

	public void ToggleState()
	{
		if (m_showing)
			Hide();
		else
			Reveal();
	}
}

// TitleDialogueBox compares UIBistateInteractivePanel.State with UIBistateInteractiveState.On;
// On is the showing state.
public static class UIBistateInteractiveState
{
	public const UIBistateInteractivePanel.STATE On = UIBistateInteractivePanel.STATE.SHOWING;
}

public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION
	{
		Auto,
		Forwards,
		Backwards,
	}

	private static UIPanelManager s_instance;

	protected UIPanelBase m_current;
	protected List<UIPanelBase> m_history = new List<UIPanelBase>();

	public static UIPanelManager instance
	{
		get { return s_instance; }
	}

	public UIPanelBase CurrentPanel
	{
		get { return m_current; }
	}

	protected virtual void Awake()
	{
		s_instance = this;
	}

	protected virtual void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	// The panel of that name among the manager's children (inactive ones too); none, no change.
	public void BringIn(string panelName)
	{
		foreach (UIPanelBase panel in GetComponentsInChildren<UIPanelBase>(true))
		{
			if (panel.name == panelName)
			{
				BringIn(panel);
				return;
			}
		}
	}

	public void BringIn(UIPanelBase panel)
	{
		BringIn(panel, MENU_DIRECTION.Auto);
	}

	// Dismisses the current panel and shows the new one. Going forwards (or Auto) remembers the
	// dismissed panel for MoveBack.
	public void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
	{
		if (m_current != null && m_current != panel)
		{
			m_current.Dismiss();
			if (dir != MENU_DIRECTION.Backwards)
				m_history.Add(m_current);
		}
		m_current = panel;
		panel.BringIn();
	}

	public bool MoveBack()
	{
		if (m_history.Count == 0)
			return false;
		UIPanelBase panel = m_history[m_history.Count - 1];
		m_history.RemoveAt(m_history.Count - 1);
		BringIn(panel, MENU_DIRECTION.Backwards);
		return true;
	}

	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
			SetLayerRecursively(child.gameObject, layer);
	}
}
