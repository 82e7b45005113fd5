/*
 * Uses the base AI unchanged, adding a typed AIType view that is null on mismatch.
 */
using MelviNex.DataEntities.AI;

public class StandardAI : AI
{
	public StandardAIType StandardAIType
	{
		get { return AIType as StandardAIType; }
	}
}
