/*
 * Checks map play in the two rooms BuildMap makes, or in the hunt quest's map for the chest test.
 * BuildMap adds the arena and the map singletons, joins a start room to an encounter room through
 * a pair of snap nodes, places spawn points for the given roles and a chest, and then turns on
 * exception rethrowing, which Dispose turns off. Tests spawn encounters into m_room, move the
 * player with Arena.Tap, and kill with a 10000-damage hit from the player. The loot tests read
 * m_chest's gold and items, and the stash test builds the pause screen's stock menu by hand.
 */
using System.Linq;
using Core;
using Core.Data.Entities;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Encounters;
using MelviNex.GameState.Entities;
using MelviNex.Services.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The world of a map: encounters spawning and fighting, NPC dialogue, loot and potions, in two plain rooms
	// built as the map scene holds them (a start room with the player, an encounter room 30 units along x).
	public class WorldTests : System.IDisposable
	{
		/// <summary>
		/// The encounter room into which tests spawn encounters.
		/// </summary>
		SpawnRoom m_room;
		/// <summary>
		/// The chest in the start room, read and changed by the loot tests.
		/// </summary>
		Lootable m_chest;

		// The arena (player at the origin), with the map's singletons, a start room around it holding a chest and the
		// intro NPC's spawn point, and an encounter room 30 units along x with spawn points of the given roles.
		void BuildMap(params ActorRole[] roles)
		{
			Arena.Build();
			Program.Add<EncounterManager>("EncounterManager");
			var loot = Program.Add<LootManager>("LootManager");
			// Prefabs for dropped items and potions.
			Program.Set(loot, "m_lootItemPrefab", Resources.Load<LootItem>("LootItem"));
			Program.Set(loot, "m_lootPotionPrefab", Resources.Load<LootPotion>("LootPotion"));
			// With a zero potion chance a broken chest drops no potion, unless a test raises the
			// chance to 1.
			Program.Set(loot, "m_healthPotionChance", 0.0f);
			var dialog = Program.Wire(Program.Add<DialogManager>("DialogManager"));
			// A SpriteRoot and MeshRenderer go on the dialog's icon object, as ItemPrefab does for
			// item icons.
			dialog.GetComponentInChildren<Icon>().gameObject.AddComponent<SpriteRoot>().gameObject.AddComponent<MeshRenderer>();
			var start = Room("StartRoom", Vector3.zero);
			m_room = Room("EncounterRoom", new Vector3(30, 0, 0));
			// The rooms' nodes meet at x = 15, between the room origins at 0 and 30.
			Link(start, m_room, new Vector3(15, 0, 0));
			foreach (var role in roles)
			{
				var point = Program.Add<EncounterSpawnPoint>("EncounterSpawnPoint");
				// Points line up 2 units apart in x, 2 along z, so the third lands at (34, 0, 2).
				point.transform.position = m_room.transform.position + new Vector3(m_room.SpawnPoints.Count * 2, 0, 2);
				point.spawnRole = role;
				point.room = m_room;
				m_room.SpawnPoints.Add(point);
			}
			// The intro NPC's point sits 6 units to the player's left.
			Program.Add<NPCSpawnPoint>("npc_intro").transform.position = new Vector3(-6, 0, 0);
			m_chest = Program.Add<Lootable>("chest");
			m_chest.transform.parent = start.transform;
			m_chest.transform.localPosition = new Vector3(6, 0, 6);
			// Item and gold weights of 1 set the chest's loot share, and 10 health lets one kill
			// break it.
			m_chest.itemWeight = m_chest.goldWeight = 1;
			m_chest.gameObject.AddComponent<Targetable>();
			var destroyable = m_chest.gameObject.AddComponent<Destroyable>();
			destroyable.maxHealth = destroyable.health = 10;
			start.Lootables.Add(m_chest);
			// Rethrowing starts here, and two frames let the new components start.
			Engine.RethrowExceptions = true;
			Engine.RunFrames(2);
		}

		public void Dispose()
		{
			Engine.RethrowExceptions = false;
		}

		static SpawnRoom Room(string name, Vector3 position)
		{
			var room = Program.Wire(Program.Add<SpawnRoom>(name));
			room.transform.position = position;
			// The rooms' bounds are a 20 × 10 × 20 box.
			room.BoundsSize = new Vector3(20, 10, 20);
			room.gameObject.AddComponent<SnapObject>();
			return room;
		}

		static void Link(SpawnRoom a, SpawnRoom b, Vector3 position)
		{
			var nodeA = Program.Add<SnapNode>("SnapNode");
			var nodeB = Program.Add<SnapNode>("SnapNode");
			// Both nodes sit at one point, each linked to the other and listed by its own room's
			// SnapObject, which joins the two rooms.
			nodeA.transform.position = nodeB.transform.position = position;
			nodeA.owner = a.GetComponent<SnapObject>();
			nodeB.owner = b.GetComponent<SnapObject>();
			nodeA.links.Add(nodeB);
			nodeB.links.Add(nodeA);
			nodeA.owner.nodes.Add(nodeA);
			nodeB.owner.nodes.Add(nodeB);
		}

		Encounter Approach(string encounterId)
		{
			var encounter = Env.DataSet.Get<EncounterType>(encounterId).Spawn(m_room);
			// Five frames with no actors show that the encounter waits for the player; walking to
			// (5, 0, 0) then spawns it.
			Engine.RunFrames(5);
			Assert.Empty(encounter.AliveActors);
			Assert.True(WalkTo(new Vector3(5, 0, 0)));
			Engine.RunFrames(2);
			return encounter;
		}

		static void Kill(Component target)
		{
			// 10000 damage outweighs any health used in these tests.
			target.GetComponent<Destroyable>().TakeDamage(Player.Instance.Targetable, 10000, null, false, false);
		}

		// The player walks to a tapped point.
		static bool WalkTo(Vector3 position)
		{
			Arena.Tap(position);
			// The walk succeeds if the player comes within 0.5 units in at most 300 frames.
			return Engine.RunUntil(() => Vector3.Distance(Player.Instance.transform.position, position) < 0.5f, 300);
		}

		[Fact]
		public void AStaticEncounterSpawnsAsThePlayerNearsItsEnemiesChaseAndAttackAndItCompletesWhenAllDie()
		{
			BuildMap(ActorRole.Melee, ActorRole.Ranged);
			var encounter = Approach("enc_goblins_1b");
			bool completed = false;
			encounter.OnEncounterCompleteEvent += e => completed = true;
			var grunt = encounter.AliveActors.First();
			// One actor spawns per spawn point, melee and ranged.
			Assert.Equal(2, encounter.AliveActors.Count());

			Player.Instance.transform.position = new Vector3(22, 0, 0); // steps to the door, in their sight
			// The grunt's x and the player's health are recorded before the fight.
			float x = grunt.transform.position.x, health = Player.Instance.Destroyable.health;
			// A drop in health shows an attack, and the grunt moving more than 1 unit towards
			// smaller x shows a chase.
			Assert.True(Engine.RunUntil(() => Player.Instance.Destroyable.health < health, 300));
			Assert.True(Engine.RunUntil(() => grunt.transform.position.x < x - 1, 300));
			Assert.Same(Player.Instance.Targetable, grunt.CurrentTarget);

			// ToArray copies the actors since kills change AliveActors, and completion fires only
			// after the last kill.
			foreach (var actor in encounter.AliveActors.ToArray())
			{
				Assert.False(completed);
				Kill(actor);
			}
			Assert.True(completed);
		}

		[Fact]
		public void AWaveEncounterSpawnsItsWavesInTurnAsThePlayerNearsAndCompletesAfterTheLast()
		{
			BuildMap(ActorRole.Melee, ActorRole.Ranged, ActorRole.Melee, ActorRole.Ranged);
			var encounter = Approach("enc_goblins_wave_3");
			bool completed = false;
			encounter.OnEncounterCompleteEvent += e => completed = true;
			int spawned = 0;
			// Each round kills the current wave and gives the next one two frames to spawn; the
			// loop ends when none appears.
			while (encounter.AliveActors.Any())
			{
				spawned += encounter.AliveActors.Count();
				Assert.False(completed);
				foreach (var actor in encounter.AliveActors.ToArray())
					Kill(actor);
				Engine.RunFrames(2);
			}
			// Four actors spawn over all the waves.
			Assert.Equal(4, spawned);
			Assert.True(completed);
		}

		[Fact]
		public void AWaveNeverHasMoreThanWaveMaxAliveAndTheNextWaitsForTheLastToDie()
		{
			BuildMap(ActorRole.Melee, ActorRole.Melee, ActorRole.Melee);
			// Three waves of exactly one grunt each.
			var wave = new WaveEncounterType { waveCount = 3, waveMin = 1, waveMax = 1 };
			wave.actors.Add(Env.DataSet.Get<ActorType>("goblin_grunt"));
			var encounter = wave.Spawn(m_room);
			Player.Instance.transform.position = new Vector3(5, 0, 0);
			Engine.RunFrames(30);
			// One grunt is alive. After it dies the next wave brings exactly one more, never two.
			Assert.Single(encounter.AliveActors);
			Kill(encounter.AliveActors.First());
			Engine.RunFrames(30);
			Assert.Single(encounter.AliveActors);
		}

		[Fact]
		public void AnEncounterWithAnActorThatNoSpawnPointFitsIsNotPlaced()
		{
			BuildMap(ActorRole.Melee, ActorRole.Melee);
			// With only melee points, enc_goblins_1b has an actor no point fits. Spawn returns
			// null and queues nothing anywhere, while enc_goblins_1 is placed.
			Assert.Null(Env.DataSet.Get<EncounterType>("enc_goblins_1b").Spawn(m_room));
			Assert.All(m_room.SpawnPoints, p => Assert.Empty(p.QueuedActors));
			Assert.NotNull(Env.DataSet.Get<EncounterType>("enc_goblins_1").Spawn(m_room));
		}

		[Fact]
		public void TheHealerHealsItsWoundedAlly()
		{
			BuildMap(ActorRole.Melee, ActorRole.Ranged, ActorRole.Ranged);
			var encounter = Approach("enc_goblins_2");
			var grunt = encounter.AliveActors.First(a => a.ActorType.entityId == "goblin_grunt");
			// The healer must bring the wounded grunt above 5 health within 300 frames.
			grunt.Destroyable.health = 5;
			Assert.True(Engine.RunUntil(() => grunt.Destroyable.health > 5, 300));
		}

		[Fact]
		public void TheIntroNPCIsTalkedToAndItsDialogueShown()
		{
			BuildMap(ActorRole.Melee, ActorRole.Melee, ActorRole.Ranged);
			var hero = Service.Data.GameState.Profile.activeCharacter;
			// Generates the hunt quest for the active hero.
			new QuestGenerator(Service.Data.GameState.Profile, hero, null, new QuestData(Env.DataSet.Get<QuestType>("quest_hunt_goblins"))).Generate();
			Object.Destroy(Player.Instance.gameObject);
			Engine.RunFrames(1);
			// The arena's player was destroyed a frame earlier, before the quest's map contents
			// are placed.
			QuestGenerator.Instance.PopulateMap();
			Engine.RunFrames(2);
			var npc = GameObject.Find("npc_elder");
			var text = DialogManager.Instance.GetComponentInChildren<SpriteText>();
			Assert.True(text.IsHidden());

			// Tapping the elder walks to it and opens its dialogue with the QUEST_DIALOG_CAREFUL
			// line.
			Arena.Tap(npc.transform.position);
			Assert.True(Engine.RunUntil(() => !text.IsHidden(), 300));
			Assert.Equal(Service.GetLocalisedString("QUEST_DIALOG_CAREFUL"), text.Text);
		}

		// In map_dungeon (host/MapScene.cs): the tapped chest is attacked until it breaks, its gold goes to the player and its items drop.
		[Fact]
		public void ATappedChestBreaksAndDropsItsShareOfTheQuestsLoot()
		{
			// QuestTests.Hunt gives the player in the hunt quest's map.
			var player = QuestTests.Hunt();
			Engine.RethrowExceptions = true;
			var chest = GameObject.Find("treasure_chest_1").GetComponent<Lootable>();
			int gold = chest.Gold;
			var items = chest.Items.ToList();
			Assert.True(gold > 0);
			Assert.NotEmpty(items);
			// The player stands 4 units from the chest.
			player.transform.position = chest.transform.position + new Vector3(-4, 0, 0);
			Engine.RunFrames(1);

			Arena.Tap(chest.transform.position);
			// !chest uses Unity's null check, which is true once the chest is destroyed.
			Assert.True(Engine.RunUntil(() => !chest, 300), "the chest did not break");
			// All of the chest's gold goes straight into the inventory.
			Assert.Equal(gold, player.Inventory.Gold);
			var loot = (LootItem)Object.FindObjectOfType(typeof(LootItem));
			Assert.Contains(loot.Item, items);
			// Walking onto the drop moves its item into the stash and hides it.
			Assert.True(WalkTo(loot.transform.position));
			Engine.RunFrames(1);
			Assert.Contains(loot.Item, player.Inventory.Stash.GetAll());
			Assert.False(loot.gameObject.activeInHierarchy);
		}

		[Fact]
		public void TheLootBudgetIsSplitByWeightOverChestsAndQueuedActors()
		{
			BuildMap(ActorRole.Melee, ActorRole.Melee, ActorRole.Ranged);
			Env.DataSet.Get<EncounterType>("enc_goblins_1").Spawn(m_room);
			// The chest's gold weight becomes 2, and a second Lootable joins the same room.
			m_chest.goldWeight = 2;
			var empty = m_chest.gameObject.AddComponent<Lootable>();
			m_chest.transform.parent.GetComponent<SpawnRoom>().Lootables.Add(empty);
			var profile = Service.Data.GameState.Profile;
			var stew = new QuestStew(profile, profile.activeCharacter, GameProperties.Instance.quest.lootBudget.budgetByLevel[0]);
			for (int i = 0; i < 10; i++)
				stew.items.Add(Env.DataSet.Get<ItemTemplateType>("tpl_reward_sword_1").BuildItem());
			// The 50-gold budget is split: each of the two grunts gets 12 and the chest 26, the 50
			// − 24 left over. The added Lootable gets nothing, and the chest and grunts share all
			// 10 items.
			LootManager.Instance.PopulateMap(stew);

			var grunts = m_room.SpawnPoints.SelectMany(p => p.QueuedActors).ToList();
			Assert.Equal(50, stew.goldBudget);
			Assert.Equal(26, m_chest.Gold);
			Assert.All(grunts, g => Assert.Equal(12, g.Gold));
			Assert.Equal(10, m_chest.Items.Count + grunts.Sum(g => g.Items.Count));
			Assert.Equal(0, empty.Gold);
			Assert.Empty(empty.Items);
		}

		[Fact]
		public void AHealthPotionHealsWhenPickedUp()
		{
			BuildMap();
			Program.Set(LootManager.Instance, "m_healthPotionChance", 1.0f);
			bool collected = false;
			Player.Instance.OnCollectedHealthPotion += (a, p) => collected = true;
			var health = Player.Instance.Destroyable;
			// Regeneration is off, so only the potion changes health.
			health.SlowRegenRate = health.FastRegenRate = 0;
			health.health = health.maxHealth * 0.5f;
			// At chance 1, breaking the chest drops a potion.
			Kill(m_chest);
			var potion = (LootPotion)Object.FindObjectOfType(typeof(LootPotion));

			Assert.True(WalkTo(potion.transform.position));
			Engine.RunFrames(1);
			// Health ends at 50% of max plus the potion's healthRatio of max.
			Assert.Equal(health.maxHealth * (0.5f + potion.healthRatio), health.health, 2);
			Assert.True(collected);
			Assert.False(potion.gameObject.activeInHierarchy);
		}

		[Fact]
		public void APotionStaysOnTheGroundWhileThePlayerIsAtFullHealth()
		{
			BuildMap();
			Program.Set(LootManager.Instance, "m_healthPotionChance", 1.0f);
			Kill(m_chest);
			var potion = (LootPotion)Object.FindObjectOfType(typeof(LootPotion));
			Assert.True(WalkTo(potion.transform.position));
			// At full health the player stands on the potion and it stays.
			Engine.RunFrames(5);
			Assert.True(potion.gameObject.activeInHierarchy);

			// Once 10 health is lost, the potion is picked up on the next frame.
			Player.Instance.Destroyable.health -= 10;
			Engine.RunFrames(1);
			Assert.False(potion.gameObject.activeInHierarchy);
		}

		// The in-game stash menu of the quest's pause screen, its first item shown in the description with its buttons.
		static StockMenuItem StashMenuDescription()
		{
			var root = new GameObject("StockPanel");
			// The root is inactive so nothing starts before the fields are wired.
			root.SetActive(false);
			var manager = root.AddComponent<StockManager>();
			var menu = new GameObject("stash").AddComponent<StockMenu>();
			menu.transform.parent = root.transform;
			var source = new GameObject("Data").AddComponent<StashStockDataSource>();
			source.transform.parent = menu.transform;
			// The data source reads the in-game stash.
			Program.Set(source, "m_useInGameStash", true);
			var layout = new GameObject("Layout").AddComponent<StashStockLayout>();
			layout.transform.parent = menu.transform;
			Program.Set(layout, "m_itemSize", Vector2.one);
			Program.Set(menu, "m_manager", manager);
			Program.Set(menu, "m_dataSource", source);
			Program.Set(menu, "m_layout", layout);
			Program.Set(menu, "m_itemPrefab", ItemPrefab("StashItem"));
			Program.Set(menu, "m_pagePrefab", Program.Wire(Resources.Load<StockMenuPage>("StashPage")));
			Program.Wire(menu);
			Program.Set(manager, "m_containerObjects", new[] { menu.gameObject });
			Program.Set(manager, "m_selectedMenuObject", menu.gameObject);
			var description = new GameObject("Description");
			description.SetActive(false);
			Program.Set(description.AddComponent<StockDescription>(), "m_itemPrefab", ItemPrefab("DescriptionItem"));
			description.SetActive(true);
			Program.Set(manager, "m_description", description.GetComponent<StockDescription>());
			Program.Wire(new GameObject("Stats").AddComponent<PaperDollStats>()).transform.parent = root.transform;
			root.SetActive(true);
			Engine.RunFrames(2);
			// Reads the description's private m_item, which holds the first stash item.
			return (StockMenuItem)typeof(StockDescription).GetField("m_item", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(description.GetComponent<StockDescription>());
		}

		static StockMenuItem ItemPrefab(string name)
		{
			var item = Resources.Load<StockMenuItem>(name);
			// Each prefab gets a UIButton3D as its button, and its icons get a SpriteRoot and
			// MeshRenderer.
			Program.Set(item, "m_button", item.gameObject.AddComponent<UIButton3D>());
			Program.Wire(item);
			foreach (Icon icon in item.GetComponentsInChildren<Icon>())
				icon.gameObject.AddComponent<SpriteRoot>().gameObject.AddComponent<MeshRenderer>();
			return item;
		}

		[Fact]
		public void AnItemDroppedFromTheStashLiesOnTheGround()
		{
			BuildMap();
			var item = Env.DataSet.Get<ItemTemplateType>("tpl_reward_sword_1").BuildItem();
			// The item is identified before it goes into the stash.
			item.Identify();
			Player.Instance.Inventory.Stash.Add(item);
			var shown = StashMenuDescription();
			Assert.Same(item, shown.Item);

			// Reads the shown item's private drop button.
			var drop = (UIButton)typeof(StockMenuItem).GetField("m_dropButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(shown);
			drop.OnInput(new POINTER_INFO { evt = drop.whenToInvoke });
			// After 30 frames the item has left the stash and lies at the player's position.
			Engine.RunFrames(30);
			Assert.DoesNotContain(item, Player.Instance.Inventory.Stash.GetAll());
			var loot = (LootItem)Object.FindObjectOfType(typeof(LootItem));
			Assert.Same(item, loot.Item);
			Assert.Equal(Player.Instance.transform.position, loot.transform.position);
		}
	}
}
