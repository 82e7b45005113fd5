/*
 * A scroll-list entry for one skin that reports whether the skin is unlocked and can put it on the
 * active character.
 */
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using Core;

public class SkinShopItem : ClassSideScrollListItem
{
	private SkinShop m_menu = null;

    public bool CanEquip
    {
        get { return Core.Service.Data.GameState.Profile.isUnlocked(SkinType); }
    }
    public SkinShop Menu
    {
        get { return m_menu; }
        set { m_menu = value; }
    }
	/// <summary>
	/// Sets the active character's skin and then refreshes the owning menu, so Menu must be set
	/// first.
	/// </summary>
	public void Equip()
	{
        Core.Service.Data.GameState.Profile.activeCharacter.Skin = SkinType.skin;
		m_menu.Refresh();
	}
}
