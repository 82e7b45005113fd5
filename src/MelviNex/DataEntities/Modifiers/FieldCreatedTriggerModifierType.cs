/*
 * Applies the contained modifiers whenever the target's actor reports that it created a field. The
 * handler lives on the actor, so a target without an actor is skipped in both Apply and Revert.
 */
namespace MelviNex.DataEntities.Modifiers
{
	[global::Core.Data.Annotations.DisplayName("Field Created Trigger")]
	public class FieldCreatedTriggerModifierType : TriggerModifierType
	{
		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if (target == null || target.Actor == null)
			{
				return;
			}

			target.Actor.OnActorFieldCreated += OnActorFieldCreated;
		}

		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if (target == null || target.Actor == null)
			{
				return;
			}

			target.Actor.OnActorFieldCreated -= OnActorFieldCreated;
		}

		private void OnActorFieldCreated(Actor actor, Targetable target)
		{
			// The actor's own Targetable becomes the source of the modifiers put on the event's
			// target.
			ApplyModifiers(target, actor.Targetable);
		}

		public override string ToString()
		{
			return string.Format("on field created, {0}", base.ToString());
		}
	}
}
