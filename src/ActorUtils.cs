/// <summary>
/// Helpers that work on any Targetable, whether an actor or a decoy.
/// </summary>
public static class ActorUtils
{
	public static void PlayEffect(Targetable target, string effectName)
	{
		Actor actor = target.Actor;
		if (actor)
		{
			actor.PlayEffect(effectName);
			return;
		}

		Decoy decoy = target.GetComponent<Decoy>();
		if (decoy)
		{
			decoy.PlayEffect(effectName);
		}
	}
}
