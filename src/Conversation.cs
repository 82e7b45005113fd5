using System;
using UnityEngine;

/// <summary>
/// Loader-scene singleton that plays the quest's intro or outro conversation.
/// </summary>
public class Conversation : MonoBehaviour
{
	private static Conversation m_instance;

	public static Conversation Instance
	{
		get { return m_instance; }
	}

	public bool IsComplete
	{
		get { throw new NotImplementedException("quest conversation (issue 12)"); }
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
