/*
 * Builds one column of the ability menu. CreateTier parents the column under the menu's anchor,
 * copies the menu's layer, and spawns four AbilityButtons from the tier's ability1 to ability4.
 * DestroyTier and Refresh pass straight through to those buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using MelviNex;
using Core;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

public class AbilityTier : MonoBehaviour
{
	[SerializeField]
	private AbilityButton		m_buttonPrefab	= null;

	/// values.

	private AbilityMenu					m_menu			= null;
	private ClassType.AbilityTier			m_tier			= null;
	private List<AbilityButton>	m_buttons		= new List<AbilityButton>(4);
	
	private AudioSource		m_clickSound	= null;

	/// properties.

	public AbilityMenu Menu
	{
		get { return m_menu; }
	}
	
	public ClassType.AbilityTier Tier
	{
		get { return m_tier; }
	}

	/// interface.

	public AudioSource ClickSound
	{
		set { m_clickSound = value; }
	}

	public void CreateTier(AbilityMenu a_menu, int a_index, ClassType.AbilityTier a_tier)
	{
		UIPanelManager.SetLayerRecursively(gameObject, a_menu.gameObject.layer);
	
		transform.parent = a_menu.TiersAnchor;
		// These offsets centre the five tiers on the anchor: with TierSpacing 10, indices 0 to 4
		// land at −20, −10, 0, 10 and 20.
		transform.localPosition = new Vector3(a_menu.TierSpacing * a_index - a_menu.TierSpacing * 2, 0, 0);
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		
		m_menu = a_menu;
		m_tier = a_tier;

		ClassType.Ability[] buttons = new ClassType.Ability[] { m_tier.ability1, m_tier.ability2, m_tier.ability3, m_tier.ability4 };

		for (int buttonIndex = 0; buttonIndex < buttons.Length; buttonIndex++)
		{
			AbilityButton button = (AbilityButton)Instantiate(m_buttonPrefab);		
			button.CreateTierButton(this, buttonIndex, buttons[buttonIndex]);

			// m_clickSound is set here only if the menu assigned ClickSound before calling
			// CreateTier.
			if (m_clickSound != null)
			{
				button.ClickSound = m_clickSound;
			}	
			
			m_buttons.Add(button);
		}
	}
	
	public void DestroyTier()
	{
		foreach (AbilityButton button in m_buttons)
		{
			button.DestroyButton();
			// DestroyButton runs before the GameObject is destroyed, and the list is cleared so a
			// later CreateTier starts empty.
			Destroy(button.gameObject);
		}
		
		m_buttons.Clear();
	}
	
	public void Refresh()
	{
		foreach (AbilityButton button in m_buttons)
		{
			button.Refresh();
		}
	}
}
