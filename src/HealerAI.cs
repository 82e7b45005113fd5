/*
 * A healer that runs the normal tick, then, if not fleeing, looks for the most urgent wounded
 * encounter actor. Score is (1 − health fraction) × level: 40% health at level 5 scores 3.0, 80%
 * at level 10 scores 2.0. Candidates are tested by temporarily retargeting, and the original
 * target is restored before the winner is chosen.
 */
using MelviNex.DataEntities.AI;

public class HealerAI : AI
{
	public HealerAIType HealerAIType
	{
		get { return AIType as HealerAIType; }
	}

	protected override void UpdateAI()
	{
		// Handle the default functionality first in case the healer gets around to attacking
		base.UpdateAI();

		if (!IsFleeing)
		{
			Ability healerAbility = Actor.Abilities.GetAbility(HealerAIType.healerAbility);
			if (healerAbility != null)
			{
				Targetable target = Actor.CurrentTarget;
				Targetable bestTgt = null;
				float bestHeal = 0.0f;
				foreach (var act in Encounter.AliveActors)
				{
					float percentage = act.Destroyable.Percentage;
					if (percentage < HealerAIType.healthPercentage)
					{
						float heal = (1.0f - percentage) * act.ActorType.level;
						if (bestTgt == null || heal > bestHeal)
						{
							// CanActivate reads Actor.CurrentTarget, so each candidate is tested
							// by retargeting the actor.
							Actor.CurrentTarget = act.Targetable;
							if (healerAbility.CanActivate())
							{
								bestTgt = act.Targetable;
								bestHeal = heal;
							}
						}
					}
				}
				// Restores the original target in case no candidate qualifies.
				Actor.CurrentTarget = target;
				if (bestTgt != null)
				{
					Actor.CurrentTarget = bestTgt;
					Actor.SetState(healerAbility);
				}
				
			}
		}
	}
}
