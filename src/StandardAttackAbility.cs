/*
 * Runs a timed attack as a three-phase machine driven from each OnProcess tick. When idle, it may
 * first move the actor into range. The attacking phase lasts for the attack animation plus a hold,
 * and an optional finishing phase lasts for a finish animation. OnActivate resets every timer and
 * flag, and OnBeginAbility is left empty, so the base begin logic runs only from BeginAttack once
 * the actor is in position. Subclasses supply MaximumRange and react through OnAttackHit,
 * OnProcessAttackHitting and OnAttackFinishing. Non-player melee actors reserve an anchor on the
 * target, which stays locked while attacking.
 */
using MelviNex.DataEntities;
using MelviNex.DataEntities.Abilities;
using UnityEngine;

public abstract class StandardAttackAbility : Ability
{
    public StandardAttackAbilityType StandardAttackAbilityType
    {
        get
        {
            return (StandardAttackAbilityType)AbilityType;
        }
    }

    protected abstract float MaximumRange { get; }

    /// <summary>
    /// Absolute Time.time value at which the attack animation ends and the hold begins.
    /// </summary>
    private float m_holdTime;
    /// <summary>
    /// Hold end time; CanTransitionTo refuses unforced transitions before it, and reaching it ends
    /// the attacking phase.
    /// </summary>
    private float m_attackTime;
    private float m_finishTime;

    /// <summary>
    /// Anchor acquired from the target; it is only locked or released while its Actor is still this
    /// actor.
    /// </summary>
    private Targetable.Anchor m_targetAnchor;

    private bool m_isAttacking;
    private bool m_isFinishing;

    public override bool CanActivate()
    {
        if(base.CanActivate())
        {
            // Self abilities and abilities not limited to enemies pass, so the attackability check
            // applies only to enemy-only abilities.
            if(AbilityType.category == AbilityCategory.Self ||
                !StandardAttackAbilityType.targetEnemiesOnly || Actor.Targetable.CanAttack(Actor.CurrentTarget))
            {
                return true;
            }
        }

        return false;
    }

    public override bool CanTransitionTo(ActorState otherState, bool force)
    {
        // m_attackTime is reset to 0 in OnActivate, so transitions stay open until an attack
        // actually begins.
        return base.CanTransitionTo(otherState, force) && (Time.time >= m_attackTime || force);
    }

    protected override void OnProcess()
    {
        base.OnProcess();

        // Handle starting an attack
        if(!m_isAttacking && !m_isFinishing)
        {
            // Unlock our anchor when we're not attacking
            if(m_targetAnchor != null && m_targetAnchor.Actor == Actor)
                m_targetAnchor.Locked = false;

            // Check our range if we have been asked to move
            if(StandardAttackAbilityType.movement == AttackMovement.None || MoveToAttack())
            {
                // BeginAttack sets m_isAttacking, so the attacking block below also runs in this
                // same tick.
                BeginAttack();
            }
        }

        // Handle attacking
        if (m_isAttacking)
        {
            // Lock our anchor when attacking
            if (m_targetAnchor != null && m_targetAnchor.Actor == Actor)
                m_targetAnchor.Locked = true;

            // Face toward attack target unless it's self
            if(AbilityTarget && AbilityTarget != Actor.Targetable && StandardAttackAbilityType.updateRotation)
                Actor.FacePosition(AbilityTarget.transform.position);

            // Check if the attack finished
            if(Time.time >= m_attackTime)
            {
                // Example: if the hold ends at 10.5 and holdDuration is 0.3, ticks in [10.5, 10.8)
                // call OnProcessAttackHitting and the first tick at or after 10.8 finishes the
                // attack.
                FinishAttack();
            }
            else if(Time.time >= m_holdTime)
            {
                OnProcessAttackHitting();
            }
        }

        // Check if the attack should be shut down
        if(m_isFinishing && Time.time >= m_finishTime)
        {
            Finish();
        }
    }

    protected override void OnActivate()
    {
        // Only moving non-player actors track target changes, so they can move their anchor to the
        // new target.
        if(!(Actor is Player) && StandardAttackAbilityType.movement != AttackMovement.None)
            OnTargetChanged += OnAbilityTargetChanged;

        m_holdTime = 0.0f;
        m_attackTime = 0.0f;
        m_finishTime = 0.0f;
        m_isAttacking = false;
        m_isFinishing = false;

        base.OnActivate();
    }

    protected override void OnBeginAbility()
    {
        // Handled in OnProcess()
    }

    protected override void OnDeactivate()
    {
        if(m_isAttacking)
        {
            // An attack interrupted by deactivation still gives the subclass its finishing
            // callback.
            OnAttackFinishing();
        }

        base.OnDeactivate();
        // BeginAttack stops the agent, so it is resumed here for whatever state comes next.
        Actor.NavMeshAgent.Resume();
        OnTargetChanged -= OnAbilityTargetChanged;
    }

    protected virtual void OnAttackHit()
    {
    }

    protected virtual void OnProcessAttackHitting()
    {
    }

    protected virtual void OnAttackFinishing()
    {
    }

    protected override void OnHandleAnimationEvent(string eventName)
    {
        switch (eventName)
        {
            case "hit":
                AttackHit();
                break;
        }
    }

    protected void HitTarget(Targetable target)
    {
        HitTarget(target, null, string.Empty);
    }

    protected void HitTarget(Targetable target, Projectile projectilePrefab, string projectileNodeName)
    {
        Actor.AttackHit(target, StandardAttackAbilityType.modifiers, this, true, projectilePrefab, projectileNodeName);
    }

    private void AttackHit()
    {
        // Finish clears AbilityTarget, so a "hit" event arriving after the attack has ended does
        // not call OnAttackHit.
        if(AbilityTarget)
            OnAttackHit();
    }

    private void BeginAttack()
    {
        base.OnBeginAbility();

        m_isAttacking = true;

        // Play attack animation and set timings
        var animState = Actor.Model.PlayAnim(StandardAttackAbilityType.attackAnim);
        // The clip length divided by the playback speed gives real seconds. Example: a 1 s clip at
        // speed 2 started at t=10 gives a hold time of 10.5.
        m_holdTime = Time.time + animState.length / animState.speed;
        m_attackTime = m_holdTime + StandardAttackAbilityType.holdDuration;

        // Face toward attack target unless it's self
        if (AbilityTarget && AbilityTarget != Actor.Targetable && StandardAttackAbilityType.updateRotation)
            Actor.FacePosition(AbilityTarget.transform.position);

        // Keeps the actor in place for the attack; MoveToAttack resumes the agent before the next
        // approach.
        Actor.NavMeshAgent.Stop();
    }

    private void FinishAttack()
    {
        OnAttackFinishing();
        m_isAttacking = false;

        // Check for a finish animation
        if(!string.IsNullOrEmpty(StandardAttackAbilityType.finishAnim))
        {
            var animState = Actor.Model.PlayAnim(StandardAttackAbilityType.finishAnim, 0.0f);
            // The finishing phase lasts as long as the finish clip, scaled the same way as the
            // attack clip.
            m_finishTime = Time.time + animState.length / animState.speed;
            m_isFinishing = true;
        }
        else
        {
            Finish();
        }
    }

    private void Finish()
    {
        AbilityTarget = null;
        Actor.SetIdle();
    }

    private Actor.MoveResult MoveToAttackRange()
    {
        // MaximumRange mode stops 0.25 inside the range and needs line of sight. Players stop at
        // touching distance. Other actors approach through an anchor and stop at 20% of the summed
        // radii. Example: radii of 0.5 and 0.5 give a player stop of 1.0 and a non-player stop of
        // 0.2.
        if (StandardAttackAbilityType.movement == AttackMovement.MaximumRange)
        {
            return Actor.UpdateMoving(AbilityTarget, Actor.moveSpeed, MaximumRange - 0.25f, Actor.MoveFlag.RequireLOS);
        }
        else if (Actor is Player)
        {
            // Move toward target for melee ability
            var stopDistance = AbilityTarget.radius + Actor.Targetable.radius;
            return Actor.UpdateMoving(AbilityTarget, Actor.moveSpeed, stopDistance, Actor.MoveFlag.None);
        }
        else
        {
            UpdateTargetAnchor(AbilityTarget);

            // If no anchor could be acquired, the method falls through to Fail, which idles the
            // actor.
            if (m_targetAnchor != null)
            {
                var stopDistance = (AbilityTarget.radius + Actor.Targetable.radius) * 0.2f;
                return Actor.UpdateMoving(AbilityTarget, Actor.moveSpeed, stopDistance, Actor.MoveFlag.None);
            }
        }

        return Actor.MoveResult.Fail;
    }

    private bool MoveToAttack()
    {
        // Undoes the Stop from BeginAttack, so the agent can move again between attacks.
        Actor.NavMeshAgent.Resume();

        // Move to attack range
        var moveResult = MoveToAttackRange();

        switch(moveResult)
        {
            // Only Arrived lets the attack begin. Any result other than Arrived or Fail keeps the
            // move animation playing, and the approach is retried next tick.
            case Actor.MoveResult.Arrived:
                {
                    return true;
                }
            case Actor.MoveResult.Fail:
                {
                    // Target cannot be reached, just stop here
                    Debug.Log("StandardAttackAbility failed movement");
                    Actor.SetIdle();
                    return false;
                }
        }

        ActorState_Move.PlayMoveAnimation(Actor);

        return false;
    }

    private void OnAbilityTargetChanged(Targetable a_from, Targetable a_to)
    {
        if(a_from != null)
        {
            a_from.ReleaseAnchor(Actor);
        }

        if(a_to != null)
        {
            UpdateTargetAnchor(a_to);
        }
    }

    private void UpdateTargetAnchor(Targetable a_target)
    {
        // Anchors are requested at 80% of the summed radii. Example: radii of 0.5 and 0.5 give
        // 0.8.
        var range = (a_target.radius + Actor.Targetable.radius) * 0.8f;
        var anchor = a_target.AcquireAnchor(Actor, range);
        // The old anchor is released only if it differs from the new one and this actor still
        // holds it.
        if (m_targetAnchor != null && m_targetAnchor != anchor && m_targetAnchor.Actor == Actor)
        {
            m_targetAnchor.Actor = null;
            m_targetAnchor.Locked = false;
        }

        m_targetAnchor = anchor;
    }

    public override Ability.Impulse GetImpulse(Targetable target)
    {
        var v = target.transform.position - Actor.transform.position;
        // Flattening to the horizontal plane keeps the push level. Unity sets a vector too small
        // to normalize to zero, so a target at the same spot yields no direction.
        v.y = 0.0f;
        v.Normalize();

        return new Ability.Impulse { Direction = v, Strength = StandardAttackAbilityType.strength };
    }
}
