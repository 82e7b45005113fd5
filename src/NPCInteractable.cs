using UnityEngine;

/// <summary>
/// The interactable of a spawned NPC. Once DisableInteraction is set, interacting does nothing.
/// </summary>
public class NPCInteractable : Interactable
{
	/// <summary>
	/// The animation alias the NPC itself plays in its "interact" state.
	/// </summary>
	[SerializeField]
	private string m_animation;

	public bool DisableInteraction { get; set; }

	public string Animation
	{
		get { return m_animation; }
	}

	public override void Interact()
	{
		if (!DisableInteraction)
		{
			base.Interact();
		}
	}

	/// <summary>
	/// Places a copy of the talk particle prefab on the NPC. A null prefab places nothing.
	/// </summary>
	public void SpawnTalkParticle(GameObject a_prefab)
	{
		if (a_prefab != null)
		{
			GameObject particle = Instantiate(a_prefab) as GameObject;
			particle.transform.parent = transform;
			particle.transform.localPosition = Vector3.zero;
		}
	}
}
