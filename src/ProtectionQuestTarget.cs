using UnityEngine;

/// <summary>
/// An object in the map scene that a ProtectArtifactQuest matches by protectTargetName.
/// </summary>
public class ProtectionQuestTarget : MonoBehaviour
{
	public string protectTargetName;
}
