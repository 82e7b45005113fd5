/*
 * Runs a side-scrolling character picker. CreateList wires the snap, main-button and delete
 * handlers, then builds one item per profile character plus a trailing empty "new character" item,
 * reordered around the active character. Each snap calls Refresh, which shows either a character's
 * name, level, difficulty and continue/unlock label or the create-new text, and shows or hides the
 * delete button. The main button continues with the character and opens the town, starts a class
 * unlock, or opens class select while slots remain. Deleting asks for confirmation, removes the
 * selected character and then calls OnEnable.
 */
using System.Collections.Generic;
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

public class CharacterSideScrollList : ClassSideScrollList
{
	[SerializeField] private UIPanel m_townPanel;
	[SerializeField] private UIPanel m_classSelectPanel;
	[SerializeField] private UIButton m_deleteButton;
	[SerializeField] private string m_continueText = "CONTINUE";
	
	[SerializeField] private SpriteRoot m_difficultyBackground;
	[SerializeField] private SpriteText m_difficultyText;
	
	/// <summary>
	/// Points at the profile's own characters list; it is assigned in SortAndAddCharacters, not
	/// copied.
	/// </summary>
	List<CharacterData> characters;
	
	public CharacterSideScrollListItem SelectedItem
	{
		get
		{
			if (m_scrollList != null)
				return m_scrollList.SelectedItem as CharacterSideScrollListItem;
			else
				return null;
		}
	}
	
	protected override void CreateList()
	{
		m_scrollList.ClearList();
		// Removing each delegate before adding it keeps a handler from being registered twice when
		// CreateList runs again.
		m_scrollList.OnSnap -= OnSnap;
		m_scrollList.OnSnap += OnSnap;
		if (m_button)
		{
			m_button.RemoveValueChangedDelegate(OnButtonPress);
			m_button.AddValueChangedDelegate(OnButtonPress);
		}
		if (m_deleteButton)
		{
			m_deleteButton.RemoveValueChangedDelegate(OnDeletePressed);
			m_deleteButton.AddValueChangedDelegate(OnDeletePressed);
		}

		SortAndAddCharacters();
		
		// Set up highlight:
		m_scrollList.InitFillSlots();

		// SelectedItem is dereferenced without a null check, so an item must be selected here; the
		// list is never empty because the new-character item is always added.
		m_deleteButton.Hide( SelectedItem.Character == null );
		HideDifficulty(SelectedItem.Character == null);
	}
	
	void SortAndAddCharacters()
	{
		PlayerProfile profile = Core.Service.Data.GameState.Profile;
		
		int slotLimit = GameProperties.Instance.characters.slotLimit;
		
		characters = profile.characters;
		List<CharacterSideScrollListItem> items = new List<CharacterSideScrollListItem>();
		
		CharacterSideScrollListItem activeListItem = null;

		foreach (CharacterData character in characters)
		{
			CharacterSideScrollListItem item = new CharacterSideScrollListItem();
			item.Character = character;
			// A character is highlighted when its level equals the number of XP curve entries,
			// e.g. level 20 with a 20-entry curve.
			if (character.level == GameProperties.Instance.xp.curve.Count)
			{
				item.Highlight = true;
			}
			items.Add(item);
			
			if (profile.activeCharacter != null && item.Character == profile.activeCharacter)
			{
				activeListItem = item;
			}
		}

		// A null Character marks the create-new entry; Refresh, OnButtonPress and the delete
		// button all branch on it.
		CharacterSideScrollListItem newCharItem = new CharacterSideScrollListItem();
		newCharItem.Character = null;
		items.Add(newCharItem);
		
		if(activeListItem != null) {
			// The active item's index is passed so the list is reordered around it; without an
			// active character the saved order is kept.
			items = m_scrollList.SplitAndShiftList(items, items.IndexOf(activeListItem));
		}
		
		foreach (CharacterSideScrollListItem item in items)
		{
			m_scrollList.AddItem(item);
		}
	}
	
	
	protected override void OnButtonPress(IUIObject obj)
	{
		CharacterData character = SelectedItem.Character;
		if (character != null)
		{
			// A trial-available class is treated like an unlocked one, matching the continue label
			// chosen in UpdateCharacter.
			if (Core.Service.Data.GameState.Profile.isUnlocked(character.characterClass) || Core.Service.Data.MarketingService.IsAvailableForTrial(character.characterClass))
			{
				Core.Service.Data.CharacterManager.SetActive(character);
				UIPanelManager.instance.BringIn("Town");
			}
			else
			{
				ProcessClassUnlock(character.characterClass, true, null);
			}
		}
		else
		{
			// Open class-select:
			if (Core.Service.Data.GameState.Profile.characters.Count < GameProperties.Instance.characters.slotLimit)
				UIPanelManager.instance.BringIn(m_classSelectPanel);
			else
				TitleDialogueBox.Instance.ShowDialogueBox(Core.Service.GetLocalisedString("CHARACTER_SLOTS_FULL"), null, Core.Service.GetLocalisedString("OK"), false);
		}
	}

	protected override void Refresh(ClassSideScrollListItem a_item)
	{
		CharacterSideScrollListItem item = a_item as CharacterSideScrollListItem;
		if (item != null)
		{
			CharacterData character = item.Character;
			if (character != null)
			{
				UpdateCharacter(character);
			}
			else
			{
				HideDifficulty(true);
				m_nameText.Text = Core.Service.GetLocalisedString("NEW_CHARACTER");
				m_buttonText.Text = Core.Service.GetLocalisedString(m_createText);
				
				if (m_descriptionText != null)
					m_descriptionText.Text = Core.Service.GetLocalisedString("NEW_CHARACTER_DESCRIPTION");
			}
			m_deleteButton.Hide( character == null );
		}
		m_scrollList.Refresh();
	}

	void UpdateCharacter(CharacterData a_Character) {
		// Snapping onto a character makes it active at once, before the main button is pressed.
		Core.Service.Data.CharacterManager.SetActive(a_Character);
		
		bool unlocked = Core.Service.Data.GameState.Profile.isUnlocked(a_Character.characterClass);
		
		string name = Core.Service.GetLocalisedString(a_Character.characterClass.entity.name);
		m_nameText.Text = string.Format("{0} - {1} {2}", name, Core.Service.GetLocalisedString("LEVEL"), a_Character.level);
		
		HideDifficulty(false);
		m_difficultyText.Text = string.Format(Core.Service.GetLocalisedString("CHARACTER_SELECT_DIFFICULTY"), Core.Service.GetLocalisedString(a_Character.difficulty.ToString()));

		if (unlocked || Core.Service.Data.MarketingService.IsAvailableForTrial(a_Character.characterClass))
		{
			m_buttonText.Text = Core.Service.GetLocalisedString(m_continueText);
		}
		else
		{
			// May need to talk to the purchasing service to get data on this item:
			if (Core.Service.Data.IAPManager.hasFetchedData)
			{
				m_buttonText.Text = Core.Service.GetLocalisedString(m_unlockText);
			}
			else
			{
				// On a successful fetch the callback reruns UpdateCharacter so the label is chosen
				// again with the data; on failure it falls back to the unlock text.
				Core.Service.Data.IAPManager.FetchPurchaseData(TitleDialogueBox.Instance, 
				delegate(bool ok)
				{
					if(ok)
					{
						UpdateCharacter(a_Character);
					}
					else
					{
						m_buttonText.Text = Core.Service.GetLocalisedString(m_unlockText);
					}
				});
			}
		}
		
		if (m_descriptionText != null)
			m_descriptionText.Text = Core.Service.GetLocalisedString(a_Character.characterClass.entity.classDescription);
	}
	
	protected override void OnSnap(int a_index, UISideScrollListItem a_item)
	{
		CharacterSideScrollListItem newCharSelectItem = a_item as CharacterSideScrollListItem;
		Refresh(newCharSelectItem);
		if (m_heroSymbolDisplay != null)
		{
			// For the create-new item, ClassType is whatever the item already held, because the
			// Character setter skips null.
			m_heroSymbolDisplay.Class = newCharSelectItem.ClassType;
		}
	}
	
	void OnDeletePressed(IUIObject obj)
	{
		TitleDialogueBox.Instance.ShowDialogueBox( string.Format( Core.Service.GetLocalisedString("DELETE_CHARACTER_PROMPT"), Core.Service.GetLocalisedString(SelectedItem.Character.characterClass.entity.name) ), RemoveSelectedCharacter, Core.Service.GetLocalisedString("YES"), null, Core.Service.GetLocalisedString("NO"), false);
	}

	void RemoveSelectedCharacter() 
	{
		Core.Service.Data.CharacterManager.RemoveCharacter(SelectedItem.Character);
		// The highlight flag is cleared on the removed character's item before OnEnable is
		// invoked.
		SelectedItem.Highlight = false;
		OnEnable();
	}

	/// <summary>
	/// Passing true hides both the difficulty text and its background; false shows both.
	/// </summary>
	void HideDifficulty(bool tf) {
		m_difficultyText.Hide(tf);
		m_difficultyBackground.Hide(tf);
	}

	

}

public class CharacterSideScrollListItem : ClassSideScrollListItem
{
	private CharacterData m_character;
	public CharacterData Character
	{
		get
		{
			return m_character;
		}
		set
		{
			m_character = value;
			if (m_character != null)
			{
				// Assigning null leaves ClassType unchanged rather than clearing it.
				ClassType = m_character.characterClass.entity;
			}
		}
	}
}
