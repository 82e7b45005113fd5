using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads prefabs from Resources by path and loads scenes. The LOD choice made at start picks the
/// low-detail variant of a prefab ("&lt;path&gt;_low") where one exists. Assets added to the cache
/// are held until they are removed from it.
/// </summary>
public class AssetManager
{
	private static AssetManager m_instance;
	private static string m_lodSuffix = string.Empty;

	private HashSet<GameObject> m_cache = new HashSet<GameObject>();

	public static AssetManager Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = new AssetManager();
			return m_instance;
		}
	}

	/// <summary>
	/// Single-core devices take the low-detail variants.
	/// </summary>
	public static void SetAssetLOD()
	{
		m_lodSuffix = SystemInfo.processorCount > 1 ? string.Empty : "_low";
	}

	/// <summary>
	/// Returns the T on the prefab at the path, or null when there is no such prefab.
	/// </summary>
	public static T GetAsset<T>(string a_path) where T : Component
	{
		GameObject asset = null;
		if (m_lodSuffix.Length > 0)
			asset = Resources.Load(a_path + m_lodSuffix, typeof(GameObject)) as GameObject;
		if (asset == null)
			asset = Resources.Load(a_path, typeof(GameObject)) as GameObject;

		return asset != null ? asset.GetComponent<T>() : null;
	}

	public static void LoadScene(string a_sceneName)
	{
		Application.LoadLevel(a_sceneName);
	}

	public void AddToCache(GameObject a_asset)
	{
		m_cache.Add(a_asset);
	}

	public void RemoveFromCache(GameObject a_asset)
	{
		m_cache.Remove(a_asset);
	}
}
