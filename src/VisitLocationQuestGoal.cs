using UnityEngine;

/// <summary>
/// A place in the map scene that a VisitLocationQuest matches by goalName.
/// </summary>
public class VisitLocationQuestGoal : MonoBehaviour
{
	public string goalName;

	public GameObject QuestParticle { get; set; }
}
