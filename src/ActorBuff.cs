/*
 * Base for buffs that are built from a BuffModifierType and a source and later bound to an actor.
 * Activate stores the target, plays the optional activate effect, runs the subclass hook and
 * raises the static OnBuffActivated event. Update forwards to OnUpdate, and Deactivate mirrors
 * Activate before clearing the target. Subclasses read TargetActor in their hooks, so Activate
 * must come before Update or Deactivate.
 */
using UnityEngine;
using MelviNex.DataEntities.Modifiers;
using MelviNex.DataEntities;

public abstract class ActorBuff
{
    //Delegate methods
    public delegate void OnBuffActivatedDelegate(ActorBuff buff);
    /// <summary>
    /// Static, so one pair of handlers hears about every buff of every actor; a null check guards
    /// each raise.
    /// </summary>
    public static OnBuffActivatedDelegate OnBuffActivated;
    public static OnBuffActivatedDelegate OnBuffDeactivated;

    //members
    private BuffModifierType m_type;
    private Actor m_targetActor;
    private Targetable m_source;

    public ActorBuff(BuffModifierType type, Targetable source)
    {
        m_type = type;
        m_source = source;
    }

    /** The type of buff */
    public BuffCategoryType Category { get { return (BuffCategoryType)m_type.buffCategory; } }

    /** Type data for this buff */
    public BuffModifierType Type { get { return m_type; } }

    /** The associated actor for this buff */
    public Actor TargetActor { get { return m_targetActor; } }

    /** The origin targetable */
    public Targetable Source { get { return m_source; } }

    /// <summary>
    /// A buff counts as active exactly while it holds a target, set in Activate and cleared at the
    /// end of Deactivate.
    /// </summary>
    public bool IsActive { get { return m_targetActor != null; } }

    public void Activate(Actor targetActor)
    {
        m_targetActor = targetActor;
        if(! string.IsNullOrEmpty(m_type.activateEffect)) {
            m_targetActor.PlayEffect(m_type.activateEffect);
        }
        // Runs after m_targetActor is set, so the subclass hook can already use TargetActor.
        OnActivate();

        if(OnBuffActivated != null)
        {
            OnBuffActivated(this);
        }
    }

    public void Deactivate()
    {
        if(! string.IsNullOrEmpty(m_type.deactivateEffect)) {
            m_targetActor.PlayEffect(m_type.deactivateEffect);
        }
        OnDeactivate();

        if(OnBuffDeactivated != null)
        {
            OnBuffDeactivated(this);
        }

        // Cleared last, so OnDeactivate and the OnBuffDeactivated listeners still see the target.
        m_targetActor = null;
    }

    public void Update()
    {
        OnUpdate();
    }

    protected virtual void OnActivate() {}
    protected virtual void OnDeactivate() {}
    protected virtual void OnUpdate() {}
}
