using UnityEngine;

/// <summary>
/// Base of the pickups lying on the ground. The living player picks one up by coming within its
/// pickup radius; one that appears within reach (an item dropped at the player's feet) waits
/// until the player has stepped away and comes back. A pickup that was taken goes back to its pool.
/// </summary>
public abstract class Loot : MonoBehaviour
{
	[SerializeField] private float m_pickupRadius = 1.5f;

	private bool m_playerAway;

	void OnEnable()
	{
		m_playerAway = false;
	}

	void Update()
	{
		Player player = Player.Instance;
		if (player == null || player.Destroyable.IsDead)
		{
			return;
		}

		if (Vector3.Distance(transform.position, player.transform.position) > m_pickupRadius)
		{
			m_playerAway = true;
		}
		else if (m_playerAway && PickUp(player))
		{
			ObjectUtils.Destroy(gameObject);
		}
	}

	/// <summary>
	/// Gives this loot to the player; false leaves it on the ground.
	/// </summary>
	protected abstract bool PickUp(Player a_player);
}
