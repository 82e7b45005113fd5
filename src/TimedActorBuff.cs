/*
 * Applies the buff type's modifiers on activation, reverts them on deactivation, and counts the
 * duration down each update until it deactivates.
 */
using UnityEngine;
using MelviNex.DataEntities.Modifiers;

public class TimedActorBuff : ActorBuff
{
	private float m_duration;

	public TimedActorBuff(TimedBuffModifierType type, Targetable source)
		: base(type, source)
	{
		m_duration = type.duration;
	}

	protected override void OnActivate()
	{
		TargetActor.ApplyModifiers(Type.modifiers, Source);
	}

	protected override void OnDeactivate()
	{
		TargetActor.RevertModifiers(Type.modifiers);
	}

	protected override void OnUpdate()
	{
		// A negative duration never counts down, while a duration of exactly zero deactivates on
		// the first update.
		if (m_duration >= 0.0f)
		{
			m_duration -= Time.deltaTime;

			if (m_duration <= 0.0f)
			{
				Deactivate();
			}
		}
	}
}
