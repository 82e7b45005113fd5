using UnityEngine;

public static class ObjectUtils
{
	/// <summary>
	/// A pooled object goes back to its pool; any other object (such as one with a TrailRenderer,
	/// which the pool does not track) is destroyed.
	/// </summary>
	public static void Destroy(GameObject a_object)
	{
		PoolItem item = a_object.GetComponent<PoolItem>();
		if (item != null && item.Prefab != null && PoolManager.Instance != null)
			item.Free();
		else
			Object.Destroy(a_object);
	}
}
