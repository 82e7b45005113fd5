/*
 * Fills a side-scrolling list with one item per friend character and titles it with the friend's
 * name. Each item carries its character data. When the list snaps to an item, OnSnap reads that
 * data back and rewrites the class line with the localised class name and level.
 */
using MelviNex.GameState.Entities;
using UnityEngine;

public class FriendCharacterList : MonoBehaviour {
    [SerializeField]
    private SpriteText m_title;
    [SerializeField]
    private SpriteText m_classNameText;
    [SerializeField]
    private UISideScrollList m_scrollList;

    public void Populate(FriendData friendData) {
        if(m_scrollList != null) {
            // Removing the handler before adding it keeps exactly one subscription when Populate
            // runs again for another friend.
            m_scrollList.OnSnap -= OnSnap;
            m_scrollList.OnSnap += OnSnap;
        }
        foreach(var characterData in friendData.characters) {
            var item = new FriendCharacterListItem();
            item.FriendCharacterData = characterData;
            item.Icon = characterData.characterClass.entity.icon;
            m_scrollList.AddItem(item);
        }
        m_scrollList.InitFillSlots();
        m_title.Text = string.Format("{0} {1}'s " + Core.Service.GetLocalisedString("CHARACTERS"), friendData.firstName, friendData.lastName);
    }

    void Refresh(FriendData.FriendCharacterData a_characterData) {
        m_classNameText.Text = string.Format(
            "{0} - {1} {2}",
            Core.Service.GetLocalisedString(a_characterData.characterClass.entity.name),
            Core.Service.GetLocalisedString("LEVEL"),
            a_characterData.level
        );
    }

    void OnSnap(int a_index, UISideScrollListItem a_item) {
        // The cast expects every item to be a FriendCharacterListItem added by Populate.
        Refresh((a_item as FriendCharacterListItem).FriendCharacterData);
    }

    public void ClearList() {
        m_scrollList.ClearList();
    }
}
