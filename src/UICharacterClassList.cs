/*
 * Fills a scroll list with a button for each class in the data set, followed by one button per
 * future class name id, then scrolls to the first item. Whenever an item snaps into place, Refresh
 * copies its class, description and portrait and sets up the create button. CurrentClassType
 * exposes the class selected last.
 */
using UnityEngine;

public class UICharacterClassList : MonoBehaviour 
{
	[SerializeField] UICharacterClassButton	m_classButtonPrefab;

	[SerializeField] Icon 														m_portrait;
	[SerializeField] SpriteText 												m_classDescription;
	[SerializeField] private UIButton											m_createCharacterButton;
	[SerializeField] private SpriteText											m_createButtonText;
	[SerializeField] private string												m_createText;
	[SerializeField] private string												m_lockedText;
	[SerializeField] private string												m_unavailableText;
	[SerializeField] private string[]											m_futureClassNameIds;
	
	UIScrollList																m_scrollList;

	MelviNex.DataEntities.ClassType												m_lastSelectedClass;
	public MelviNex.DataEntities.ClassType											CurrentClassType { get { return m_lastSelectedClass; } }

	private void Awake()
	{
		m_scrollList = GetComponent<UIScrollList>();
	}

	private void Start()
	{		
		// Class buttons are added first, so the future placeholders always come after the real
		// classes.
		foreach (var classType in Core.Env.DataSet.GetSet<MelviNex.DataEntities.ClassType>())
		{
			var button = Instantiate(m_classButtonPrefab) as UICharacterClassButton;
			button.Initialise(classType);
			m_scrollList.AddItem(button.gameObject);
		}

		foreach (var classNameId in m_futureClassNameIds)
		{
			var button = Instantiate(m_classButtonPrefab) as UICharacterClassButton;
			button.Initialise(classNameId);
			m_scrollList.AddItem(button.gameObject);
		}
		
		m_scrollList.AddItemSnappedDelegate(OnSnap);
		m_scrollList.RepositionItems();
		m_scrollList.ScrollToItem(0, 0.0f);
	}
	
	private void OnSnap(IUIListObject item)
	{
		Refresh(item);
	}
	
	public void Refresh(IUIListObject item)
	{
		var itemComponent = item.gameObject.GetComponent<UICharacterClassButton>();
		// Items without a UICharacterClassButton leave the screen unchanged.
		if (itemComponent != null)
		{
			m_lastSelectedClass = itemComponent.ClassType;
			m_classDescription.Text = itemComponent.Description;
			m_portrait.IconType = itemComponent.Icon;
			
			// A locked class still leaves the button enabled and only changes its label; only a
			// null class, from a future entry, disables it.
			if(m_lastSelectedClass != null)
			{
				if(Core.Service.Data.GameState.Profile.isUnlocked(m_lastSelectedClass))
				{
					m_createCharacterButton.controlIsEnabled = true;
					m_createButtonText.Text = Core.Service.GetLocalisedString(m_createText);
				}
				else
				{
					m_createCharacterButton.controlIsEnabled = true;
					m_createButtonText.Text = Core.Service.GetLocalisedString(m_lockedText);
				}
			}
			else
			{
				m_createCharacterButton.controlIsEnabled = false;
				m_createButtonText.Text = Core.Service.GetLocalisedString(m_unavailableText);
			}
		}
	}
	/// <summary>
	/// Re-applies the item that is currently snapped.
	/// </summary>
	public void Refresh()
	{
		Refresh(m_scrollList.SnappedItem);
	}
}
