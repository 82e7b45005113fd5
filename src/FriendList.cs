using UnityEngine;
using MelviNex.GameState.Entities;

/// <summary>
/// The friends list. The selected friend's mailbox becomes the stock manager's variable container,
/// so items can be moved or dropped into it.
/// </summary>
public class FriendList : MonoBehaviour
{
	[SerializeField] private StockManager m_stockManager;
	[SerializeField] private FriendButton m_buttonPrefab;
	[SerializeField] private UIScrollList m_scrollList;
	[SerializeField] private FriendInfoPanel m_friendInfoPanel;

	private FriendButton m_selection;

	/// <summary>
	/// Rebuilds the list with a button for each of the profile's friends; nobody is selected.
	/// </summary>
	public void Populate()
	{
		m_selection = null;
		m_stockManager.VariableContainer = null;
		m_scrollList.ClearList(true);

		foreach (FriendData friend in Core.Service.Data.GameState.Profile.friends)
		{
			FriendButton button = Instantiate(m_buttonPrefab) as FriendButton;
			button.Init(friend, m_stockManager, m_friendInfoPanel, this);
			m_scrollList.AddItem(button.gameObject);
		}
		m_scrollList.RepositionItems();
	}

	public void Select(FriendButton a_button)
	{
		if (m_selection != null)
		{
			m_selection.OnSelection(false);
		}

		m_selection = a_button;
		m_selection.OnSelection(true);
		m_stockManager.VariableContainer = m_selection.Mailbox.gameObject;
	}
}
