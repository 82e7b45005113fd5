using System;
using UnityEngine;
using MelviNex.GameState.Entities;
using MelviNex.Services.Data;

/// <summary>
/// Map-scene singleton that spreads the quest's loot over the map and gives the pickup prefabs.
/// </summary>
public class LootManager : MonoBehaviour
{
	private static LootManager m_instance;

	public static LootManager Instance
	{
		get { return m_instance; }
	}

	/// <summary>
	/// Spreads the stew's items and gold budget over the rooms' lootables and the queued actors.
	/// </summary>
	public void PopulateMap(QuestStew a_stew)
	{
		throw new NotImplementedException("loot spread (issue 14)");
	}

	/// <summary>
	/// The pooled prefab that shows the item lying on the ground.
	/// </summary>
	public LootItem LootItemPrefab(ItemData a_item)
	{
		throw new NotImplementedException("loot drop (issue 14)");
	}

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		m_instance = null;
	}
}
