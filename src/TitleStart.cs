/*
 * Sets up the title menu panels when the scene starts, unless the version check blocks it. The
 * static m_firstTime flag outlives scene loads until Reset is called, so the return panels and the
 * LevelUpScreen only appear on later visits. The character's XP and level tokens are reset at the
 * end; this must stay after ShowPanel, which reads them while it fills the screen.
 */
using UnityEngine;

public class TitleStart : MonoBehaviour 
{
	[SerializeField] private UIPanel	m_initialPanel				= null;
	[SerializeField] private UIPanel	m_initialPanelOnReturn		= null;
	[SerializeField] private UIPanel	m_initialPanelOnStart       = null;
	[SerializeField] private UIPanel	m_initialPanelOnLevelUp		= null;

	[SerializeField] private LevelUpScreen	m_levelUpPanel			= null;

	static bool m_firstTime = true;
	[SerializeField] public TitleDialogueBox dialogueBox;
	
	private void Awake()
	{
	}

	private void Start()
	{
		// Returning here skips everything, so m_firstTime keeps its value.
		if(TitleManager.CheckVersionsAndBlockAsRequired(dialogueBox))
			return;

		MelviNex.GameState.Entities.CharacterData character = Core.Service.Data.GameState.Profile.activeCharacter;

		UIPanelManager.instance.BringIn(m_initialPanel, UIPanelManager.MENU_DIRECTION.Forwards);

		if (!m_firstTime)
		{
			UIPanelManager.instance.BringIn(m_initialPanelOnReturn, UIPanelManager.MENU_DIRECTION.Forwards);
			if (character != null && character.levelUpToken > 0)
			{
				UIPanelManager.instance.BringIn(m_initialPanelOnLevelUp, UIPanelManager.MENU_DIRECTION.Forwards);
			}

			if(character != null && LoadManager.CurrentState != LoadManager.State.Fail)
			{
				// Shown on every return with a character unless loading failed. A zero token shows progress without
				// a level-up.
				m_levelUpPanel.ShowPanel(character.levelUpToken);
			}
		}

		if (character == null)
		{
			UIPanelManager.instance.BringIn(m_initialPanelOnStart, UIPanelManager.MENU_DIRECTION.Forwards);
		}

		m_firstTime = false;

		if (character != null) 
			character.ResetXPLevelTokens();
	}

	public static void Reset()
	{
		m_firstTime = true;
	}
}
