using UnityEngine;

/// <summary>
/// One state of an actor's state machine, found in its ActorStateSet by stateName. The public
/// calls wrap the protected hooks that subclasses override.
/// </summary>
public abstract class ActorState : MonoBehaviour
{
	public string stateName;

	private float m_activateTime;

	public Actor Actor { get; set; }

	/// <summary>
	/// Seconds since the state was last activated.
	/// </summary>
	public float ActiveDuration
	{
		get { return Time.time - m_activateTime; }
	}

	public virtual bool CanActivate()
	{
		return true;
	}

	public virtual bool CanTransitionTo(ActorState otherState, bool force)
	{
		return true;
	}

	/// <summary>
	/// Returns the target the actor keeps; by default the one given.
	/// </summary>
	public virtual Targetable SetTarget(Targetable target)
	{
		return target;
	}

	public void Activate()
	{
		m_activateTime = Time.time;
		OnActivate();
	}

	public void Deactivate()
	{
		OnDeactivate();
	}

	public void Process()
	{
		OnProcess();
	}

	public void HandleAnimationEvent(string eventName)
	{
		OnHandleAnimationEvent(eventName);
	}

	protected virtual void OnActivate()
	{
	}

	protected virtual void OnDeactivate()
	{
	}

	protected virtual void OnProcess()
	{
	}

	protected virtual void OnHandleAnimationEvent(string eventName)
	{
	}
}
