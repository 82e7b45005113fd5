using UnityEngine;

/// <summary>
/// The game state once a quest is over: its results and rewards. The reward and stash screens
/// below it are shown with the state; continuing hands the results to the profile and leaves
/// through the loader.
/// </summary>
public class GameState_Post : GameState
{
	[SerializeField] private SpriteText m_goldReward;
	[SerializeField] private UIButton m_continueButton;

	public override void Enter()
	{
		m_goldReward.Text = Quest.Instance.GoldReward.ToString();
		m_continueButton.AddValueChangedDelegate(OnContinue);
	}

	public override void Exit()
	{
		m_continueButton.RemoveValueChangedDelegate(OnContinue);
	}

	private void OnContinue(IUIObject obj)
	{
		LoadManager.CompleteQuest();
		LoadManager.SwitchToLoadingScreen();
	}
}
