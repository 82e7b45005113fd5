/*
 * Drives one dialogue panel with a message and up to two buttons, reached through the static
 * Instance set in Start. Each ShowDialogueBox overload sets the text, stores the button actions
 * and shows or hides the buttons. If the panel is already On, the call only logs, unless
 * prioritise is set. A button press hides the panel and then runs the stored action for that
 * button, if there is one.
 */
using UnityEngine;

public class TitleDialogueBox : MonoBehaviour 
{
	// Members

	[SerializeField] private UIBistateInteractivePanel m_panel;
	[SerializeField] private SpriteText m_text;
	
	[SerializeField] private UIButton m_button1;
	[SerializeField] private UIButton m_button2;
	
	[SerializeField] private SpriteText m_button1Text;
	[SerializeField] private SpriteText m_button2Text;

	[SerializeField] private Transform m_button1DefaultPos;
	

	// Setup

	public static TitleDialogueBox Instance { get; private set; }

	public UIBistateInteractivePanel Panel
	{ 
		get { return m_panel; }
	}

	public void Start()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	
	// Methods

	public delegate void DialogueDelegate();
	
	private DialogueDelegate onButton1Delegate;
	private DialogueDelegate onButton2Delegate;

	public void ShowDialogueBox(string a_text, DialogueDelegate a_button1Action, string a_button1Text, DialogueDelegate a_button2Action, string a_button2Text, bool prioritise)
	{
		// Reset first because the one-button and no-button overloads move this button to x = 0,
		// and that position would otherwise carry over to a two-button box.
		m_button1.transform.localPosition = m_button1DefaultPos.localPosition;
		if (m_panel.State != UIBistateInteractiveState.On || prioritise)
		{
			m_text.Text = a_text;

			onButton1Delegate = a_button1Action;
			// A null label shows a visible placeholder instead of blank text.
			m_button1Text.Text = a_button1Text ?? "[[NULL]]";
	
			onButton2Delegate = a_button2Action;
			m_button2Text.Text = a_button2Text ?? "[[NULL]]";
	
			m_button1.gameObject.SetActiveRecursively(true);
			m_button2.gameObject.SetActiveRecursively(true);
	
			m_panel.Reveal();
		}
		else
		{
			Debug.Log("Dialogue Panel already displaying");
		}
	}

	public void ShowDialogueBox(string a_text, DialogueDelegate a_button1Action, string a_button1Text, bool prioritise)
	{
		m_button1.transform.localPosition = m_button1DefaultPos.localPosition;
		if (m_panel.State != UIBistateInteractiveState.On || prioritise)
		{
			m_text.Text = a_text;

			onButton1Delegate = a_button1Action;
			m_button1Text.Text = a_button1Text;
			
			// Cleared so that an action stored by an earlier two-button call cannot fire.
			onButton2Delegate = null;
			m_button2Text.Text = string.Empty;
			
			m_panel.Reveal();

			m_button1.gameObject.SetActiveRecursively(true);
			m_button2.gameObject.SetActiveRecursively(false);

			var temp = m_button1.transform.localPosition;
			temp.x = 0;
			m_button1.transform.localPosition = temp;
		}
		else
		{
			Debug.Log("Dialogue Panel already displaying");
		}
	}

	public void ShowDialogueBox(string a_text, bool prioritise = true)
	{
		m_button1.transform.localPosition = m_button1DefaultPos.localPosition;
		if (m_panel.State != UIBistateInteractiveState.On || prioritise)
		{
			m_text.Text = a_text;
			
			onButton1Delegate = null;
			m_button1Text.Text = string.Empty;
			
			onButton2Delegate = null;
			m_button2Text.Text = string.Empty;
			
			m_panel.Reveal();
			
			// With both buttons hidden, the box only goes away through Close.
			m_button1.gameObject.SetActiveRecursively(false);
			m_button2.gameObject.SetActiveRecursively(false);
			
			var temp = m_button1.transform.localPosition;
			temp.x = 0;
			m_button1.transform.localPosition = temp;	}
		else
		{
			Debug.Log("Dialogue Panel already displaying");
		}
	}


	public void OnButton2Press()
	{
		Close();
		if (onButton2Delegate != null)
			onButton2Delegate();
	}

	public void OnButton1Press()
	{
		// The panel is hidden first, so the action runs after the box has been asked to close.
		Close();
		if (onButton1Delegate != null)
			onButton1Delegate();
	}

	public void Close()
	{
		m_panel.Hide();
	}
}
