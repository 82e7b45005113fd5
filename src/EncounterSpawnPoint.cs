using UnityEngine;
using MelviNex.DataEntities;

/// <summary>
/// Spawn point that may belong to an Encounter. The encounter then gates spawning and keeps track
/// of the actors spawned here.
/// </summary>
public class EncounterSpawnPoint : SpawnPoint
{
   
    public ActorRole spawnRole;
    
    // An override for what actor category to spawn.
    // This allow us to spawn a cultist, but still keep
    // the role of the encounter as melee (or ranged, etc).
    public string overrideActorCategory;
    
    // If we declare an encounter with this spawn point,
    // we are part of that encounter and will use the 
    // encounter for the spawn conditions.
    private Encounter m_encounter = null;
    
    //--------------------------------------------------------------------------
    
    private bool m_isLocked = false;

    public Encounter Encounter
    {
        get { return m_encounter; }
        set { m_encounter = value; }
    }
    
    //--------------------------------------------------------------------------
    
    public bool IsLocked
    {
        // While locked, CanSpawn returns false whatever the encounter allows.
        set { m_isLocked = value; }
    }
    
    //--------------------------------------------------------------------------

    protected override bool CanSpawn()
    {
        // We dont allow individual actors to spawn if their encounter is
        // currently exceeding max allowed spawns.
        return
            !m_isLocked &&
            (m_encounter == null || m_encounter.CanSpawn()) &&
            (string.IsNullOrEmpty(spawnAnimation) || m_encounter == null || m_encounter.IsPlayerInRoom || triggerType != SpawnTriggerType.StartUp) &&
            base.CanSpawn();
    }
	
	public string spawnEffect;
	/// <summary>
	/// When this is set on a StartUp point in an encounter, spawning waits until the player is in
	/// the encounter's room.
	/// </summary>
	public string spawnAnimation;
    
    //--------------------------------------------------------------------------
    
    public override Actor TrySpawn()
    {
        // The base class decides and creates the actor. Null means nothing spawned and nothing
        // else is done.
        Actor actor = base.TrySpawn();
        if (actor != null)
        {
            if (!string.IsNullOrEmpty(spawnEffect))
            {
                Debug.Log("Playing spawn effect: " + spawnEffect);
                actor.PlayEffect(spawnEffect);
            }
        
            if (m_encounter != null)
            {
                // Registering the actor lets the encounter count it against its spawn limit.
                m_encounter.AddActiveActor(actor);
                actor.Destroyable.OnDie += OnActorDie;
            }

            return actor;
        }
        return null;
    }
    
    //--------------------------------------------------------------------------
    
    void OnActorDie(Destroyable destroyable)
    {
        // The handler removes itself on death, so it runs at most once per actor.
        destroyable.OnDie -= OnActorDie;
    }
    
    //--------------------------------------------------------------------------
    
    protected override Color GetSpawnColor()
    {
        // Gizmo colour by role. Any role not listed is white.
        switch (spawnRole)
        {
        case ActorRole.Undefined:
    		return Color.magenta;
    	case ActorRole.Melee:
    		return new Color(1.0f, 0.5f, 0.0f);
    	case ActorRole.Ranged:
    		return Color.yellow;
    	case ActorRole.Boss:
    		return Color.red;
    	default:
    	    return Color.white;
        }
    }
    
    //--------------------------------------------------------------------------
    
    protected override string GetSpawnDebugText()
    {
        // An override category takes precedence over the role in the debug label.
        if (!string.IsNullOrEmpty(overrideActorCategory))
        {
            return "Category\n" + overrideActorCategory;
        }
        return spawnRole.ToString();
    }
}
