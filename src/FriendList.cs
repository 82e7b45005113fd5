using UnityEngine;

/// <summary>
/// The friends list. The selected friend's mailbox becomes the stock manager's variable container,
/// so items can be moved or dropped into it.
/// </summary>
public class FriendList : MonoBehaviour
{
	[SerializeField] private StockManager m_stockManager;

	private FriendButton m_selection;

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
