using UnityEngine;

/// <summary>
/// Raises OnTargetInProximityEvent when the target comes within targetDistance, once each time it
/// comes near.
/// </summary>
public class ProximitySensor : MonoBehaviour
{
	public delegate void OnTargetInProximityDelegate(ProximitySensor sensor);
	public event OnTargetInProximityDelegate OnTargetInProximityEvent;

	public float targetDistance;
	public GameObject target;

	bool m_inProximity;

	void Update()
	{
		bool inProximity = target != null && Vector3.Distance(transform.position, target.transform.position) <= targetDistance;
		if (inProximity && !m_inProximity && OnTargetInProximityEvent != null)
		{
			OnTargetInProximityEvent(this);
		}
		m_inProximity = inProximity;
	}
}
