using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MelviNex.DataEntities;

/// <summary>
/// One encounter placed in a room by EncounterType.Spawn. Its spawn points are the room's
/// EncounterSpawnPoints that point back at it. It keeps the actors they spawned, the targets its
/// AIs share, and reports each death and its completion.
/// </summary>
public abstract class Encounter
{
	public delegate void OnEncounterActorDelegate(Actor actor);
	public delegate void OnEncounterCompleteDelegate(Encounter encounter);

	public event OnEncounterActorDelegate OnEncounterActorAddedEvent;
	public event OnEncounterActorDelegate OnEncounterActorDieEvent;
	public event OnEncounterCompleteDelegate OnEncounterCompleteEvent;

	EncounterType m_encounterType;
	SpawnRoom m_spawnRoom;
	List<Actor> m_aliveActors = new List<Actor>();
	List<Targetable> m_potentialTargets = new List<Targetable>();
	Dictionary<Targetable, float> m_targetSeenTimes = new Dictionary<Targetable, float>();

	protected Encounter(EncounterType a_encounterType, SpawnRoom a_spawnRoom)
	{
		m_encounterType = a_encounterType;
		m_spawnRoom = a_spawnRoom;

		if (EncounterManager.Instance != null)
		{
			EncounterManager.Instance.AddEncounter(this);
		}
	}

	public EncounterType EncounterType { get { return m_encounterType; } }
	public SpawnRoom SpawnRoom { get { return m_spawnRoom; } }
	public IEnumerable<Actor> AliveActors { get { return m_aliveActors; } }
	public ICollection<Targetable> PotentialTargets { get { return m_potentialTargets; } }

	public bool IsPlayerInRoom
	{
		get { return Player.Instance != null && m_spawnRoom.IsActorInRoom(Player.Instance); }
	}

	/// <summary>
	/// The room's spawn points that belong to this encounter.
	/// </summary>
	IEnumerable<EncounterSpawnPoint> SpawnPoints
	{
		get { return m_spawnRoom.EncounterSpawnPoints.Where(p => p.Encounter == this); }
	}

	/// <summary>
	/// Whether one of this encounter's spawn points may spawn its next actor now.
	/// </summary>
	public abstract bool CanSpawn();

	/// <summary>
	/// A target stays shared for the AI memory duration after it was last seen or hit.
	/// </summary>
	public void AddPotentialTarget(Targetable a_target)
	{
		if (!m_potentialTargets.Contains(a_target))
		{
			m_potentialTargets.Add(a_target);
		}
		m_targetSeenTimes[a_target] = Time.time;
	}

	/// <summary>
	/// Run every frame by the EncounterManager: spawns what the spawn points' triggers allow (StartUp
	/// at once, Proximity once the player is near the room, Manual once the player has entered
	/// it), lets the AIs look for targets and forgets the targets gone or not seen for a while.
	/// </summary>
	public void Update()
	{
		Player player = Player.Instance;
		foreach (var spawnPoint in SpawnPoints)
		{
			if (spawnPoint.triggerType == SpawnTriggerType.StartUp)
			{
				spawnPoint.TrySpawn();
			}
			else if (spawnPoint.triggerType == SpawnTriggerType.Proximity)
			{
				if (player != null && m_spawnRoom.IsActorNearRoom(player))
				{
					spawnPoint.TrySpawn();
				}
			}
			else if (player != null && m_spawnRoom.IsActorInRoom(player))
			{
				spawnPoint.Trigger();
			}
		}

		foreach (var actor in m_aliveActors.ToArray())
		{
			AI ai = actor.GetComponent<AI>();
			if (ai != null && ai.enabled)
			{
				ai.UpdatePotentialTargets();
			}
		}

		float memory = GameProperties.Instance.ai.encounterMemoryDuration;
		foreach (var target in m_potentialTargets.ToArray())
		{
			if (!target || target.Destroyable == null || target.Destroyable.IsDead || Time.time - m_targetSeenTimes[target] > memory)
			{
				m_potentialTargets.Remove(target);
				m_targetSeenTimes.Remove(target);
			}
		}
	}

	public virtual void AddActiveActor(Actor a_actor)
	{
		m_aliveActors.Add(a_actor);
		a_actor.Destroyable.OnDie += OnActorDie;

		if (OnEncounterActorAddedEvent != null)
		{
			OnEncounterActorAddedEvent(a_actor);
		}
	}

	/// <summary>
	/// The encounter is complete once its last actor has died and none is left queued.
	/// </summary>
	void OnActorDie(Destroyable a_destroyable)
	{
		a_destroyable.OnDie -= OnActorDie;

		Actor actor = a_destroyable.Actor;
		m_aliveActors.Remove(actor);

		if (OnEncounterActorDieEvent != null)
		{
			OnEncounterActorDieEvent(actor);
		}

		if (m_aliveActors.Count == 0 && !SpawnPoints.Any(p => p.QueuedActors.Count > 0))
		{
			if (OnEncounterCompleteEvent != null)
			{
				OnEncounterCompleteEvent(this);
			}
		}
	}
}
