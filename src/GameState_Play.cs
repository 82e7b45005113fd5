/// <summary>
/// The game state while a quest is played: it populates the map, starts the camera and ends the
/// quest when it is complete or failed.
/// </summary>
public class GameState_Play : GameState
{
	public override void Enter()
	{
		Quest.Instance.OnQuestComplete += OnQuestComplete;
		Quest.Instance.OnQuestFailed += OnQuestFailed;

		QuestGenerator.Instance.PopulateMap();
		GameManager.Instance.playerCamera.GetComponent<PlayerCamera>().StartPullback();
	}

	public override void Exit()
	{
		Quest.Instance.OnQuestComplete -= OnQuestComplete;
		Quest.Instance.OnQuestFailed -= OnQuestFailed;
	}

	private void OnQuestComplete()
	{
		GameManager.Instance.SetActiveGameState<GameState_Post>();
	}

	private void OnQuestFailed()
	{
		LoadManager.FailQuest();
	}
}
