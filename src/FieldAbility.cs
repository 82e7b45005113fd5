/*
 * Plays an animation, halts the actor's nav agent while active, and spawns a pooled Field when the
 * animation raises a "hit" event. Each process tick checks the animation; once it is gone or
 * disabled, the target is cleared and the actor goes idle. The field calls back through
 * OnFieldEntered to hit attackable targets with the ability's modifiers, and through
 * OnFieldExpired to be destroyed.
 */
using UnityEngine;
using MelviNex.DataEntities.Abilities;

public class FieldAbility : Ability
{
    public FieldAbilityType FieldAbilityType
    {
        get { return (FieldAbilityType)AbilityType; }
    }
    
    /// <summary>
    /// Unforced transitions are refused while an animation is still held.
    /// </summary>
    public override bool CanTransitionTo (ActorState otherState, bool force)
    {
        return base.CanTransitionTo (otherState, force) && 
               (force || m_animation == null);
    }
    
    protected override void OnActivate ()
    {
        base.OnActivate ();
        
        m_animation = Actor.Model.PlayAnim (FieldAbilityType.animation, 0.25f);
        
        // Resumed in OnDeactivate, so the actor stays put only while the ability is active.
        Actor.NavMeshAgent.Stop ();
    }
    
    protected override void OnDeactivate ()
    {
        Actor.NavMeshAgent.Resume ();
        
        base.OnDeactivate ();
    }
    
    protected override void OnProcess ()
    {
        base.OnProcess ();
        
        // Make sure our animation is playing
        if (m_animation == null ||
            !m_animation.enabled) {
            // Clearing this lets unforced transitions through CanTransitionTo again.
            m_animation = null;
            AbilityTarget = null;
            
            Actor.SetIdle ();
        }
    }
    
    protected override void OnHandleAnimationEvent (string eventName)
    {
        switch (eventName) {
        case "hit":
                OnCreateField ();
            break;
        }
    }
    
    private void OnCreateField ()
    {
        // Only one field is kept; a new hit destroys the previous one.
        if (m_field != null) {
            ObjectUtils.Destroy (m_field.gameObject);
        }

        Field prefab = AssetManager.GetAsset<Field> (FieldAbilityType.prefab);
        if (prefab != null) {
            m_field = PoolManager.Instance [prefab].Get (transform.position, transform.rotation) as Field;
            // Gives the field a way to call back into this ability.
            m_field.Ability = this;

            if (Actor.OnActorFieldCreated != null) {
                Actor.OnActorFieldCreated (Actor, m_field.GetComponent<Targetable> ());
            }
        }
    }

    public void OnFieldEntered (Targetable a_target)
    {
        if (Actor.Targetable.CanAttack(a_target)) {
            Actor.AttackHit (a_target, FieldAbilityType.modifiers, this, true, null, null);
        }
    }
    
    public void OnFieldExpired ()
    {
        ObjectUtils.Destroy (m_field.gameObject);
        m_field = null;
    }
    
    public override Impulse GetImpulse (Targetable target)
    {
        // The direction is the same for every target.
        return new Impulse { Direction = Vector3.forward };
    }
            
    private AnimationState m_animation;
    private Field m_field;
}
