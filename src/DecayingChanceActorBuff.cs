/*
 * Watches the target actor's attack hits and, on each hit, may copy this buff's modifiers onto the
 * struck target. The chance of each roll comes from chanceLevels, indexed by how many spreads have
 * already succeeded, so every success moves to the next level. Spreading stops once the levels run
 * out or when the struck actor already has an active buff of this category. On deactivation the
 * hit handler is unhooked and the modifiers are reverted on every target that got them.
 */
using UnityEngine;
using System.Collections.Generic;
using MelviNex.DataEntities;
using System;
using MelviNex.DataEntities.Modifiers;

/// <summary>
/// On each hit, spreads the buff's modifiers to the target with a chance that changes with every spread
/// </summary>
public class DecayingChanceActorBuff : ActorBuff
{

    private DecayingChanceModifierBuffType mDecayingBuffModifierType;
    private int mCurrNumInfects = 0;
    /// <summary>
    /// Each successful spread adds its target here, so OnDeactivate can revert the modifiers on all
    /// of them.
    /// </summary>
    private List<Targetable> mTargetsApplied = new List<Targetable>();

    public DecayingChanceActorBuff(DecayingChanceModifierBuffType type, Targetable source) : base(type, source) {
        mDecayingBuffModifierType = type;
    }
    
    protected override void OnActivate() {
        TargetActor.OnAttackHit += OnAttackHit;
    }

    protected override void OnDeactivate() {
        TargetActor.OnAttackHit -= OnAttackHit;
        foreach(Targetable target in mTargetsApplied) {
            target.Actor.RevertModifiers(Type.modifiers);
        }
    }

    protected override void OnUpdate() {
    }

    private void OnAttackHit(Targetable target, Actor sourceActor) {
        // With three chance levels there can be at most three successful spreads; after that the
        // index would run past the list, so the hit is ignored.
        if(mCurrNumInfects >= mDecayingBuffModifierType.chanceLevels.Count || target.Actor.HasActiveBuffOfCategoryType((BuffCategoryType)mDecayingBuffModifierType.buffCategory)) {
            return;
        }

        DecayingChanceModifierBuffType.ChanceLevel chanceLevel = mDecayingBuffModifierType.chanceLevels[mCurrNumInfects];

        var chance = UnityEngine.Random.value;
        // Random.value lies in 0 to 1 inclusive, so a level with chance 1 always passes; a failed
        // roll leaves mCurrNumInfects unchanged, and the next hit rolls against the same level.
        if(chance <= chanceLevel.chance) {
            target.Actor.ApplyModifiers(Type.modifiers, target);
            mCurrNumInfects++;
            mTargetsApplied.Add(target);
        }
    }
}
