/*
 * Implements four actor buffs that apply or revert their modifier set on the target actor in
 * response to conditions checked each update. EnemyCountBuff and InactiveActorBuff toggle
 * modifiers with an applied flag, so a condition that stays true or false across updates applies
 * or reverts only once, and deactivation reverts only what is still applied. PoweredActorBuff
 * keeps its modifiers applied while active and pays a power cost at a fixed rate, deactivating
 * itself when power runs short. ShadowWalkBuffModifier extends it with swapped idle and move
 * animations and a different skin, and deactivates on attack hits or on abilities not in its
 * ignored list.
 */
using System.Linq;
using MelviNex.DataEntities.Modifiers;
using UnityEngine;

public class EnemyCountBuff : ActorBuff
{
    private EnemyCountBuffModifierType m_enemyCountBuffType;
    /// <summary>
    /// True while Type.modifiers are applied to the target; keeps every apply paired with exactly
    /// one revert.
    /// </summary>
    private bool m_applied;

    public EnemyCountBuff(EnemyCountBuffModifierType type, Targetable source) : base(type, source)
    {
        m_enemyCountBuffType = type;
    }

    protected override void OnActivate()
    {
        m_applied = false;
    }

    protected override void OnDeactivate()
    {
        if (!m_applied) return;

        m_applied = false;
        TargetActor.RevertModifiers(Type.modifiers);
    }

    protected override void OnUpdate()
    {
        int actorCount = TargetActor.Targetable.AnchoredActorsCount;
        // Exact match only: with enemyCount 2, modifiers apply at two anchored actors and revert
        // at one or three.
        bool condition = actorCount == m_enemyCountBuffType.enemyCount;

        if (condition)
        {
            if (!m_applied)
            {
                m_applied = true;
                TargetActor.ApplyModifiers(Type.modifiers, Source);
            }
        }
        else
        {
            if (m_applied)
            {
                m_applied = false;
                TargetActor.RevertModifiers(Type.modifiers);
            }
        }
    }
}

public class InactiveActorBuff : ActorBuff
{
    private InactiveBuffModifierType m_inactiveBuffType;
    private bool m_applied;

    public InactiveActorBuff(InactiveBuffModifierType type, Targetable source) : base(type, source)
    {
        m_inactiveBuffType = type;
    }

    protected override void OnActivate()
    {
        m_applied = false;
    }

    protected override void OnDeactivate()
    {
        if (!m_applied) return;

        m_applied = false;
        TargetActor.RevertModifiers(Type.modifiers);
    }

    protected override void OnUpdate()
    {
        // The actor must be idle and its current state must have lasted at least inactiveDuration,
        // so leaving idle reverts the modifiers at the next update.
        if (TargetActor.IsIdle() && TargetActor.CurrentState.ActiveDuration >= m_inactiveBuffType.inactiveDuration)
        {
            if (!m_applied)
            {
                m_applied = true;
                TargetActor.ApplyModifiers(Type.modifiers, Source);
            }
        }
        else
        {
            if (m_applied)
            {
                m_applied = false;
                TargetActor.RevertModifiers(Type.modifiers);
            }
        }
    }
}

public class PoweredActorBuff : ActorBuff
{
    private PoweredBuffModifierType m_poweredBuffType;
    
    /// <summary>
    /// Seconds accumulated toward the next power charge; any remainder carries over between
    /// charges.
    /// </summary>
    private float m_timer = 0f;

    public PoweredActorBuff(PoweredBuffModifierType type, Targetable source) : base(type, source)
    {
        m_poweredBuffType = type;
    }

    protected override void OnActivate()
    {
        TargetActor.ApplyModifiers(Type.modifiers, source: Source);
    }

    protected override void OnDeactivate()
    {
        TargetActor.RevertModifiers(Type.modifiers);
    }

    protected override void OnUpdate()
    {
        // Charges once per whole rate interval, so a long frame can charge several times. With
        // rate 1 and 0.4 s frames the timer reads 0.4, 0.8, 1.2, then one charge leaves 0.2.
        while (m_timer > m_poweredBuffType.rate)
        {
            m_timer -= m_poweredBuffType.rate;

            float powerBeforeConsume = TargetActor.Abilities.power;

            TargetActor.Abilities.ConsumePower(m_poweredBuffType.cost);

            // Compares against power read before the charge, so the buff ends once the stored
            // power could not cover the cost.
            if (m_poweredBuffType.cost > powerBeforeConsume)
            {
                Deactivate();
                break;
            }
        }

        // Time is added after charging, so a frame's time is only paid for on a later update.
        m_timer += Time.deltaTime;
    }
}

public class ShadowWalkBuffModifier : PoweredActorBuff
{
    private ShadowWalkBuffModifierType m_shadowWalkBuffType;
    
    public ShadowWalkBuffModifier(ShadowWalkBuffModifierType type, Targetable source) : base(type, source)
    {
        m_shadowWalkBuffType = type;
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        TargetActor.OnAttackHit += OnAttackHit;
        TargetActor.OnAbilityBegin += OnAbilityBegin;

        ActorState_Idle actorIdleState = TargetActor.StateSet.FindState("idle") as ActorState_Idle;
        ActorState_Move actorMoveState = TargetActor.StateSet.FindState("move") as ActorState_Move;

        if (actorIdleState != null)
        {
            actorIdleState.Animation = "shadow_walk_idle";
        }

        if (actorMoveState != null)
        {
            actorMoveState.Animation = "shadow_walk_move";
        }

        ActorSkin skin = AssetManager.GetAsset<ActorSkin>("Skins/ShadowAssassinSkin_ShadowWalk");

        if (skin != null)
        {
            TargetActor.SetupSkin(skin);
        }
    }

    protected override void OnDeactivate()
    {
        TargetActor.OnAttackHit -= OnAttackHit;
        TargetActor.OnAbilityBegin -= OnAbilityBegin;

        ActorState_Idle actorIdleState = TargetActor.StateSet.FindState("idle") as ActorState_Idle;
        ActorState_Move actorMoveState = TargetActor.StateSet.FindState("move") as ActorState_Move;

        if (actorIdleState != null)
        {
            actorIdleState.Animation = null;
        }

        if (actorMoveState != null)
        {
            actorMoveState.Animation = null;
        }

        // Restores the skin of the profile's active character, not whatever skin the actor had
        // before activation.
        ActorSkin skin = AssetManager.GetAsset<ActorSkin>(Core.Service.Data.GameState.Profile.activeCharacter.Skin);

        if (skin != null)
        {
            TargetActor.SetupSkin(skin);
        }

        // Modifiers are reverted last, after the handlers are removed and the visuals are reset.
        base.OnDeactivate();
    }

    private void OnAttackHit(Targetable target, Actor sourceActor)
    {
        Deactivate();
    }

    private void OnAbilityBegin(Actor sourceActor, Ability sourceAbility)
    {
        // Any ability whose type is not listed in ignoredAbilities ends the buff.
        if (!m_shadowWalkBuffType.ignoredAbilities.Any(a => a == sourceAbility.AbilityType))
        {
            Deactivate();
        }
    }
}
