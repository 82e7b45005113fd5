using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Represents a spawn point actor that we've yet to actually Instantiate into the world. This allows us to pre-emptively calculate stuff.
/// </summary>
public class QueuedSpawnPointActor : ILootable
{
    public MelviNex.DataEntities.ActorType ActorType { get { return m_actorType; } }
    public Actor Actor { get { return m_actor; } }
    public List<MelviNex.GameState.Entities.ItemData> Items { get { return m_items; } }
    public int Gold { get { return m_gold; } }
    public List<MelviNex.DataEntities.ConsumableType> Consumables { get { return m_consumables; } }
    /// <summary>
    /// Both weights are read from the actor type on every call, not copied.
    /// </summary>
    public float ItemWeight { get { return m_actorType.lootItemWeight; } }
    public float GoldWeight { get { return m_actorType.lootGoldWeight; } }
    public Encounter EncounterInstance { get { return m_encounterInstance; } set { m_encounterInstance = value; } }

    MelviNex.DataEntities.ActorType m_actorType = null;
    Actor m_actor = null;
    Transform m_transform = null;
    List<MelviNex.GameState.Entities.ItemData> m_items = new List<MelviNex.GameState.Entities.ItemData>();
    int m_gold = 0;
    List<MelviNex.DataEntities.ConsumableType> m_consumables = new List<MelviNex.DataEntities.ConsumableType>();
    Encounter m_encounterInstance = null;
    bool m_hasQuestItem = false;   //< Used for sorting spawn points that have quest items in them and making sure they are not skipped

    /// <summary>
    /// Nothing is instantiated here. The actor exists only after Spawn.
    /// </summary>
    public QueuedSpawnPointActor(MelviNex.DataEntities.ActorType a_actorType, Transform a_transform)
    {
        m_actorType = a_actorType;
        m_transform = a_transform;
    }

    public void AddItem(MelviNex.GameState.Entities.ItemData a_item)
    {
        m_items.Add(a_item);
    }

    public void AddGold(int a_gold)
    {
        // Gold accumulates across calls.
        m_gold += a_gold;
    }

    public void AddConsumable(MelviNex.DataEntities.ConsumableType a_consumable)
    {
        m_consumables.Add(a_consumable);
    }

    /// <summary>
    /// Every call instantiates a new actor and overwrites Actor. A Lootable is added only when
    /// there are items or gold, so consumables are passed on only in that case.
    /// </summary>
    public Actor Spawn()
    {
        m_actor = m_actorType.Spawn(m_transform);
        if (m_items.Count > 0 || m_gold > 0)
        {
            var lootable = m_actor.gameObject.AddComponent<Lootable>();
            m_items.ForEach(i => lootable.AddItem(i));
            lootable.AddGold(m_gold);
            m_consumables.ForEach(c => lootable.AddConsumable(c));
        }
        return m_actor;
    }

    public bool QuestItem
    {
        get { return m_hasQuestItem; }
    }

    public void SetHasQuestItem(bool hasQuestItem)
    {
        m_hasQuestItem = hasQuestItem;
    }
}

/// <summary>
/// A point in the scene (or room) where monsters can spawn
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    /// <summary>
    /// Manual spawn points spawn nothing until Trigger has been called.
    /// </summary>
    public SpawnTriggerType triggerType;
    public SpawnRoom room;
    public List<QueuedSpawnPointActor> QueuedActors { get { return m_queuedActors; } }

    // If set to trigger manually, this is set when the player shouts at this spawn point to activate it
    protected bool m_triggered;

    // Queue of actors that can spawn from this spawn point
    protected List<QueuedSpawnPointActor> m_queuedActors = new List<QueuedSpawnPointActor>();

    /// <summary>
    /// Add an ActorType to the queued actors list
    /// </summary>
    public void QueueActor(MelviNex.DataEntities.ActorType actorType)
    {
        m_queuedActors.Add(new QueuedSpawnPointActor(actorType, this.transform));
    }

    /// <summary>
    /// The new actor goes to the back of the queue, but TrySpawn spawns the front. If actors were
    /// already queued, an earlier one spawns and this one waits. Returns null and leaves it queued
    /// if the point cannot spawn yet.
    /// </summary>
    public Actor SpawnActor(MelviNex.DataEntities.ActorType actorType)
    {
        // Spawn actors are only created on demand, this immediately spawns the first queued actor into the game world
        m_queuedActors.Add(new QueuedSpawnPointActor(actorType, this.transform));
        return TrySpawn();
    }

    // For external manual triggering of spawns
    public Actor Trigger()
    {
        // Never reset, so after one Trigger every later TrySpawn on a manual point succeeds while
        // actors remain.
        m_triggered = true;
        return TrySpawn();
    }

    // Called when actor will instantiated
    protected virtual void OnQueueActorInstance(Actor actor)
    {
        // Set the spawn point of the instance to this point
        actor.SpawnPoint = this;
    }

    protected virtual bool CanSpawn()
    {
        // Can only spawn if there is a ready actor and the spawn has been triggered
        return m_queuedActors.Count > 0 && (triggerType != SpawnTriggerType.Manual || m_triggered);
    }

    public virtual Actor TrySpawn()
    {
        // Spawn any actors queued on this spawn point
        if (CanSpawn())
        {
            // First in, first out. The entry is removed only after Spawn returns, so an exception
            // in Spawn leaves it queued.
            Actor actorInstance = m_queuedActors[0].Spawn();
            OnQueueActorInstance(actorInstance);
            m_queuedActors.RemoveAt(0);
            return actorInstance;
        }
        return null;
    }

    // Debug methods
    protected virtual Color GetSpawnColor()
    {
        return Color.white;
    }

    protected virtual string GetSpawnDebugText()
    {
        return string.Empty;
    }

    private void OnDrawGizmos()
    {
        Color col = GetSpawnColor();
        col.a = 0.5f;
        Gizmos.color = col;
        // A flat cube marks an empty queue, a sphere marks queued actors.
        if (m_queuedActors.Count == 0)
        {
            Gizmos.DrawCube(this.transform.position, new Vector3(2f, 0.5f, 2f));
        }
        else
        {
            Gizmos.DrawSphere(this.transform.position, 1f);
        }
    }

    private void OnDrawGizmosSelected()
    {      
        Color col = GetSpawnColor();
        Gizmos.color = col;
        if (m_queuedActors.Count == 0)
        {
            Gizmos.DrawCube(this.transform.position, new Vector3(2f, 0.5f, 2f));
        }
        else
        {
            Gizmos.DrawSphere(this.transform.position, 1f);
        }

        if (room)
        {
            // Draw bounds
            Bounds b = room.Bounds;
            Gizmos.matrix = room.transform.localToWorldMatrix;
            Gizmos.color = new Color(1f, 1f, 1f, 0.1f);
            Gizmos.DrawCube(b.center, b.size);
            Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
            Gizmos.DrawWireCube(b.center, b.size);
        }
    }
}
