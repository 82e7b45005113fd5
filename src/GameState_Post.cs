using System;

/// <summary>
/// The game state once a quest is over: its results and rewards.
/// </summary>
public class GameState_Post : GameState
{
	public override void Enter()
	{
		throw new NotImplementedException("post-quest state (issue 12)");
	}

	public override void Exit()
	{
		throw new NotImplementedException("post-quest state (issue 12)");
	}
}
