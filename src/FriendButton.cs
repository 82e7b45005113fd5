/*
 * Shows one friend as a selectable row. Init stores the friend, the info panel and the owning
 * list, labels the row with the friend's first and last name, and hands the friend and stock
 * manager to the attached mailbox. Pressing the main button, through Select or OnButtonPress,
 * passes this row to the list. The examine button opens the info panel for this friend. Init has
 * to run before any press, because the handlers use the references it stores.
 */
using MelviNex;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using UnityEngine;

public class FriendButton : MonoBehaviour {
	[SerializeField]
	private SpriteText m_description;

	[SerializeField]
	private UIButton m_button;
	[SerializeField]
	private Mailbox m_mailbox;
	[SerializeField]
	private SpriteRoot m_selectedGlyph;
	[SerializeField]
	private ControlBase m_examineButton;
	[SerializeField]
	private Icon m_examineIcon;

	FriendData m_friendData;
	FriendInfoPanel m_friendInfoPanel;
	FriendList m_friendList;

	public Mailbox Mailbox { get { return m_mailbox; } }
	public UIButton Button { get { return m_button; } }

	public FriendData Friend { get { return m_friendData; }}

	// Use this for initialization
	void Start () {
		// The examine button and its icon are optional. Each is wired only when Unity's null test
		// finds it assigned.
		if(m_examineButton) {
			m_examineButton.AddValueChangedDelegate(Examine);
		}
		if(m_examineIcon) {
			m_examineIcon.IconType = Core.Env.DataSet.Get<IconType>("help");
		}
	}

	public void Init(FriendData _friendData, StockManager _stockManager, FriendInfoPanel _friendInfoPanel, FriendList _friendList) {
		Debug.Log("Starting init friend button");
		m_friendData = _friendData;
		m_friendInfoPanel = _friendInfoPanel;
		m_friendList = _friendList;
		if(m_button) {
			m_button.AddValueChangedDelegate(Select);
		}

		m_description.Text = string.Format("{0} {1}", m_friendData.firstName, m_friendData.lastName);
		Debug.Log("About to init mailbox");
		m_mailbox.Init(_friendData, _stockManager);
		Debug.Log("Init friend button complete");
	}

	public void OnButtonPress() {
		m_friendList.Select(this);
	}

	public void Select(IUIObject obj) {
		m_friendList.Select(this);
	}

	public void OnSelection(bool tf) {
		// Hide takes the inverse of tf, so passing true shows the selected glyph and passing false
		// hides it.
		m_selectedGlyph.Hide(!tf);
	}

	public void Examine(IUIObject obj) {
		m_friendInfoPanel.ShowPanel(m_friendData, m_button);
	}
}
