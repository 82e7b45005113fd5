/*
 * Fills the shop description panel from a skin, using its localised name and description plus an
 * already-equipped note when it is the active character's skin.
 */
using UnityEngine;
using Core;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

public class SkinShopItemDescription : ShopItemDescription
{
    public SkinType Skin
    {
        set
        {
			if (value != null)
			{
                m_name.Text = Service.GetLocalisedString(value.name);
                m_description.Text = Service.GetLocalisedString(value.description) + " " + (Core.Service.Data.GameState.Profile.activeCharacter.Skin == value.skin ? Service.GetLocalisedString("SKIN_ALREADY_EQUIPPED") : string.Empty);
			}
			PlayerProfile profile = Core.Service.Data.GameState.Profile;
            // A null skin leaves the texts as they were but hides them, and the icon is cleared in
            // either case.
            m_icon.IconType = null;
            m_name.Hide(value == null);
            m_description.Hide(value == null);
        }
    }
}
