/*
 * A scroll list item that also holds the friend character it stands for, so a snap handler can
 * read it back.
 */
using UnityEngine;
using MelviNex;
using MelviNex.GameState.Entities;

public class FriendCharacterListItem : UISideScrollListItem {
	FriendData.FriendCharacterData m_friendCharacterData;

	public FriendData.FriendCharacterData FriendCharacterData {
		get { return m_friendCharacterData; }
		set { m_friendCharacterData = value; }
	}
}
