/*
 * Drives one HUD ability button. Start finds the player's ability for slot abilityIndex in the
 * class's UI ability config, hooks press input and the actor's activation event, and picks the
 * icon of the highest owned upgrade. Update maps the ability's cooldown onto the progress glow,
 * tints the icon, and starts a pulse when the ability is usable again. SetPulse arms m_pulseTimer,
 * DoPulse uses it up frame by frame, and Update hides the pulse sprite once it runs out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Icons;
using MelviNex.GameState.Entities;

[RequireComponent(typeof(UIButton))]
public class AbilityButtonHUD : MonoBehaviour 
{
	public int					abilityIndex;
	public UIAutoSprite			refill;
	public UIAutoSprite			pulse;
	public UIProgressBar		progressGlow;
	public Icon					icon;

	public Material				pulseMaterial;
	
	public float				pulseDuration;
	
	private UIButton m_button;
	
	private float			m_pulseTimer			= 0;		
	
	private bool			initialised				= false;
	private bool			firstActivate			= false;
		
	private Ability m_ability;
		
	private bool		m_hidden;
	
	void Awake()
	{
		m_button = GetComponent<UIButton>();
		m_hidden = true;
	}
		
	void Start()
	{
		Player player = Player.Instance;
		
		if (player != null)
		{
			List<ClassType.UIAbilityConfig> uiConfig = Player.Instance.classType.uiAbilities;

			// The count check keeps an abilityIndex beyond the configured slots from indexing past
			// the list; it gives null, and the button is left without an ability.
			AbilityType abilityType = uiConfig.Count > abilityIndex ? (AbilityType)uiConfig[abilityIndex].abilityType : null;

			if (abilityType != null)
			{
				m_ability = Player.Instance.Abilities.Abilities.FirstOrDefault((Ability a) => { return a.AbilityType == abilityType; });
			}

			if (m_ability != null)
			{					
				m_button.SetInputDelegate(OnInput);
					
				pulse.SetColor(new Color(0,1,0,0));
				pulse.SetMaterial(pulseMaterial);
			
				m_ability.Actor.OnAbilityActivate += OnAbilityActivated;
					
				// Awake sets m_hidden to true, so once an ability is found this branch shows the
				// refill, icon and glow.
				if (m_hidden)
				{
					ClassType classType = Player.Instance.classType;
					ClassType.Ability ability = classType.GetAbility(m_ability.AbilityType);

					AbilityType upgrade = GetHighestUpgradedAbility(classType, Core.Service.Data.GameState.Profile.activeCharacter, uiConfig[abilityIndex], Core.Service.Data.GameState.Profile.activeCharacter.level);
					// Uses the icon of the highest owned upgrade when there is one, otherwise the
					// base ability's icon.
					icon.IconType = (AbilityIconType)(upgrade != null ? classType.GetAbility(upgrade).icon : ability.icon);

					refill.Hide(false);
					icon.Sprite.Hide(false);
					progressGlow.Hide(false);
					pulse.Hide(true);

					m_hidden = false;
				}
			}
			else if (!m_hidden)
			{					
				refill.Hide(true);
				icon.Sprite.Hide(true);
				progressGlow.Hide(true);
				pulse.Hide(true);
				
				m_hidden = true;
			}
		}
	}
	
	void Update()
	{
		if (m_ability != null)
		{
			float cooldown = Mathf.Clamp01(m_ability.CooldownPercent);
			
			float oldValue = progressGlow.Value;
			
			progressGlow.Value = 1f - cooldown;
			
			// Pulses only on the frame the glow reaches full after being lower, and only if the
			// ability has been activated at least once and enough power is available.
			if (firstActivate
				&& progressGlow.Value != oldValue
				&& progressGlow.Value == 1f
				&& Player.Instance.Abilities.power >= m_ability.AbilityType.cost)
			{
				SetPulse();
			}
			
			progressGlow.Color = (progressGlow.Value < 1f ? Color.red : Color.green);

			// tint the icon to show that it's not currently available
			TintWhenCoolingDown(m_ability, cooldown);
		
			if (cooldown == 0)
			{
				// At zero cooldown the glow is hidden only because the line below hid it on an
				// earlier frame for lack of power, so regaining enough power triggers a pulse.
				if (progressGlow.IsHidden() && Player.Instance.Abilities.power >= m_ability.AbilityType.cost)
				{
					SetPulse();
				}
				
				progressGlow.Hide(Player.Instance.Abilities.power < m_ability.AbilityType.cost);
				
				icon.Sprite.Color = new Color(1, 1, 1, (Player.Instance.Abilities.power < m_ability.AbilityType.cost ? 0.25f : 1f));
			}
		
			if (m_pulseTimer > 0)
			{
				DoPulse();
			}
			else
			{
				pulse.Hide(true);
			}
		}
	}
	
	private void SetPulse()
	{
		m_pulseTimer = pulseDuration;
		pulse.Hide(false);
	}

	private void DoPulse()
	{
		m_pulseTimer -= Time.deltaTime;
	
		float alpha = 0;
		
		// lerp falls from 1 to 0, so alpha rises from 0 to 1 over the first half and falls back to
		// 0 over the second. With pulseDuration 1 and 0.75 s left, alpha is 2 − 2×0.75 = 0.5; with
		// 0.25 s left it is 2×0.25 = 0.5.
		float lerp = m_pulseTimer / pulseDuration;
		
		if (lerp > 0.5f)
		{
			alpha = Mathf.Lerp(2.0f, 0, m_pulseTimer / pulseDuration);
		}
		else
		{
			alpha = Mathf.Lerp(0, 2.0f, m_pulseTimer / pulseDuration);
		}
						
		pulse.SetColor(new Color(0, 0.5f, 0, alpha));
	}

	private void OnAbilityActivated(Actor a_actor, Ability a_ability)
	{
		if (a_ability == m_ability)
		{
			SetPulse();
			
			if (!firstActivate)
			{
				firstActivate = true;
			}
		}
	}
	
	private void OnInput(ref POINTER_INFO ptr)
	{
		if (m_ability != null && ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			if (Player.Instance.CanUseAbility(m_ability))
			{	
				Player.Instance.ActivateAbility(m_ability);
			}
		}
	}

	private void TintWhenCoolingDown(Ability a_ability, float a_cooldownPercent)
	{
		Color color = new Color(1, 1, 1, (a_cooldownPercent > 0 ? 0.25f : 1f));

		if (icon != null)
		{
			if (color != icon.Sprite.Color)
			{
				icon.Sprite.Color = color;
			}
		}
	}
	/// <summary>
	/// Considers only upgrades the character owns whose tier requiredLevel is at most
	/// characterLevel, and returns the one with the highest requiredLevel, keeping the first on
	/// ties. It returns null when none qualify or the list is null. With owned upgrades at levels 5
	/// and 10 and characterLevel 12, it returns the level-10 one.
	/// </summary>
	public AbilityType GetHighestUpgradedAbility(ClassType classType, CharacterData character, ClassType.UIAbilityConfig a_typeConfig, int characterLevel)
	{
		ClassType.AbilityTier bestTier = null;
		AbilityType best = null;

		if (a_typeConfig.upgradedAbilities != null)
		{
			foreach (AbilityType abilityType in a_typeConfig.upgradedAbilities)
			{
				ClassType.AbilityTier tier = classType.GetAbilityTier(abilityType);

				if (tier.requiredLevel <= characterLevel && character.HasAbility(abilityType))
				{
					if (bestTier == null || tier.requiredLevel > bestTier.requiredLevel)
					{
						bestTier = tier;
						best = abilityType;
					}
				}
			}
		}

		return best;
	}
}
