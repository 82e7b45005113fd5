using System.Linq;
using Core.Data.Entities;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using UnityEngine;

/// <summary>
/// Builds the player object from scratch at this point, using the profile's active character.
/// </summary>
public class PlayerSpawnPoint : MonoBehaviour
{
    [SerializeField]
    private string m_spawnPointName = null;
    
    //--------------------------------------------------------------------------
    
    public string SpawnPointName { get { return m_spawnPointName; } }
    
    //--------------------------------------------------------------------------
    
    public void SpawnPlayer()
    {
        // Cache some shit.
        var activeCharacter = Core.Service.Data.GameState.Profile.activeCharacter;
        EntityRef<ClassType> classType = activeCharacter.characterClass;
        
        // Instantiate the player in the scene.
        GameObject playerAvatar = new GameObject("Player");
        
        // The player takes this point's position and facing.
        playerAvatar.transform.position = transform.position;
        playerAvatar.transform.rotation = transform.rotation;
        
        var player = playerAvatar.AddComponent<Player>();
        
        // We need to shovel in our master data too.
        player.classType = (ClassType)classType;
        player.moveSpeed = classType.entity.baseMoveSpeed;
        player.critChance = classType.entity.baseCritChance;
        player.critDamage = classType.entity.baseCritDamage;
        
        var minimapEntity = playerAvatar.AddComponent<MiniMapEntity>();
        // The minimap icon is blue for the player.
        minimapEntity.Icon.renderer.material.color = Color.blue;
        
        Core.Env.Logger.Log("Loading player model: " + classType.entity.model);
        // The model is loaded by the class's model name. Its radius and height size the Targetable
        // below, so it must load.
        ActorModel actorModel = AssetManager.GetAsset<ActorModel>(classType.entity.model);
        Core.Env.Logger.Log("Loaded player model");
        player.SetupModel(actorModel);
        
        var destroyable  = playerAvatar.AddComponent<Destroyable>();
        destroyable.destroyDelay = -1.0f;
        destroyable.SlowRegenDelay = GameProperties.Instance.player.slowHealthRegenDelay;
        destroyable.FastRegenDelay = GameProperties.Instance.player.fastHealthRegenDelay;
        destroyable.SlowRegenRate = GameProperties.Instance.player.slowHealthRegenRate;
        destroyable.FastRegenRate = GameProperties.Instance.player.fastHealthRegenRate;
        
        var targetable = playerAvatar.AddComponent<Targetable>();
        
        targetable.radius = actorModel.radius;
        targetable.height = actorModel.height;
        // Aim point at half the model's height, so height 2 gives (0, 1, 0).
        targetable.aimOffset = new Vector3(0.0f, actorModel.height * 0.5f, 0.0f);
        targetable.team = TeamType.Player;
        
        var collider = playerAvatar.AddComponent<CapsuleCollider>();
        collider.radius = 0.75f;
        collider.height = 2.0f;
        // A height 2 capsule centred at y = 1 spans from the feet at 0 to 2.
        collider.center = new Vector3(0, 1, 0);
        
        var rigidbody = playerAvatar.AddComponent<Rigidbody>();
        // Kinematic, so physics forces never move the player. Only code does.
        rigidbody.isKinematic = true;
        
        var navAgent = playerAvatar.AddComponent<NavMeshAgent>();
        navAgent.updatePosition = false; // We need to update the position of the agent to match the animation root motion, so cant allow the agent to do it automatically.
        navAgent.updateRotation = false; // We update the rotation of the agent match the desired facing direction, so cant allow the agent to do it automatically.
        // The nav agent's size matches the collider's.
        navAgent.radius = collider.radius;
        navAgent.height = collider.height;
        navAgent.angularSpeed = 1000.0f; // Super fast angular speed so that the visual orientation of the player pretty much always matches the desired facing direction.
        navAgent.acceleration = 1000.0f; // Crank up the acceleration so that the player stops whenever we want them to.
        navAgent.stoppingDistance = 0.0f;
        
        var inventory = playerAvatar.AddComponent<PlayerInventory>();
        var abilities = playerAvatar.AddComponent<ActorAbilities>();
        
        // Copy the stash
        activeCharacter.stash.CopyTo(inventory.Stash);

        // IMPORTANT: All inventory and ability preservation needs to go in here.
        // Like a nested instances in the prefab - we build the player from scratch
        // and grant our inventory and abilities afterwards.
        player.InitialiseCachedComponents();
        
        // Handle abilities, items and consumables
        activeCharacter.abilities.ForEach(a => 
        { 
            player.Abilities.Add((AbilityType)a); 
        });
        
        activeCharacter.paperDoll.items.ForEach(i => player.Inventory.AddItem(i));
        activeCharacter.consumables.ForEach(c => player.Inventory.AddConsumable(c));


        // Apply each artifact to the player now, prior to Awake()
        // This ensures all Awake()/OnEnable() function calls see the correct results
        // whether they are an artifact already being equipped or a newly equipped
        // artifact from loot, a quest, or a shrine
        ArtifactLoadoutData loadout = Core.Service.Data.GameState.Profile.artifactLoadout;
        foreach (ArtifactData artifactData in loadout.Artifacts)
        {
            artifactData.type.entity.OnPlayerSpawned(player);
        }
        
        // Handle Difficulty via Current Character
        player.difficulty = activeCharacter.difficulty;

        // With no entry for this difficulty, no modifiers are applied and DifficultyModifiers
        // stays unset.
        var level = GameProperties.Instance.difficulty.levels.FirstOrDefault(d => d.difficulty == player.difficulty);
        if (level != null)
        {
            player.ApplyModifiers(level.playerModifiers);
            // keep track of the difficulty modifiers separately so we can revert them properly later
            player.DifficultyModifiers = level.playerModifiers;
        }
        
        // A skin is applied only when the character has one. Otherwise only the model from
        // SetupModel is used.
        if (activeCharacter.Skin != null)
        {
            ActorSkin skin = AssetManager.GetAsset<ActorSkin>(activeCharacter.Skin);
            player.SetupSkin(skin);
        }
        
        // Runs last, after items, consumables, artifacts and difficulty modifiers are in place.
        player.InitialiseHealthAndPower();
    }
    
    //--------------------------------------------------------------------------
    
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.25f);
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
