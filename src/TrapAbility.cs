/*
 * An actor ability that plays an animation and stops navigation while active, then places a pooled
 * trap on the animation's "hit" event. Placed traps are kept oldest first, capped by the ability
 * type's maximum plus the actor's offset. When a trap fires, it strikes attackable targets of
 * other teams within a radius and is then removed. The ability returns the actor to idle once its
 * animation ends or is disabled.
 */
using MelviNex.DataEntities.Abilities;
using System.Collections.Generic;
using UnityEngine;
public class TrapAbility : Ability
{
	private List<Trap> m_traps = new List<Trap>();

	private AnimationState m_animation;

	public MelviNex.DataEntities.Abilities.TrapAbilityType TrapAbilityType
	{
		get
		{
			return (MelviNex.DataEntities.Abilities.TrapAbilityType)base.AbilityType;
		}
	}

	public override bool CanTransitionTo(ActorState otherState, bool force)
	{
		// Leaving this state is blocked while the animation still runs, unless forced.
		return base.CanTransitionTo(otherState, force) && (force || m_animation == null);
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		m_animation = base.Actor.Model.PlayAnim(TrapAbilityType.animation, 0.25f);
		base.Actor.NavMeshAgent.Stop();
	}

	protected override void OnDeactivate()
	{
		base.Actor.NavMeshAgent.Resume();
		base.OnDeactivate();
	}

	protected override void OnProcess()
	{
		base.OnProcess();
		// A missing or disabled animation ends the ability: the reference and target are cleared
		// and the actor goes idle.
		if (m_animation == null || !m_animation.enabled)
		{
			m_animation = null;
			base.AbilityTarget = null;
			base.Actor.SetIdle();
		}
	}

	protected override void OnHandleAnimationEvent(string eventName)
	{
		switch (eventName)
		{
		case "hit":
			OnCreateTrap();
			break;
		}
	}

	private void OnCreateTrap()
	{
		int maxTraps = TrapAbilityType.maximumInstances + base.Actor.trapInstanceOffset;
		// Oldest traps are destroyed first until one slot is free; with a cap of 3 and 3 placed,
		// one is removed. The Count check ends the loop when the cap is zero or negative.
		while (m_traps.Count > 0 && m_traps.Count >= maxTraps)
		{
			Trap trap = m_traps[0];
			m_traps.RemoveAt(0);
			ObjectUtils.Destroy(trap.gameObject);
		}
		// A non-positive cap still clears every trap but places none.
		if (maxTraps <= 0)
		{
			return;
		}
		Trap trapPrefab = AssetManager.GetAsset<Trap>(TrapAbilityType.prefab);
		if (!(trapPrefab == null))
		{
			// Falls back to the actor's transform when no attach node is returned.
			Transform spawnNode = base.Actor.Model.FindAttachNode(TrapAbilityType.node) ?? base.Actor.transform;
			Trap newTrap = PoolManager.Instance[trapPrefab].Get(spawnNode.position, base.Actor.transform.rotation) as Trap;
			newTrap.Ability = this;
			m_traps.Add(newTrap);
		}
	}

	public void OnTrapTriggered(Trap a_trap)
	{
		Targetable trapTargetable = a_trap.GetComponent<Targetable>();
		if (trapTargetable != null)
		{
			foreach (Targetable item in trapTargetable.EnumerateWithinRadius(TrapAbilityType.radius, base.Actor.Targetable.GetOtherTeams()))
			{
				if (base.Actor.Targetable.CanAttack(item))
				{
					base.Actor.AttackHit(item, TrapAbilityType.modifiers, this, true, null, null);
				}
			}
		}
		// The trap is removed and destroyed even when it has no Targetable.
		m_traps.Remove(a_trap);
		ObjectUtils.Destroy(a_trap.gameObject);
	}

	public override Ability.Impulse GetImpulse(Targetable target)
	{
		return new Ability.Impulse
		{
			Direction = Vector3.forward
		};
	}
}
