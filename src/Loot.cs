using UnityEngine;

/// <summary>
/// Base of the pickups lying on the ground.
/// </summary>
public abstract class Loot : MonoBehaviour
{
}
