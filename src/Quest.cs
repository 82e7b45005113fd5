/*
 * Builds a quest from profile, character, manifest and quest data, then fills the loaded scene
 * with the player, NPCs, encounters and loot. CookQuest must run first: it sets the static
 * Instance, the seeds and the QuestStew, which holds the actor categories, encounter deck, items
 * and gold budget. LoadMap then loads the stew's map scene, and PopulateMap uses the stew to spawn
 * the player and build a SpawnGraph from the scene's SpawnRoom objects. PopulateMap also spawns
 * the intro and outro NPCs and walks the graph placing encounters before handing the stew to
 * LootManager. NPC interactions step through the dialog lists, and subclasses hook in through the
 * virtual OnCook, OnPrePopulateMap and OnPostPopulateMap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Data.Entities;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using MelviNex.Services.Data;
using System;
using Core.Helpers;
using MelviNex.Filters;

public class Quest : MonoBehaviour
{
	/// <summary>
	/// Lower bound on the encounter deck size; below it PopulateEncounterDeck retries with a lower
	/// level window.
	/// </summary>
	private const int MinEncounters = 5;

	/// <summary>
	/// Set by CookQuest and cleared in OnDestroy.
	/// </summary>
	public static Quest Instance;

	public QuestType questType;
	public QuestChainType questChain;
	public int generateSeed;
	public int populateSeed;
	public bool isReplay;

	/// <summary>
	/// Index of the next intro dialog line; AdvanceIntroNPCDialog reads that line and then
	/// increments the index.
	/// </summary>
	protected int mIntroNPCDialogPos;
	protected int mOutroNPCDialogPos;
	protected bool mQuestComplete;

	private QuestStew m_stew;

	private PlayerSpawnPoint mPlayerSpawnPoint;
	private SpawnGraph m_spawnGraph;
	private int m_goldReward;
	private ItemData m_itemReward;
	private ItemData m_itemRewardContainer;
	public PlayerSpawnPoint PlayerSpawnPoint
	{
		get { return mPlayerSpawnPoint; }
	}

	private Actor m_introNPC;
	private Actor m_outroNPC;

	/// <summary>
	/// Yields the encounter instances placed by PopulateEncounterDeckSpawns, read lazily each time
	/// it is enumerated.
	/// </summary>
	protected IEnumerable<Encounter> Encounters
	{
		get
		{
			foreach( Encounter encounter in encounterInstances )
			{
				yield return encounter;
			}
		}
	}

	protected CharacterData CharacterData
	{
		get { return m_stew.character; }
	}

	protected float NPCDialogTime
	{
		get { return GameProperties.Instance.quest.npcDialogTime; }
	}

	public SpawnGraph SpawnGraph
	{
		get { return m_spawnGraph; }
	}

	public int GoldReward
	{
		get { return m_goldReward; }
	}

	public ItemData ItemReward
	{
		get { return m_itemReward; }
	}

	public ItemData ItemRewardContainer
	{
		get { return m_itemRewardContainer; }
		set { m_itemRewardContainer = value; }
	}

	public delegate void OnQuestProgressHandler();
	/// <summary>
	/// Each event starts as an empty lambda, so it can be invoked without a null check while
	/// nothing is subscribed.
	/// </summary>
	public OnQuestProgressHandler OnQuestProgress = () => { };

	public delegate void OnQuestCompleteHandler();
	public OnQuestCompleteHandler OnQuestComplete = () => { };

	public delegate void OnQuestFailHandler();
	public OnQuestFailHandler OnQuestFailed = () => { };

	public delegate void OnQuestRealTimeProgressHandler();
	public OnQuestRealTimeProgressHandler OnQuestRealTimeProgress = () => { };

	public virtual string ProgressString
	{
		get { return Service.GetLocalisedString( questType.progress ); }
	}

	private List<Encounter> encounterInstances = new List<Encounter>();
	protected List<EntityRef<ActorCategoryType>> blackList = new List<EntityRef<ActorCategoryType>>();

	protected virtual void OnCook()
	{
	}

	protected virtual void OnPrePopulateMap()
	{
	}

	protected virtual void OnPostPopulateMap()
	{
	}

	protected virtual void OnLoadLevelComplete()
	{

	}

	public virtual void OnLevelWasLoaded( int level )
	{
	}

	void OnDestroy()
	{
		// Clears the static reference so a destroyed quest is not reached through Instance.
		Quest.Instance = null;
	}

	/// <summary>
	/// This method will "cook" the quest, interpreting all the data from which we can then build the quest world/environment.
	/// </summary>
	/// <returns>The quest.</returns>
	/// <param name="profile">Profile.</param>
	/// <param name="character">Character.</param>
	/// <param name="manifest">Manifest.</param>
	/// <param name="questData">Quest data.</param>
	public QuestStew CookQuest( PlayerProfile profile, CharacterData character, ManifestCard manifest, QuestData questData )
	{
		Instance = this;

		// Quest Chain Type
		questChain = (QuestChainType)questData.questChain;

		// Convenience method
		isReplay = questData.isComplete;

		// Create quest parameters
		m_stew = new QuestStew( profile, character, GetBudget( character.level ) );

		// Init seeds
		generateSeed = UnityEngine.Random.Range( 0, int.MaxValue );
		// Both seeds come from Unity's global random; PopulateMap later reseeds with populateSeed
		// so spawn placement follows that seed.
		populateSeed = UnityEngine.Random.Range( 0, int.MaxValue );

		// Evaluate the quest card first
		OnCook();

		// One-offs
		m_stew.map = questData.quest.entity.map;
		// Copied straight from the quest entity, so they are not subject to the spice step below.
		m_stew.introActor = questData.quest.entity.introActor;

		// Spices
		if( manifest != null )
		{
			foreach( EntityRef<SpiceType> spice in manifest.manifest.entity.spices )
			{
				// Each spice of the manifest adds its own contribution to the stew.
				spice.entity.AddToStew( m_stew );
			}
		}

		// On a first playthrough with listed categories, the cap is set to exactly the categories
		// already held, so PopulateEncounterDeck adds no further categories; otherwise up to three
		// are allowed.
		int maxActorCategories = 3;
		if( questData.isComplete == false && questData.quest.entity.initialPlaythroughCategories.Count > 0 )
		{
			// Union drops duplicates, so a category already in the stew is not listed twice.
			m_stew.actorCategories = m_stew.actorCategories.Union( questData.quest.entity.initialPlaythroughCategories ).ToList();
			maxActorCategories = m_stew.actorCategories.Count;
		}
		else
		{
			m_stew.actorCategories = m_stew.actorCategories.Union( questData.quest.entity.randomEncounterWhiteList ).ToList();
			blackList = blackList.Union( questData.quest.entity.randomEncounterBlackList ).ToList();
		}

		var level = character.level;
		if( questData.isComplete == true )
		{
			// Replays shift the encounter level by a configured amount, clamped so the level never
			// falls below 1.
			level = Mathf.Max( 1, level + GameProperties.Instance.quest.replayEncounterLevelAdjustment );
		}

		// Example: level 10 with a range of minus 2 and plus 1 gives encounters from level 8 to
		// 11.
		int minLevel = level - GameProperties.Instance.quest.encounterLevelRange.minus;
		int maxLevel = level + GameProperties.Instance.quest.encounterLevelRange.plus;

		// Build encounter deck randomly?
		PopulateEncounterDeck( minLevel, maxLevel, maxActorCategories );

		// Select budget for prospective character level
		var budget = GetBudget( character.level );
		// Replays use their own class item weight, which is passed to every item built below.
		float itemWeight = questData.isComplete == true ? budget.classItemWeightReplay : budget.classItemWeight;
		BuildFillerLoot( character, budget, questData.isComplete, itemWeight );
		BuildLoot( character, budget, questData.isComplete, itemWeight );

		// Is this the initial quest play through?
		if( questData.isComplete == false )
		{
			// Set quest rewards
			SetQuestRewards( character );
		}

		return m_stew;
	}

	private static float chanceOfLegendaryItem = 0.1f;
	/// <summary>
	/// Spends the rest budget on items from the rest rarities, with a chance on replays that the
	/// first roll uses the legendary rarity pool instead.
	/// </summary>
	private void BuildLoot( CharacterData character, GameProperties.Quest.LootBudget.CurveKey budget, bool isComplete, float itemWeight )
	{
		// Choose budget for rest items
		var restBudget = isComplete ? budget.restReplay : budget.rest;
		int maxRetries = 3;
		int maxAttrib = isComplete ? budget.maxAttribReplay : budget.maxAttrib;
		// Rest rarities are capped by the budget's attribute limit, while the legendary pool
		// allows up to four modifiers.
		var restRarities = RarityFilters.Rest(Env.DataSet.GetSet<RarityType>()).Where(r => r.modifiers <= maxAttrib);
		var legendaryRarities = RarityFilters.Rest(Env.DataSet.GetSet<RarityType>()).Where(r => r.modifiers <= 4);

		bool isNextRollLegendary = false;
		// The chance is static, so it carries over between quests: a hit resets it to 0.15, and
		// any other call, including first playthroughs, raises it by 0.04.
		if( isComplete && Core.Helpers.Math.RandomInRange( 0.0f, 1.0f ) <= chanceOfLegendaryItem )
		{
			isNextRollLegendary = true;
			chanceOfLegendaryItem = 0.15f;
		}
		else
		{
			chanceOfLegendaryItem += 0.04f;
		}

		int levelMinus = isComplete ? budget.levelMinusReplay : budget.levelMinus;
		int levelPlus = isComplete ? budget.levelPlusReplay : budget.levelPlus;

		// Stops when the budget is spent or after three items that were each too expensive to fit.
		while( restBudget > 0 && maxRetries > 0 )
		{
			ItemData newItem;
			if( isNextRollLegendary )
			{
				isNextRollLegendary = false;
				newItem = Service.Data.ItemFactory.BuildItem(Core.Helpers.Math.Random( legendaryRarities ), character, itemWeight, levelMinus, levelPlus);
				if (newItem != null && newItem.attributes.Count > 3)
				{
					// A legendary item with more than three attributes drops the chance to -0.05;
					// two later misses bring it to only 0.03.
					chanceOfLegendaryItem = -0.05f;
				}
			}
			else
			{
				newItem = Service.Data.ItemFactory.BuildItem(Core.Helpers.Math.Random(restRarities), character, itemWeight, levelMinus, levelPlus);
			}
			if( newItem != null )
			{
				// Items without a positive gold value are charged 100 gold against the budget.
				int goldValue = newItem.goldValue == null || newItem.goldValue <= 0 ? 100 : (int)newItem.goldValue;
				if( restBudget >= goldValue)
				{
					restBudget -= goldValue;
					m_stew.items.Add( newItem );
				}
				else
				{
					// Discourage high value items from spawning by
					// lowering the max retries when such items are rolled
					maxRetries--;
				}
			}
			else
			{
				// If the factory cannot build an item, the unspent budget is converted to gold and
				// the loop ends.
				m_stew.goldBudget += restBudget;
				break;
			}
		}
	}

	/// <summary>
	/// Fills the stew with trash and common items until each budget is used up, converting any
	/// leftover budget to gold when an item cannot be built.
	/// </summary>
	private void BuildFillerLoot( CharacterData character, GameProperties.Quest.LootBudget.CurveKey budget, bool isComplete, float itemWeight )
	{
		// Choose budget for trash
		var trashBudget = budget.trash;

		// Choose budget for common items
		var commonBudget = budget.common;

		var rarityTrash = RarityFilters.Trash(Env.DataSet.GetSet<RarityType>());
		var rarityCommon = RarityFilters.Common(Env.DataSet.GetSet<RarityType>());

		int levelMinus = isComplete ? budget.levelMinusReplay : budget.levelMinus;
		int levelPlus = isComplete ? budget.levelPlusReplay : budget.levelPlus;
		while( trashBudget > 0 )
		{
			var newItem = Service.Data.ItemFactory.BuildItem(rarityTrash, character, itemWeight, levelMinus, levelPlus);
			if( newItem != null )
			{
				// The cost is subtracted without checking what remains, so the last item may take
				// the budget below zero, which ends the loop.
				trashBudget -= (newItem.goldValue == null || newItem.goldValue <= 0 ? 100 : (int)newItem.goldValue);
				m_stew.items.Add( newItem );
			}
			else
			{
				m_stew.goldBudget += trashBudget;
				break;
			}
		}

		while ( commonBudget > 0 )
		{
			var newItem = Service.Data.ItemFactory.BuildItem(rarityCommon, character, itemWeight, levelMinus, levelPlus);
			if (newItem != null)
			{
				commonBudget -= (newItem.goldValue == null || newItem.goldValue <= 0 ? 100 : (int)newItem.goldValue);
				m_stew.items.Add(newItem);
			}
			else
			{
				m_stew.goldBudget += commonBudget;
				break;
			}
		}
	}

	/// <summary>
	/// Fills the stew's encounter deck from shuffled deck encounters in the level window, first
	/// growing the category whitelist up to the cap and then keeping only encounters that match the
	/// whitelist and avoid the blacklist.
	/// </summary>
	private void PopulateEncounterDeck( int minLevel, int maxLevel, int maxActorCategories )
	{
		var encounters = Core.Helpers.Math.Shuffle( Env.DataSet.GetSet<EncounterType>().InLevelRange( minLevel, maxLevel ).IsDeckEncounter() );

		if( m_stew.actorCategories.Count < maxActorCategories )
		{
			foreach( var encounter in encounters )
			{
				var actorCats = encounter.actors.Select( a => a.entity.category ).Distinct();
				// An encounter's categories are counted in full even where they overlap categories
				// already held, so it is accepted only if the sum stays within the cap.
				if( actorCats.Count() + m_stew.actorCategories.Count <= maxActorCategories )
				{
					if( !actorCats.Intersect( blackList ).Any() )
					{
						foreach( var actorCat in actorCats )
						{
							AddActorCategoryToWhiteList( actorCat );
						}

						if( m_stew.actorCategories.Count >= maxActorCategories )
						{
							break;
						}
					}
				}
			}
		}

		encounters = encounters.WithActorCategories( m_stew.actorCategories, blackList );

		// Adds to the deck already present, so encounters found by an earlier call stay in it.
		encounters.Each( e => m_stew.encounterDeck.Add( e ) );

		if( m_stew.encounterDeck.Count < MinEncounters && minLevel > 1 )
		{
			// The window shifts down by its own width; for example 8 to 12 becomes 4 to 8, and
			// this repeats until the deck has five encounters or the minimum reaches 1.
			var newMin = minLevel - ( maxLevel - minLevel );
			var newMax = maxLevel - ( maxLevel - minLevel );
			PopulateEncounterDeck( newMin, newMax, maxActorCategories );
		}
	}

	private GameProperties.Quest.LootBudget.CurveKey GetBudget( int level )
	{
		// The table is indexed from level 1, so the level must be at least 1 and no greater than
		// the number of budget entries.
		return GameProperties.Instance.quest.lootBudget.budgetByLevel[ level - 1 ];
	}

	/// <summary>
	/// Adds the category only once, keeping the whitelist free of duplicates.
	/// </summary>
	protected void AddActorCategoryToWhiteList( EntityRef<ActorCategoryType> a_actorCategory )
	{
		if( !m_stew.actorCategories.Contains( a_actorCategory ) )
		{
			m_stew.actorCategories.Add( a_actorCategory );
		}
	}

	protected void AddActorCategoryToBlackList( EntityRef<ActorCategoryType> a_actorCategory )
	{
		if( !blackList.Contains( a_actorCategory ) )
		{
			blackList.Add( a_actorCategory );
		}
	}

	public void LoadMap()
	{
		AssetManager.LoadScene( m_stew.map.entityId );
	}

	public virtual void PopulateMap()
	{
		// Populate the map using the the prospective quest stew.
		UnityEngine.Random.seed = populateSeed;

		// The player must be spawned first, because the spawn graph is rooted at the room that
		// contains the player's position.
		var playerPos = SpawnPlayer();

		playerPos = SetupSpawnGraph( playerPos );

		SpawnIntroNPC();
		SpawnOutroNPC();

		OnPrePopulateMap();

		// Populate encounters using encounter deck as a generic budget
		PopulateEncounterDeckSpawns( m_spawnGraph.StartingNode );

		// Populate the loot using the inventory as a generic budget
		LootManager.Instance.PopulateMap( m_stew );

		OnPostPopulateMap();

		OnQuestProgress();
	}
		
	private Vector3 SetupSpawnGraph(Vector3 playerPos)
	{
		// At least one SpawnRoom must exist in the scene, because rooms[0] is the fallback root.
		var rooms = new List<SpawnRoom>( FindObjectsOfType( typeof( SpawnRoom ) ) as SpawnRoom[] );

		SpawnRoom rootRoom = null;
		foreach( var room in rooms )
		{
			// The player position is converted into each room's local space before testing it
			// against that room's bounds; the first room that contains it becomes the root.
			if( room.Bounds.Contains( room.transform.InverseTransformPoint( playerPos ) ) )
			{
				rootRoom = room;
				break;
			}
		}

		if( rootRoom == null )
		{
			rootRoom = rooms[ 0 ];
		}

		m_spawnGraph = new GameObject( "Spawn Graph" ).AddComponent<SpawnGraph>();
		// The rooms list is passed by reference, so Setup can change it.
		m_spawnGraph.Setup( rootRoom, ref rooms );

		return playerPos;
	}

	private Vector3 SpawnPlayer()
	{
		var spawns = FindObjectsOfType(typeof(PlayerSpawnPoint)) as PlayerSpawnPoint[];

		var avail = spawns.AsEnumerable();
		if ( !string.IsNullOrEmpty(questType.playerSpawnPoint))
		{
			// A named spawn point is matched case-insensitively; if no point matches, every spawn
			// point in the scene remains a candidate.
			avail = spawns.Where( sp => string.Equals( sp.SpawnPointName, questType.playerSpawnPoint, System.StringComparison.OrdinalIgnoreCase ) );
			if ( avail.Count() == 0 )
			{
				avail = spawns;
			}
		}

		mPlayerSpawnPoint = avail.Random(); 
		
		// The position is read before SpawnPlayer is called on the chosen point.
		var playerPos = mPlayerSpawnPoint.transform.position;
		mPlayerSpawnPoint.SpawnPlayer();

		return playerPos;
	}

	private void SpawnIntroNPC()
	{
		// The intro NPC is spawned only when both an actor type and a spawn name are set, and its
		// interactions advance the intro dialog.
		if( questType.introActor != null && !string.IsNullOrEmpty( questType.introActorName ) )
		{
			m_introNPC = SpawnNPC( questType.introActor, questType.introActorName );
			if( m_introNPC != null )
			{
				Interactable interactable = m_introNPC.GetComponent<Interactable>();
				interactable.OnInteractableEvent += new Interactable.OnInteractedDelegate( interactable_OnIntroInteractableEvent );
			}
		}
	}

	private void SpawnOutroNPC()
	{
		if( questType.outroActor != null && !string.IsNullOrEmpty( questType.outroActorName ) )
		{
			m_outroNPC = SpawnNPC( questType.outroActor, questType.outroActorName );
			if( m_outroNPC != null )
			{
				Interactable interactable = m_outroNPC.GetComponent<Interactable>();
				interactable.OnInteractableEvent += new Interactable.OnInteractedDelegate( interactable_OnOutroInteractableEvent );
			}
		}
	}
		
	protected Encounter SpawnEncounter( EncounterType encounter )
	{
		// Uses the graph's starting node and searches recursively, so the encounter takes the
		// first free node that accepts it.
		return SpawnEncounter( encounter, m_spawnGraph.StartingNode, true );
	}

	protected Encounter SpawnEncounter( EncounterType encounter, string spawnRoomName )
	{
		if( !string.IsNullOrEmpty( spawnRoomName ) )
		{
			// Nodes whose room name matches are tried in shuffled order, each without recursion,
			// so the encounter lands only in a matching room.
			foreach( var node in m_spawnGraph.SortedNodes.Where( n => string.Equals( n.room.SpawnRoomName, spawnRoomName, System.StringComparison.OrdinalIgnoreCase ) ).Shuffle() )
			{
				// pass false so that we do not recursively search to other nodes
				var result = SpawnEncounter( encounter, node, false );
				if( result != null )
				{
					return result;
				}
			}

			// we should never reach this, because each scene should have the named destinations that the quest requires.
			Debug.Log( "COULD NOT FIND SPAWN ROOM OF NAME=" + spawnRoomName );
		}
		else
		{
			return SpawnEncounter( encounter );
		}

		return null;
	}

	/// <summary>
	/// Spawns in the node when it has no encounter yet, marking it as used; otherwise, or if
	/// spawning fails, it goes depth first through the linked nodes when recursive is true.
	/// </summary>
	protected Encounter SpawnEncounter( EncounterType encounter, SpawnGraph.Node node, bool recursive )
	{
		Encounter encounterInstance = null;
		if( node.encounter == null )
		{
			encounterInstance = encounter.Spawn( node.room );
			if( encounterInstance != null )
			{
				node.encounter = encounter;
				return encounterInstance;
			}
		}

		if( recursive )
		{
			foreach( var link in node.links )
			{
				encounterInstance = SpawnEncounter( encounter, link.node, true );
				if( encounterInstance != null )
				{
					return encounterInstance;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Visits every node reachable through links and gives each free node with spawn points one
	/// encounter from the deck.
	/// </summary>
	private void PopulateEncounterDeckSpawns( SpawnGraph.Node node )
	{
		// Populate the nodes with the remaining encounters
		if( node.encounter == null && node.room.SpawnPoints.Count > 0 )
		{
			foreach( EncounterType encounter in m_stew.encounterDeck )
			{
				// Because the search is recursive, the encounter may be placed in a node below
				// this one instead of this node itself.
				var result = SpawnEncounter( encounter, node, true );
				if( result != null )
				{
					// The placed encounter moves to the end of the deck, so the following nodes
					// try other encounters first; the loop ends right after this change.
					m_stew.encounterDeck.Remove( encounter );
					m_stew.encounterDeck.Add( encounter );
					encounterInstances.Add( result );
					break;
				}
			}
		}

		foreach( var link in node.links )
		{
			PopulateEncounterDeckSpawns( link.node );
		}
	}

	public void OnEncounterInstanceComplete( Encounter encouter )
	{
		Env.Logger.LogInfo( "Encounter has been completed" );
	}

	private void SetQuestRewards( CharacterData a_characterData )
	{
		m_goldReward = questType.goldReward;
		// Rewards must fall within the character's level range and match an item category the
		// character's class can use; if none do, any reward at or below the character's level is
		// accepted.
		IEnumerable<EntityRef<ItemTemplateType>> itemRewardsAvailable = questType.itemRewardVariations.Where( i => IsInRewardLevelRange( i.entity.itemType.level, a_characterData.level ) && a_characterData.characterClass.entity.items.Any(ci => ci.itemCategory == i.entity.itemType.itemCategory) );

		if( itemRewardsAvailable.Count() == 0 )
		{
			itemRewardsAvailable = questType.itemRewardVariations.Where( i => i.entity.itemType.level <= a_characterData.level );
		}

		if( itemRewardsAvailable.Count() > 0 )
		{
			itemRewardsAvailable = itemRewardsAvailable.OrderBy( i => i.entity.itemType.level );
			// Only the highest-level rewards remain candidates, and one of them is picked at
			// random and built.
			int maxLevelRewardAvail = itemRewardsAvailable.LastOrDefault().entity.itemType.level;
			m_itemReward = itemRewardsAvailable.Where( i => i.entity.itemType.level == maxLevelRewardAvail ).Random().entity.BuildItem();
		}

		// When no reward qualifies, both the reward and the container stay null.
		m_itemRewardContainer = m_itemReward;
	}

	private bool IsInRewardLevelRange( int a_itemLevel, int a_characterLevel )
	{
		var budget = GetBudget( a_characterLevel );
		// Uses the first-playthrough bounds; for example level 10 with minus 2 and plus 1 accepts
		// item levels from 8 to 11.
		return a_itemLevel >= ( a_characterLevel - budget.levelMinus ) && a_itemLevel <= ( a_characterLevel + budget.levelPlus );
	}

	protected Actor SpawnNPC( ActorType actorType, string actorName )
	{
		var spawns = FindObjectsOfType( typeof( NPCSpawnPoint ) ) as NPCSpawnPoint[];
		if( spawns.Length > 0 )
		{
			// Spawn points are matched by GameObject name, case-insensitively, and one match is
			// chosen at random; with no match the result is null.
			List<NPCSpawnPoint> validSpawns =
				( from s in spawns
				 where string.Equals( s.name, actorName, System.StringComparison.OrdinalIgnoreCase )
				 select s ).ToList();

			if( validSpawns.Count > 0 )
			{
				NPCSpawnPoint validSpawn = validSpawns[ UnityEngine.Random.Range( 0, validSpawns.Count ) ];
				return validSpawn.SpawnActor( actorType );
			}
		}

		return null;
	}

	protected void AdvanceIntroNPCDialog()
	{
		if( questType.dialog.Count > 0 && mIntroNPCDialogPos < questType.dialog.Count )
		{
			// Shows the current line and advances the position, so each interaction shows the next
			// line.
			string dialogText = Service.GetLocalisedString( questType.dialog[ mIntroNPCDialogPos++ ] );
			DialogManager.Instance.SpawnDialogue( dialogText, 
												  NPCDialogTime, 
												  DialogueData.DisplayPriority.High, 
												  questType.introNPCPortrait );
		}

		// If the intro npc is going to run out of dialog, disable its interactable (so that the player can't rerun the dialog)
		if( mIntroNPCDialogPos == questType.dialog.Count )
		{
			m_introNPC.GetComponent<NPCInteractable>().DisableInteraction =  true;
		}
	}

	protected void AdvanceOutroNPCDialog()
	{
		if( questType.outroDialog.Count > 0 && mOutroNPCDialogPos < questType.outroDialog.Count )
		{
			string dialogText = Service.GetLocalisedString( questType.outroDialog[ mOutroNPCDialogPos++ ] );
			// Without an outro portrait, the active character's class icon is shown.
			var icon = ( IconType )( questType.outroNPCPortrait != null ? questType.outroNPCPortrait : Service.Data.GameState.Profile.activeCharacter.characterClass.entity.icon );
			DialogManager.Instance.SpawnDialogue( dialogText, 
												  NPCDialogTime, 
												  DialogueData.DisplayPriority.High, 
												  icon );
		}

		// If the outro npc is going to run out of dialog, disable its interactable (so that the player can't rerun the dialog)
		if( m_outroNPC != null && mOutroNPCDialogPos == questType.outroDialog.Count )
		{
			m_outroNPC.GetComponent<NPCInteractable>().DisableInteraction = true;
		}
	}

	public bool CanFinishQuest()
	{
		// Finishing is blocked while any enabled enemy within the quest's check distance is
		// targeting the player.
		var targetables = Player.Instance.Targetable.EnumerateWithinRadius( questType.enemyDistanceCheck, TeamType.Enemy );
		foreach( var targetable in targetables )
		{
			if( targetable.enabled && targetable.Actor.CurrentTarget == Player.Instance.Targetable )
			{
				return false;
			}
		}

		return true;
	}

	private void interactable_OnIntroInteractableEvent( Interactable interactable )
	{
		AdvanceIntroNPCDialog();
	}

	private void interactable_OnOutroInteractableEvent( Interactable interactable )
	{
		// The outro dialog advances only when no nearby enemy is targeting the player.
		if( CanFinishQuest() )
		{
			AdvanceOutroNPCDialog();
		}
	}

	/// <summary>
	/// Given we have a complete condition, that's we will exec complete specific events. Note that this will happen prior to the complete interaction being triggered.
	/// </summary>
	public void CompleteQuest()
	{
		OnQuestComplete();

		// Without a spawned outro NPC, the next outro line is shown straight away, since no
		// interaction can trigger it.
		if( m_outroNPC == null )
		{
			AdvanceOutroNPCDialog();
		}
	}
}
