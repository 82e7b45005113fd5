/*
 * Applies the contained modifiers whenever the target's actor reports that a decoy expired. The
 * handler lives on the actor, so a target without an actor is skipped in both Apply and Revert.
 */
namespace MelviNex.DataEntities.Modifiers
{
	[global::Core.Data.Annotations.DisplayName("Decoy Expired Trigger")]
	public class DecoyExpiredTriggerModifierType : TriggerModifierType
	{
		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if (target == null || target.Actor == null)
			{
				return;
			}

			target.Actor.OnActorDecoyExpired += OnActorDecoyExpired;
		}

		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if (target == null || target.Actor == null)
			{
				return;
			}

			target.Actor.OnActorDecoyExpired -= OnActorDecoyExpired;
		}

		private void OnActorDecoyExpired(Actor actor, Targetable target)
		{
			// The actor's own Targetable becomes the source of the modifiers put on the event's
			// target.
			ApplyModifiers(target, actor.Targetable);
		}

		public override string ToString()
		{
			return string.Format("on decoy expired, {0}", base.ToString());
		}

	}
}
