using UnityEngine;

/// <summary>
/// Put on a collider so that taps, fields and traps hitting it find its Targetable.
/// </summary>
public class TargetableTrigger : MonoBehaviour
{
	public Targetable targetable;
}
