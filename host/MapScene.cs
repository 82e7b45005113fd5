/*
 * Builds two scenes for the engine's scene table: a loader holding the load manager and the
 * conversation, and a dungeon map of four linked rooms with its managers, camera, game states,
 * spawn points, quest goals and chests. Register must run before any scene is built, because it
 * names the layers that the dungeon builder looks up by name. Program.Set fills private fields
 * before Program.Wire, which leaves non-null fields alone and fills the rest. Room, Link, Chest
 * and Place parent each new object under a room, so their offsets are local to that room.
 */
using System.Collections.Generic;
using Core.Data.Entities;
using MelviNex.DataEntities;
using UnityEngine;

/// <summary>
/// The quest scenes as the engine would load them, without art: the "loader" scene, and the data
/// set's map "map_dungeon" with the plain objects the code looks up there (spawn points, rooms,
/// NPC spawn points, named goals, the GameManager with its states and camera, the singletons).
/// </summary>
public static class MapScene
{
	// The project's layers, as its tag manager names them: actors, one per team, and the ground.
	static readonly string[] s_layers = { "Actor", "Player", "Enemy", "Neutral", "Ground" };

	public static void Register()
	{
		// Names user layers from index 8 on, so Actor is 8, Player 9, Enemy 10, Neutral 11 and
		// Ground 12; Targetable and the dungeon builder resolve these layers by name.
		for (int i = 0; i < s_layers.Length; i++)
			Engine.LayerNames[8 + i] = s_layers[i];
		Engine.RegisterScene("loader", BuildLoader);
		Engine.RegisterScene("map_dungeon", BuildDungeon);
	}

	static void BuildLoader()
	{
		Program.Wire(Program.Add<LoadManager>("LoadManager"));
		Program.Wire(Program.Add<Conversation>("Conversation"));
	}

	static void BuildDungeon()
	{
		Program.Add<UIManager>("UIManager");
		var input = Program.Wire(Program.Add<InputManager>("InputManager"));
		// Wire skips any field whose name contains "prefab", so the indicator prefabs are loaded
		// and set by hand.
		input.moveIndicatorPrefab = Resources.Load<GameObject>("MoveIndicator");
		input.lookIndicatorPrefab = Resources.Load<GameObject>("LookIndicator");
		input.attackIndicatorPrefab = Resources.Load<GameObject>("AttackIndicator");
		input.targetEnemyIndicatorPrefab = Resources.Load<GameObject>("TargetEnemyIndicator");
		// With Ground on layer 12, this mask is 1 << 12, or 4096.
		input.groundLayerMask = 1 << LayerMask.NameToLayer("Ground");
		// Targeting accepts whichever of the Player, Enemy and Neutral layers TeamType.All covers
		// in TeamMaskToLayerMask.
		input.targetableLayerMasks = new LayerMask[] { Targetable.TeamMaskToLayerMask(TeamType.All) };
		var ground = Program.Add<BoxCollider>("Ground");
		// A 200 by 200 slab, one unit thick and centred half a unit down, so its top lies at y =
		// 0, the height of every room and placed point.
		ground.size = new Vector3(200, 1, 200);
		ground.center = new Vector3(0, -0.5f, 0);
		ground.gameObject.layer = LayerMask.NameToLayer("Ground");
		var floatingText = Resources.Load<FloatingText>("FloatingText");
		Program.Set(floatingText, "m_spriteText", floatingText.GetComponent<SpriteText>());
		var texts = Program.Add<FloatingTextManager>("FloatingTextManager");
		Program.Set(texts, "m_floatingTextPrefab", floatingText);
		var configs = new List<FloatingText.Configuration>();
		// Adds one default configuration per FloatingText.Category value, so every category has an
		// entry.
		foreach (FloatingText.Category category in System.Enum.GetValues(typeof(FloatingText.Category)))
			configs.Add(new FloatingText.Configuration { category = category });
		Program.Set(texts, "m_floatingTextConfig", configs.ToArray());
		Program.Add<PoolManager>("PoolManager");
		Program.Add<EncounterManager>("EncounterManager");
		var loot = Program.Add<LootManager>("LootManager");
		Program.Set(loot, "m_lootItemPrefab", Resources.Load<LootItem>("LootItem"));
		Program.Set(loot, "m_lootPotionPrefab", Resources.Load<LootPotion>("LootPotion"));
		Program.Wire(Program.Add<DialogManager>("DialogManager"));

		var camera = Program.Add<Camera>("Main Camera");
		camera.tag = "MainCamera";
		// Looks down at 60 degrees from 8 to 12 units away, after a pull back from 2 units above.
		var follow = camera.gameObject.AddComponent<PlayerCamera>();
		Program.Set(follow, "m_pitch", 60f);
		Program.Set(follow, "m_minDistance", 8f);
		Program.Set(follow, "m_maxDistance", 12f);
		Program.Set(follow, "m_listenerDistance", 4f);
		Program.Set(follow, "m_pullbackPitch", 85f);
		Program.Set(follow, "m_pullbackDistance", 2f);
		Program.Set(follow, "m_pullbackSpeed", 5f);
		var manager = Program.Add<GameManager>("GameManager");
		manager.playerCamera = camera;
		var play = Program.Add<GameState_Play>("GameState_Play");
		var post = Program.Wire(Program.Add<GameState_Post>("GameState_Post"));
		play.transform.parent = manager.transform;
		Program.Wire(Program.Add<TargetStatus>("TargetStatus")).transform.parent = play.transform;
		post.transform.parent = manager.transform;
		// These are set before Wire, which leaves non-null fields alone, so the states and the
		// initial state survive wiring.
		Program.Set(manager, "m_gameStates", new GameState[] { play, post });
		Program.Set(manager, "m_initialGameState", play);
		Program.Wire(manager);

		// Rooms sit 30 units apart along x, and since each is 20 wide, each leaves a 10-unit gap
		// to the next. Only the boss room gets a spawn room name.
		var entrance = Room("entrance", new Vector3(0, 0, 0), "", ActorRole.Melee, ActorRole.Melee, ActorRole.Ranged);
		var hall = Room("hall", new Vector3(30, 0, 0), "", ActorRole.Melee, ActorRole.Melee, ActorRole.Melee, ActorRole.Ranged, ActorRole.Ranged);
		var crypt = Room("crypt", new Vector3(60, 0, 0), "", ActorRole.Melee, ActorRole.Melee, ActorRole.Melee, ActorRole.Ranged, ActorRole.Ranged);
		var boss = Room("boss_room", new Vector3(90, 0, 0), "boss_room", ActorRole.Boss, ActorRole.Melee, ActorRole.Melee, ActorRole.Ranged);
		Link(entrance, hall);
		Link(hall, crypt);
		Link(crypt, boss);

		var spawn = Place<PlayerSpawnPoint>("PlayerSpawnPoint", entrance, new Vector3(-5, 0, 0));
		Program.Set(spawn, "m_spawnPointName", "PlayerSpawnPoint");
		Place<NPCSpawnPoint>("npc_intro", entrance, new Vector3(-3, 0, 3));
		Place<NPCSpawnPoint>("npc_outro", entrance, new Vector3(-3, 0, -3));
		Place<NPCSpawnPoint>("npc_scout", crypt, new Vector3(0, 0, 5));
		Place<ProtectionQuestTarget>("relic", entrance, new Vector3(0, 0, 5)).protectTargetName = "relic";
		Place<VisitLocationQuestGoal>("shrine_1", hall, new Vector3(0, 0, 5)).goalName = "shrine_1";
		Place<VisitLocationQuestGoal>("shrine_2", crypt, new Vector3(0, 0, -5)).goalName = "shrine_2";
		Place<VisitLocationQuestGoal>("shrine_3", boss, new Vector3(0, 0, 5)).goalName = "shrine_3";
		Chest("treasure_chest_1", hall);
		Chest("treasure_chest_2", crypt);
	}

	// A 20 x 20 room centred on its position, with encounter spawn points of the given roles.
	static SpawnRoom Room(string name, Vector3 position, string roomName, params ActorRole[] roles)
	{
		var room = Program.Add<SpawnRoom>(name);
		room.transform.position = position;
		room.BoundsCenter = Vector3.zero;
		room.BoundsSize = new Vector3(20, 10, 20);
		Program.Set(room, "m_spawnRoomName", roomName);
		// Link finds this SnapObject with GetComponent and makes it the owner of the room's snap
		// nodes.
		room.gameObject.AddComponent<SnapObject>();
		for (int i = 0; i < roles.Length; i++)
		{
			// Points step 4 units from x = -8, so five roles give -8, -4, 0, 4 and 8, all within
			// the room's half width of 10.
			var point = Place<EncounterSpawnPoint>("spawn_" + i, room, new Vector3(4 * i - 8, 0, 0));
			point.spawnRole = roles[i];
			point.room = room;
			room.SpawnPoints.Add(point);
		}
		return room;
	}

	// Joins two rooms with a pair of linked building snap nodes.
	static void Link(SpawnRoom a, SpawnRoom b)
	{
		// Each node sits at half the offset to the other room, so both land on the midpoint:
		// entrance and hall give local x 15 and -15, which is world x 15 for both.
		var nodeA = Place<SnapNode>("snap_" + b.name, a, (b.transform.position - a.transform.position) * 0.5f);
		var nodeB = Place<SnapNode>("snap_" + a.name, b, (a.transform.position - b.transform.position) * 0.5f);
		nodeA.owner = a.GetComponent<SnapObject>();
		nodeB.owner = b.GetComponent<SnapObject>();
		nodeA.links.Add(nodeB);
		nodeB.links.Add(nodeA);
		nodeA.owner.nodes.Add(nodeA);
		nodeB.owner.nodes.Add(nodeB);
	}

	static void Chest(string name, SpawnRoom room)
	{
		var chest = Place<Lootable>(name, room, new Vector3(6, 0, 6));
		chest.itemWeight = chest.goldWeight = 1f;
		// A Neutral Targetable lets the player attack the chest, since CanAttack accepts any other
		// team that has a living Destroyable.
		var targetable = chest.gameObject.AddComponent<Targetable>();
		targetable.team = TeamType.Neutral;
		targetable.radius = targetable.height = 1f;
		targetable.aimOffset = new Vector3(0, 0.5f, 0);
		var destroyable = chest.gameObject.AddComponent<Destroyable>();
		destroyable.maxHealth = 10f;
		destroyable.health = 10f;
		destroyable.destroyDelay = 0f;
		room.Lootables.Add(chest);
	}

	static T Place<T>(string name, SpawnRoom room, Vector3 offset) where T : Component
	{
		var component = Program.Add<T>(name);
		// Parenting comes first so that the offset set next is relative to the room. In the other
		// order, the offset would be a world position, and it would be kept on parenting.
		component.transform.parent = room.transform;
		component.transform.localPosition = offset;
		return component;
	}
}
