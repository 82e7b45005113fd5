/*
 * Hides quest items in lootables, starting with the rooms farthest from the player. It completes
 * the quest once as many flagged lootables have been destroyed as were placed. Each placed
 * lootable gets a death handler, an optional particle marker and a minimap marker. ProgressString
 * fills the base format with the found and placed counts.
 */
using Core.Data;
using Core.Helpers;
using Core.Data.Entities;
using System;
using System.Linq;
using MelviNex.DataEntities.Quests;
using UnityEngine;

public class FindTreasureQuest : Quest
{
	int m_NumQuestObjectsFound;
	int m_NumQuestObjectsPlaced;

	public FindTreasureQuestType FindTreasureQuestType { get { return questType as FindTreasureQuestType; } }

	protected override void OnPrePopulateMap()
	{
		base.OnPrePopulateMap();

		SpawnGraph spawnGraph = SpawnGraph.Instance;

		// This only checks the room count: rooms skipped below can still leave fewer items placed
		// than the quest asks for.
		if (spawnGraph.SortedNodes.Count() < FindTreasureQuestType.treasures.Count())
		{
			throw new Exception("Error: Not enough rooms for quest items in the assigned level.");
		}

		// Rooms are sorted by distance from the player, farthest first, so items are placed far
		// away before near ones.
		var nodes = spawnGraph.SortedNodes.OrderByDescending(node => Vector3.Distance(node.room.transform.position, Player.Instance.transform.position)).ToList();
		
		int totalCount = 0;
		foreach (var node in nodes)
		{
			// Rooms without lootables, or that already hold a quest item, are skipped, which keeps
			// each room to one item.
			if (node.room.Lootables.Count == 0 || node.room.Lootables.Any(l => l.QuestItem))
			{
				continue;
			}

			// Picks at random among this room's destroyable lootables. If the room has none,
			// nothing is placed and the loop goes on.
			var lootable = Core.Helpers.Math.Random(node.room.Lootables.Where(l => l.GetComponent<Destroyable>() != null));

			if(lootable != null)
			{
				lootable.SetHasQuestItem(true);
				++totalCount;

				Destroyable destroyable = lootable.GetComponent<Destroyable>();
				destroyable.OnDie += destroyable_OnDie;

				if (FindTreasureQuestType.particlePrefab != null)
				{
					var particle = AssetManager.GetAsset<Transform>(FindTreasureQuestType.particlePrefab);
					if (null != particle)
					{
						GameObject obj = Instantiate(particle.gameObject) as GameObject;
						obj.name = "QuestParticle";
						obj.transform.parent = lootable.transform;
						obj.transform.localPosition = Vector3.zero;
					}
				}

				lootable.gameObject.AddComponent<MiniMapEntity>();
			}

			if (totalCount >= FindTreasureQuestType.treasures.Count())
			{
				break;
			}
		}

		// The placed count, not the requested one, is the goal used for completion and progress.
		m_NumQuestObjectsPlaced = totalCount;
		Debug.LogWarning(String.Format("Total Quest Items Placed: {0}", totalCount.ToString()));
	}

	private void destroyable_OnDie(Destroyable source)
	{
		Lootable lootable = source.GetComponent<Lootable>();
		if (null == lootable)
		{
			throw new Exception("Error: This destroyed quest actor has no lootable in FindTreasureQuest.");
		}

		if (lootable.QuestItem)
		{
			m_NumQuestObjectsFound++;
			source.OnDie -= destroyable_OnDie;
			OnQuestProgress();
		}


		// Runs on every hooked death, so the quest completes as soon as found reaches placed.
		if (m_NumQuestObjectsFound >= m_NumQuestObjectsPlaced)
		{
			CompleteQuest();
		}
	}

	public override string ProgressString
	{
		get
		{
			// The base string receives the found count as {0} and the placed count as {1}.
			return string.Format(base.ProgressString, m_NumQuestObjectsFound, m_NumQuestObjectsPlaced);
		}
	}
}
