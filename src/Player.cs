using System.Linq;
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.Services.Data;

/// <summary>
/// The hero. PlayerSpawnPoint builds it from the active character. An idle player attacks the
/// enemy it targets, walks to anything else it is given, and talks to what it walked up to.
/// </summary>
public class Player : Actor
{
	public static Player Instance { get; private set; }

	/// <summary>
	/// The gold picked up during the quest; null outside a quest.
	/// </summary>
	public static IWallet Wallet
	{
		get { return Instance != null ? Instance.Inventory : null; }
	}

	public ClassType classType;
	public Difficulty difficulty;
	public int freeResurrects;
	public ModifiableFloat potionChanceOffset = 0.0f;
	public ModifiableFloat potionEffectOffset = 0.0f;

	public new PlayerInventory Inventory
	{
		get { return base.Inventory as PlayerInventory; }
	}

	/// <summary>
	/// Sets health and power from the class's curve at the character's level and fills both;
	/// modifiers already applied stay on top.
	/// </summary>
	public void InitialiseHealthAndPower()
	{
		var curve = classType.xp.curve;
		var key = curve[Mathf.Clamp(Core.Service.Data.GameState.Profile.activeCharacter.level, 1, curve.Count) - 1];
		Destroyable.maxHealth.BaseValue = key.health;
		Destroyable.health = Destroyable.maxHealth;
		Abilities.maxPower.BaseValue = key.power;
		Abilities.power = Abilities.maxPower;
	}

	/// <summary>
	/// The first of the class's UI abilities bound to the gesture that can be used now.
	/// </summary>
	public override Ability GetActivatableAbilityForGesture(GestureType gestureType)
	{
		foreach (var uiAbilityConfig in classType.uiAbilities)
		{
			if (uiAbilityConfig.gestureType == gestureType)
			{
				var ability = Abilities.Abilities.Find(a => a.AbilityType == uiAbilityConfig.abilityType);
				if (ability != null && CanUseAbility(ability))
				{
					return ability;
				}
			}
		}
		return null;
	}

	public override Targetable SetTarget(Targetable target)
	{
		base.SetTarget(target);
		// A lunge past its hit has let go of its target and resumes the attack through this call.
		if (IsIdle() || CurrentState is ActorState_Move || (CurrentState is LungeAbility lunge && lunge.AbilityTarget == null))
		{
			if (Targetable.CanAttack(CurrentTarget))
			{
				LastEnemyTarget = CurrentTarget;
				Attack(CurrentTarget);
			}
			else if (CurrentTarget)
			{
				MoveTo(CurrentTarget);
			}
		}
		return CurrentTarget;
	}

	public override void FinishedMovingToTarget(Targetable target)
	{
		if (target.GetComponent<Interactable>() != null && SetState("interact"))
		{
			return;
		}
		base.FinishedMovingToTarget(target);
	}

	/// <summary>
	/// A free resurrect (from the resurrect artifact) is spent at once on death, once the other
	/// death handlers have run.
	/// </summary>
	public override void OnDie(Destroyable source)
	{
		base.OnDie(source);
		if (freeResurrects > 0)
		{
			--freeResurrects;
			Invoke("Resurrect", 0.0f);
		}
	}

	/// <summary>
	/// The class's resurrect modifiers give back health and power.
	/// </summary>
	public override void OnResurrect()
	{
		base.OnResurrect();
		ApplyModifiers(classType.resurrectAbility.Select(m => m.entity));
	}

	private void Resurrect()
	{
		Destroyable.Resurrect();
	}

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	protected override void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		base.OnDestroy();
	}

	protected override void Update()
	{
		base.Update();
		// Auto-attack: after an ability or a stun the player goes on attacking its enemy.
		if (IsIdle() && Targetable.CanAttack(CurrentTarget))
		{
			Attack(CurrentTarget);
		}
	}
}
