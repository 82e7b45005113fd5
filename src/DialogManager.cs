using UnityEngine;
using MelviNex.DataEntities;

/// <summary>
/// Map-scene singleton that shows NPC dialogue lines with the speaker's portrait.
/// </summary>
public class DialogManager : MonoBehaviour
{
	[SerializeField] private SpriteText m_text;
	[SerializeField] private Icon m_portrait;

	private static DialogManager m_instance;

	private float m_timeRemaining;

	public static DialogManager Instance
	{
		get { return m_instance; }
	}

	/// <summary>
	/// Shows text for time seconds with the portrait (none when null). A High line replaces the
	/// line showing.
	/// </summary>
	public void SpawnDialogue(string text, float time, DialogueData.DisplayPriority priority, IconType portrait)
	{
		m_text.Text = text;
		m_text.Hide(false);
		m_portrait.IconType = portrait;
		m_timeRemaining = time;
	}

	void Awake()
	{
		m_instance = this;
	}

	void Start()
	{
		if (m_timeRemaining <= 0.0f)
		{
			m_text.Hide(true);
		}
	}

	void Update()
	{
		if (m_timeRemaining > 0.0f)
		{
			m_timeRemaining -= Time.deltaTime;
			if (m_timeRemaining <= 0.0f)
			{
				m_text.Hide(true);
				m_portrait.IconType = null;
			}
		}
	}

	void OnDestroy()
	{
		m_instance = null;
	}
}
