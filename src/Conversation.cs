using UnityEngine;
using MelviNex.DataEntities;

/// <summary>
/// Loader-scene singleton that plays the quest's intro or outro conversation.
/// </summary>
public class Conversation : MonoBehaviour
{
	[SerializeField] private SpriteText m_speakerName;
	[SerializeField] private SpriteText m_text;
	[SerializeField] private Icon m_portrait;
	[SerializeField] private UIButton m_nextButton;
	/// <summary>
	/// Seconds a line stays before the next one; a tap on the next button moves on sooner.
	/// </summary>
	[SerializeField] private float m_lineTime = 4f;

	private static Conversation m_instance;

	private ConversationType m_conversation;
	private int m_line;
	private float m_lineTimeRemaining;

	public static Conversation Instance
	{
		get { return m_instance; }
	}

	/// <summary>
	/// True once every line has been shown; a quest without a conversation is complete at once.
	/// </summary>
	public bool IsComplete
	{
		get { return m_conversation == null || m_line >= m_conversation.items.Count; }
	}

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		m_instance = null;
	}

	void Start()
	{
		// The intro plays before the map loads and the outro after a completed quest.
		if(QuestGenerator.Instance != null)
		{
			QuestType questType = QuestGenerator.Instance.questData.quest.entity;
			if(LoadManager.CurrentState == LoadManager.State.Start)
				m_conversation = questType.introConversation;
			else if(LoadManager.CurrentState == LoadManager.State.Complete)
				m_conversation = questType.outroConversation;
		}

		m_nextButton.AddValueChangedDelegate(OnNextButton);
		ShowLine();
	}

	void Update()
	{
		if(!IsComplete)
		{
			m_lineTimeRemaining -= Time.deltaTime;
			if(m_lineTimeRemaining <= 0f)
				NextLine();
		}
	}

	private void OnNextButton(IUIObject obj)
	{
		if(!IsComplete)
			NextLine();
	}

	private void NextLine()
	{
		m_line++;
		ShowLine();
	}

	private void ShowLine()
	{
		if(IsComplete)
			return;

		ConversationType.Item item = m_conversation.items[m_line];
		SpeakerType speaker = m_conversation.GetSpeaker(item.speaker);
		m_speakerName.Text = speaker != null ? Core.Service.GetLocalisedString(speaker.name) : string.Empty;
		m_portrait.IconType = speaker != null ? (IconType)speaker.portrait : null;
		m_text.Text = Core.Service.GetLocalisedString(item.value);
		m_lineTimeRemaining = m_lineTime;
		Core.Env.Logger.Log(item.ToString(m_conversation));
	}
}
