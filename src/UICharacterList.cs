/*
 * Lists the profile's characters in a scroll list, with a new-character entry at the end whose
 * index equals the character count. Snapping to an item changes the profile's active character and
 * points the continue button at either the town panel or the class-select panel.
 */
using UnityEngine;

[RequireComponent (typeof (UIScrollList))]
public class UICharacterList : MonoBehaviour 
{
	[SerializeField] UICharacterButton	m_buttonPrefab  = null;

	[SerializeField] Icon 				m_portrait		= null;

	[SerializeField] UIBtnChangePanel 	m_continueButton		= null;
	[SerializeField] string				m_newCharacterStringKey = "NEW_CHARACTER_CLICK";

	[SerializeField] UISummonsSlotButton	m_summonsQuickCollect = null;

	[SerializeField] string 			m_newCharacterPanel      = "Class Select";
	[SerializeField] string 			m_existingCharacterPanel = "Town";

	UIScrollList														m_scrollList;
	/// <summary>
	/// Unity calls OnEnable before the first Start, so init stops OnEnable from building the list
	/// twice on first show; later enables clear the list and rebuild it by calling Start again.
	/// </summary>
	bool																init;

	private void Awake()
	{
		m_scrollList = GetComponent<UIScrollList>();
	}

	private void Start()
	{
		var profile = Core.Service.Data.GameState.Profile;

		int i = 0;
		foreach (var characterData in profile.characters)
		{
			var button = Instantiate(m_buttonPrefab) as UICharacterButton;
			button.Initialise(characterData, i++);
			m_scrollList.AddItem(button.gameObject);
		}

		// & new character
		var newCharacterButton = Instantiate(m_buttonPrefab) as UICharacterButton;
		newCharacterButton.Initialise(Core.Service.GetLocalisedString(m_newCharacterStringKey), profile.characters.Count);
		m_scrollList.AddItem(newCharacterButton.gameObject);

		m_scrollList.AddItemSnappedDelegate(OnSnap);
		m_scrollList.RepositionItems();

		// Starts on the active character, or on the first entry when none is set.
		m_scrollList.ScrollToItem(profile.activeCharacterIndex.HasValue ? profile.activeCharacterIndex.Value : 0, 0.0f);

		init = true;
	}
	private void OnSnap(IUIListObject item)
	{
		var itemComponent = item.gameObject.GetComponent<UICharacterButton>();

		if (itemComponent != null)
		{
			var profile = Core.Service.Data.GameState.Profile;

			// Only real characters become active; the trailing entry shows the empty portrait and
			// leads to class select.
			if (itemComponent.Index < profile.characters.Count)
			{
				profile.activeCharacterIndex = itemComponent.Index;
				
				m_portrait.IconType			 = profile.activeCharacter.characterClass.entity.icon;
				m_continueButton.panel 		 = m_existingCharacterPanel;
			}
			else
			{
				m_portrait.IconType			 = Core.Env.DataSet.Get<MelviNex.DataEntities.Icons.PortraitIconType>("Empty Portrait");
				m_continueButton.panel		 = m_newCharacterPanel;
			}
		}
	}

	void OnEnable()
	{
		if (init)
		{
			ResetList();
			Start();
		}
	}

	void ResetList()
	{
		m_scrollList.ClearList(true);
	}
}
