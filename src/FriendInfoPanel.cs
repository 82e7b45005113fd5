/*
 * Toggles a panel listing a friend's characters. Opening from the hidden state first shows a
 * loading message, then clears and refills the list for the given friend. Calling ShowPanel on an
 * open panel only toggles it, leaving the list as it is. OnButtonPress clears the list before
 * toggling.
 */
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using UnityEngine;

public class FriendInfoPanel : MonoBehaviour {
    [SerializeField]
    private UIBistateInteractivePanel m_panel;

    [SerializeField]
    private SpriteText m_text;
    [SerializeField]
    private FriendCharacterList m_friendCharacterList;

    [SerializeField]
    private FriendCharacterDisplay m_characterDisplayPrefab;

    public void ShowPanel (FriendData friendData, UIButton button) {
        if(m_panel.State == UIBistateInteractivePanel.STATE.HIDDEN) {
            m_text.Text = Core.Service.GetLocalisedString("TAVERN_LOADING_FRIENDS_LIST");
            m_friendCharacterList.ClearList();
            m_friendCharacterList.Populate(friendData);
        }
        m_panel.ToggleState();
    }

    void OnButtonPress() {
        m_friendCharacterList.ClearList();
        m_panel.ToggleState();
    }
}
