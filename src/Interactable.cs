using UnityEngine;

/// <summary>
/// Something the player walks up to and uses: the player plays ActorAnimation in its "interact"
/// state, and the clip's "interact" event calls Interact.
/// </summary>
public class Interactable : MonoBehaviour
{
	public delegate void OnInteractedDelegate(Interactable interactable);
	public event OnInteractedDelegate OnInteractableEvent;

	/// <summary>
	/// The animation alias the player plays while interacting.
	/// </summary>
	[SerializeField]
	private string m_actorAnimation = "interact";

	public string ActorAnimation
	{
		get { return m_actorAnimation; }
	}

	public virtual void Interact()
	{
		if (OnInteractableEvent != null)
		{
			OnInteractableEvent(this);
		}
	}
}
