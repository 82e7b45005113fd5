// Stands in for the ProbeSpecLight plug-in component (specular light taken from the light probes); the game only
// gives it its anchor. No picture is drawn here.
using UnityEngine;

public class ProbeSpecLight : MonoBehaviour
{
	public Transform LightProbeAnchor;
}
