using System;

/// <summary>
/// The game state while a quest is played.
/// </summary>
public class GameState_Play : GameState
{
	public override void Enter()
	{
		throw new NotImplementedException("play state (issue 12)");
	}

	public override void Exit()
	{
		throw new NotImplementedException("play state (issue 12)");
	}
}
