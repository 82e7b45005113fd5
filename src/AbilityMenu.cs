/*
 * Builds an ability tree each time the menu is enabled and tears it down when disabled. It makes
 * one AbilityTier per class tier, five in all, and each tier creates its own buttons. Select
 * tracks the chosen AbilityButton, feeds it to the description panel, and shows the unlock button
 * only when CanUnlock passes and points remain. OnUnlock unlocks the selected ability, then
 * refreshes the points, the selection and every tier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MelviNex;
using Core;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

public class AbilityMenu : MonoBehaviour
{
	[SerializeField]
	private Transform		m_tiersAnchor		= null;
	[SerializeField]
	private AbilityTier		m_tierPrefab		= null;
	[SerializeField]
	private float			m_tierSpacing		= 0.0f;
	[SerializeField]
	private float			m_buttonSpacing		= 0.0f;
	[SerializeField]
	private AbilityDescription	m_description		= null;
	[SerializeField]
	private UIButton		m_button		= null;
	[SerializeField]
	private SpriteText 		m_buttonText;
	[SerializeField]
	private SpriteText		m_pointsText		= null;
		
	[SerializeField]
	private SpriteRoot		m_pointsHighlightGlyph	= null;
	
	[SerializeField]
	private AudioSource		m_clickSound = null;

	/// data.

	private AbilityButton			m_selection			= null;
	private List<AbilityTier>	m_tiers				= new List<AbilityTier>(5);

	/// properties.

	public Transform TiersAnchor
	{
		get { return m_tiersAnchor; }
	}

	public float TierSpacing
	{
		get { return m_tierSpacing; }
	}

	public float ButtonSpacing
	{
		get { return m_buttonSpacing; }
	}
	
	/// helpers.

	private CharacterData Character
	{
		// This is read on every access, so each check uses whichever character is active at that
		// moment.
		get { return Core.Service.Data.GameState.Profile.activeCharacter; }
	}

	private ClassType CharacterClass
	{
		get { return Character.characterClass.entity; }
	}

	/// interface.

	void Start()
	{
		if (m_button)
		{
			m_button.SetValueChangedDelegate(OnUnlock);
		}
	}

	void OnEnable()
	{
		CreateMenu();
	}

	void OnDisable()
	{
		DestroyMenu();
	}
	
	public void Select(AbilityButton a_button)
	{
		if (m_selection)
		{
			m_selection.OnSelection(false);
		}
		
		m_selection = a_button;
		
		if (m_selection)
		{
			m_selection.OnSelection(true);
		}
		
		m_description.Ability			= a_button != null ? a_button.Ability		: null;
		m_description.AbilityTier		= a_button != null ? a_button.Tier			: null;

		if (m_button)
		{
			// Showing the button needs both CanUnlock and a positive point balance; a null button
			// hides it.
			m_button.Hide(!(CanUnlock(a_button) && Character.abilityPoints > 0));
		}

		if (m_buttonText)
		{
			m_buttonText.Hide(!(CanUnlock(a_button) && Character.abilityPoints > 0));
		}
	}

	private void CreateMenu()
	{
		ClassType classType = CharacterClass;
	
		ClassType.AbilityTier[] tiers = new ClassType.AbilityTier[]
		{
			classType.abilityTier1,
			classType.abilityTier2,
			classType.abilityTier3,
			classType.abilityTier4,
			classType.abilityTier5
		};
		
		for (int tierIndex = 0; tierIndex < tiers.Length; tierIndex++)
		{
			AbilityTier tier = Instantiate(m_tierPrefab) as AbilityTier;

			// The sound is assigned before CreateTier because the tier hands it to its buttons
			// while creating them.
			if (m_clickSound != null)
			{
				tier.ClickSound = m_clickSound;
			}

			tier.CreateTier(this, tierIndex, tiers[tierIndex]);

			m_tiers.Add(tier);
		}

		// Select(null) clears the description and hides the unlock controls, since CanUnlock(null)
		// is false.
		Select(null);
		UpdatePoints();
	}

	private void DestroyMenu()
	{
		foreach (AbilityTier tier in m_tiers)
		{
			tier.DestroyTier();
			Destroy(tier.gameObject);
		}

		m_tiers.Clear();
	}
	
	private void UpdatePoints()
	{
		if (m_pointsText)
		{
			m_pointsText.Text = Character.abilityPoints.ToString();
		}

		if (m_pointsHighlightGlyph != null)
		{
			m_pointsHighlightGlyph.Hide(Character.abilityPoints <= 0);
		}
	}
	
	private void OnUnlock(IUIObject a_obj)
	{
		Debug.Log("Unlocking " + m_selection.Ability.abilityType.entityId);

		Character.UnlockAbility((AbilityType)m_selection.Ability.abilityType);
		
		// Reselecting the same button runs OnSelection and the unlock visibility checks again
		// against the updated character.
		Select(m_selection);
		UpdatePoints();

		foreach (AbilityTier tier in m_tiers)
		{
			tier.Refresh();
		}
	}

	/// <summary>
	/// True only when the tier exists and the character's level meets its requiredLevel.
	/// </summary>
	private bool CanUnlock(AbilityTier a_tier)
	{
		int characterLevel = Character.level;

		if (a_tier != null
		&& a_tier.Tier != null
		&& characterLevel >= a_tier.Tier.requiredLevel)
		{
			return true;
		}
			
		return false;
	}

	/// <summary>
	/// Needs an unlockable tier and an ability not yet owned, plus either no prerequisite or one
	/// the character already owns.
	/// </summary>
	public bool CanUnlock(AbilityButton a_button)
	{
		if (a_button != null
		&& CanUnlock(a_button.Tier)
		&& a_button.Ability != null
		&& !Character.abilities.Contains(a_button.Ability.abilityType))
		{
			if (a_button.Ability.prerequisiteAbilityType == null || Character.abilities.Contains(a_button.Ability.prerequisiteAbilityType))
			{
				return true;
			}
		}
			
		return false;
	}
}
