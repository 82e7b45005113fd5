using System;
using UnityEngine;
using MelviNex.DataEntities;

/// <summary>
/// Map-scene singleton that shows NPC dialogue lines with the speaker's portrait.
/// </summary>
public class DialogManager : MonoBehaviour
{
	private static DialogManager m_instance;

	public static DialogManager Instance
	{
		get { return m_instance; }
	}

	/// <summary>
	/// Shows text for time seconds.
	/// </summary>
	public void SpawnDialogue(string text, float time, DialogueData.DisplayPriority priority, IconType portrait)
	{
		throw new NotImplementedException("dialogue (issue 14)");
	}

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		m_instance = null;
	}
}
