/// <summary>
/// Enumerates what triggers a spawn: proximity, manual or start-up.
/// </summary>
public enum SpawnTriggerType
{
    Proximity,
    Manual,
    StartUp
}
