using UnityEngine;
using MelviNex.GameState.Entities;

/// <summary>
/// Starts a quest picked from the menus.
/// </summary>
public class MapsMenuQuestLoader : MonoBehaviour
{
	public void LoadQuest(QuestData a_quest)
	{
		LoadManager.StartQuest(a_quest);
	}
}
