/*
 * Casts as a standard attack whose hit spawns one actor at the caster's transform, on the caster's
 * team and sharing its spawn point. A new cast is allowed only when there is no earlier summon or
 * that summon is dead.
 */
using MelviNex.DataEntities.Abilities;
using UnityEngine;

public class SummonAbility : StandardAttackAbility
{
    public SummonAbilityType SummonAbilityType
    {
        get
        {
            return (SummonAbilityType)AbilityType;
        }
    }

    protected override float MaximumRange { get { return 0.0f; } }

    private Actor m_actorInstance;

    public override bool CanActivate()
    {
        return base.CanActivate() && (!m_actorInstance || m_actorInstance.IsDead());
    }

    protected override void OnAttackHit()
    {
        m_actorInstance = SummonAbilityType.actor.entity.Spawn(Actor.transform);
        m_actorInstance.Targetable.team = Actor.Targetable.team;
        // It takes the caster's spawn point, so its AI shares the caster's encounter.
        m_actorInstance.SpawnPoint = Actor.SpawnPoint;
    }
}
