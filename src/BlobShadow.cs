using UnityEngine;

/// <summary>
/// The round shadow under a model, hidden while the model ragdolls.
/// </summary>
public class BlobShadow : MonoBehaviour
{
	public bool Hide
	{
		set { renderer.enabled = !value; }
	}
}
