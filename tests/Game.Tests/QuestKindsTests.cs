/*
 * Plays each quest kind of the data set as a real session. Play boots the game, registers the map
 * scene, registers every actor model, creates a level 1 warrior and loads the quest through
 * MapsMenuQuestLoader, running frames until GameState_Play. From then on, every progress string is
 * recorded in m_progress through Quest.OnQuestProgress, so each test can compare the exact
 * sequence. The hunt, protect, survival and arena lists stop one short of the total, while the
 * shrine and treasure lists reach it. Each goal is met by moving the player and killing or using
 * objects. Completed then presses continue on the results and checks the return to the title, the
 * load state and the hero's rewards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Quests;
using MelviNex.GameState.Entities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Each kind of quest of the data set, started from the maps menu into map_dungeon (host/MapScene.cs),
	// its goal met in the map, and the quest round of QuestTests after it: the results, the loader, the title and the
	// saved profile.
	public class QuestKindsTests : System.IDisposable
	{
		/// <summary>
		/// One list per test, since xUnit builds a new instance for each test.
		/// </summary>
		List<string> m_progress = new List<string>();
		/// <summary>
		/// Kept from the moment the map starts, so completion can still be checked after the return
		/// to the title.
		/// </summary>
		QuestData m_quest;

		// A new warrior (level 1) and the quest started from the maps menu, until the map plays; the type may be changed first.
		void Play(string questId, System.Action<QuestType> change = null)
		{
			Boot.Start();
			MapScene.Register();
			// Every actor type's model, and the warrior's, is registered through Arena.Model
			// before the map loads.
			foreach (var actor in Env.DataSet.GetSet<ActorType>())
				Arena.Model(actor.model);
			Arena.Model("model_warrior");
			Program.Wire(Resources.Load<GameObject>("warrior_default").GetComponent<ActorSkin>(), 0);
			var hero = Service.Data.CharacterManager.CreateAndAddToProfile(Env.DataSet.Get<ClassType>("warrior"), Difficulty.NORMAL);
			Service.Data.CharacterManager.SetActive(hero);
			var type = Env.DataSet.Get<QuestType>(questId);
			// The change alters the QuestType taken from the data set, before QuestData is built
			// from it.
			if (change != null)
				change(type);
			// Switched on only after the setup, just before loading starts.
			Engine.RethrowExceptions = true;
			Program.Add<MapsMenuQuestLoader>("MapsMenuQuestLoader").LoadQuest(new QuestData(type));
			// Allows up to 900 frames for the load, and fails with a message if the play state
			// does not begin.
			Assert.True(Engine.RunUntil(() => GameManager.Instance != null && GameManager.Instance.ActiveGameState is GameState_Play, 900), "the map did not start");
			// Subscribed only once the map is playing, so progress raised earlier would not be
			// recorded.
			Quest.Instance.OnQuestProgress += () => m_progress.Add(Quest.Instance.ProgressString);
			m_quest = QuestGenerator.Instance.questData;
		}

		public void Dispose()
		{
			Engine.RethrowExceptions = false;
		}

		static bool Playing
		{
			get { return GameManager.Instance.ActiveGameState is GameState_Play; }
		}

		static void Kill(Component target)
		{
			// 100000 damage, credited to the player's targetable.
			target.GetComponent<Destroyable>().TakeDamage(Player.Instance.Targetable, 100000, null, false, false);
		}

		// The player steps into each encounter's room and kills what spawns there, wave after wave, until none is left.
		static void Clear(IEnumerable<Encounter> encounters)
		{
			// Copied to a list first, so the set being walked does not change while actors die.
			foreach (var encounter in encounters.ToList())
			{
				// Moving the player into the encounter's spawn room brings on its waves.
				Player.Instance.transform.position = encounter.SpawnRoom.transform.position;
				// Each round waits up to 60 frames for living actors and kills all of them; the
				// loop ends when a wait passes with none alive, meaning the last wave is gone.
				while (Engine.RunUntil(() => encounter.AliveActors.Any(), 60))
					foreach (var actor in encounter.AliveActors.ToArray())
						Kill(actor);
			}
		}

		// The player walks up to the target and uses it (the "interact" state, whose clip event interacts).
		static void Use(GameObject target)
		{
			// The player is placed 3 units to the side of the target, and one frame lets the move
			// take effect.
			Player.Instance.transform.position = target.transform.position + new Vector3(3, 0, 0);
			Engine.RunFrames(1);
			var interactable = target.GetComponent<Interactable>();
			bool used = false;
			Interactable.OnInteractedDelegate handler = i => used = true;
			interactable.OnInteractableEvent += handler;
			// Targeting starts the approach and the interact state; the flag set by the
			// interactable's event shows that the interaction happened.
			Player.Instance.SetTarget(target.GetComponent<Core.Data.Entities.Targetable>());
			Assert.True(Engine.RunUntil(() => used, 300), "the player did not interact with " + target.name);
			interactable.OnInteractableEvent -= handler;
			// Waits for the player to return to idle, so the next Use starts from rest.
			Assert.True(Engine.RunUntil(() => Player.Instance.IsIdle(), 60));
		}

		static T Get<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		// The quest ended complete: the results, their continue button, the title; the loader's state, the quest's
		// completion and the saved profile.
		void Completed(string questId)
		{
			var post = Assert.IsType<GameState_Post>(GameManager.Instance.ActiveGameState);
			var button = Get<UIButton>(post, "m_continueButton");
			// The tap is sent with the button's own whenToInvoke event, so the button fires on it.
			button.OnInput(new POINTER_INFO { evt = button.whenToInvoke });
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "title" && Program.TitleStarted(), 900), "the title did not come back");
			Assert.Equal(LoadManager.State.Complete, LoadManager.CurrentState);
			Assert.True(m_quest.isComplete);
			// Boots again from the engine root after the return, before the hero is read from the
			// profile.
			Boot.Start(Engine.Root);
			var hero = Service.Data.GameState.Profile.activeCharacter;
			// A level 1 warrior ends with 1 xp and at least the quest type's gold reward.
			Assert.Equal(1, hero.xp);
			Assert.True(hero.gold >= Env.DataSet.Get<QuestType>(questId).goldReward);
		}

		// A new hero's hunt: the map's encounters are all of the hunted category, each of their actors a kill to make.
		[Theory]
		[InlineData("quest_hunt_goblins", "Goblins")]
		[InlineData("quest_hunt_undead", "Undead")]
		public void AHuntIsCompletedByKillingTheQuestCategoriesOfTheMapsEncountersCountingEachKill(string questId, string category)
		{
			Play(questId);
			var encounters = EncounterManager.Instance.Encounters.ToList();
			// The total is every actor of every encounter; for example, 3 encounters of 2 actors
			// give 6 kills, recorded as 1/6 to 5/6.
			int kills = encounters.Sum(e => e.EncounterType.actors.Count);
			Clear(encounters);
			Assert.Equal(Enumerable.Range(1, kills - 1).Select(n => category + " slain: " + n + "/" + kills), m_progress);
			Completed(questId);
		}

		[Fact]
		public void FindingTheNPCCompletesWhenThePlayerTalksToIt()
		{
			Play("quest_find_scout");
			Use(Get<Actor>(Quest.Instance, "m_npc").gameObject);
			Assert.Equal("You found me! Thank you.", Get<SpriteText>(DialogManager.Instance, "m_text").Text);
			Completed("quest_find_scout");
		}

		[Fact]
		public void FindingTheTreasureCompletesWhenTheChestsHoldingItAreBroken()
		{
			Play("quest_find_treasure");
			// The two chests are found by name, and both must hold a quest item.
			var chests = new[] { "treasure_chest_1", "treasure_chest_2" }.Select(n => GameObject.Find(n).GetComponent<Lootable>()).ToList();
			Assert.All(chests, c => Assert.True(c.QuestItem));
			Kill(chests[0]);
			Assert.Equal(new[] { "Treasure found: 1/2" }, m_progress);
			// The first chest alone does not end the quest.
			Assert.True(Playing);
			Kill(chests[1]);
			Completed("quest_find_treasure");
		}

		[Fact]
		public void VisitingTheShrinesInOrderCompletesTheVisit()
		{
			Play("quest_visit_shrines");
			foreach (var shrine in new[] { "shrine_1", "shrine_2", "shrine_3" })
			{
				Assert.True(Playing);
				Use(GameObject.Find(shrine));
			}
			Assert.Equal(new[] { "Shrines visited: 1/3", "Shrines visited: 2/3", "Shrines visited: 3/3" }, m_progress);
			Completed("quest_visit_shrines");
		}

		[Fact]
		public void AShrineVisitedOutOfOrderCountsNothingAndCanBeVisitedAgainInTurn()
		{
			Play("quest_visit_shrines");
			var shrines = new[] { "shrine_1", "shrine_2", "shrine_3" }.Select(n => GameObject.Find(n).GetComponent<Interactable>()).ToArray();
			// Sequence: 3 and then 2 count nothing; 1 counts as 1/3; a repeat of 3 and of 1 adds
			// nothing; then 2 and 3 in turn finish the quest.
			shrines[2].Interact();
			shrines[1].Interact();
			Assert.Empty(m_progress);
			shrines[0].Interact();
			shrines[2].Interact();
			shrines[0].Interact();
			Assert.Equal(new[] { "Shrines visited: 1/3" }, m_progress);
			shrines[1].Interact();
			Assert.True(Playing);
			shrines[2].Interact();
			Completed("quest_visit_shrines");
		}

		[Fact]
		public void ProtectingTheRelicCompletesWhenAllItsAttackersDie()
		{
			Play("quest_protect_relic");
			var relic = GameObject.Find("relic");
			// The relic starts with 300 health.
			Assert.Equal(300f, relic.GetComponent<Destroyable>().health);
			// Only the encounters whose id starts with enc_protect are cleared; they hold 6
			// attackers, recorded as 1/6 to 5/6.
			Clear(EncounterManager.Instance.Encounters.Where(e => e.EncounterType.entityId.StartsWith("enc_protect")));
			Assert.Equal(Enumerable.Range(1, 5).Select(n => "Attackers slain: " + n + "/6"), m_progress);
			Assert.False(relic.GetComponent<Destroyable>().IsDead);
			Completed("quest_protect_relic");
		}

		[Fact]
		public void TheRelicBrokenByItsAttackersFailsTheQuestAndNothingIsKept()
		{
			Play("quest_protect_relic");
			var hero = Service.Data.GameState.Profile.activeCharacter;
			var relic = GameObject.Find("relic").GetComponent<Destroyable>();
			// With the relic at 1 health and the player in god mode, only the relic can fall.
			relic.health = 1;
			Player.Instance.Destroyable.godMode = true;
			// The attackers of the entrance go for the relic, not for the player beside them.
			Assert.True(Engine.RunUntil(() => relic.IsDead, 900), "the attackers did not break the relic");
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "title" && Program.TitleStarted(), 900), "the title did not come back");
			Assert.Equal(LoadManager.State.Fail, LoadManager.CurrentState);
			Assert.False(m_quest.isComplete);
			// A failed quest keeps neither xp nor gold.
			Assert.Equal(0, hero.xp);
			Assert.Equal(0, hero.gold);
		}

		[Fact]
		public void SurvivalIsCompletedByKillingEveryWaveOfItsEncounter()
		{
			Play("quest_survive");
			var encounter = EncounterManager.Instance.Encounters.Single(e => e.EncounterType.entityId == "enc_survival_1");
			Clear(new[] { encounter });
			// The survival encounter's waves total 6 enemies.
			Assert.Equal(Enumerable.Range(1, 5).Select(n => "Enemies slain: " + n + "/6"), m_progress);
			Completed("quest_survive");
		}

		[Fact]
		public void TheArenaIsCompletedByKillingItsEncounterOfTheHerosLevel()
		{
			Play("quest_arena");
			var encounter = EncounterManager.Instance.Encounters.Single(e => e.EncounterType.entityId.StartsWith("enc_arena"));
			// For a level 1 hero the chosen arena encounter is enc_arena_1, with 3 foes.
			Assert.Equal("enc_arena_1", encounter.EncounterType.entityId);
			Clear(new[] { encounter });
			Assert.Equal(new[] { "Foes slain: 1/3", "Foes slain: 2/3" }, m_progress);
			Completed("quest_arena");
		}

		[Fact]
		public void TheBossQuestIsCompletedWhenTheBossEncounterInTheBossRoomIsDefeated()
		{
			Play("quest_boss_goblin_king");
			var encounter = EncounterManager.Instance.Encounters.Single(e => e.EncounterType.entityId.StartsWith("enc_boss"));
			Assert.Equal("boss_room", encounter.SpawnRoom.SpawnRoomName);
			Player.Instance.transform.position = encounter.SpawnRoom.transform.position;
			Assert.True(Engine.RunUntil(() => encounter.AliveActors.Any(a => a.ActorType.entityId == "goblin_king"), 60));
			// Killing the king alone leaves the quest playing; the rest of the encounter must be
			// cleared as well.
			Kill(encounter.AliveActors.First(a => a.ActorType.entityId == "goblin_king"));
			Assert.True(Playing);
			Clear(new[] { encounter });
			Completed("quest_boss_goblin_king");
		}

		[Fact]
		public void MoreTreasuresThanChestsCompleteWhenEveryPlacedTreasureIsFound()
		{
			// A third treasure is added to the type, but only two chests become quest items, and
			// the progress total stays at 2.
			Play("quest_find_treasure", type => ((FindTreasureQuestType)type).treasures.Add(new FindTreasureQuestType.Treasure { treasureName = "treasure_chest_3" }));
			var chests = Object.FindObjectsOfType(typeof(Lootable)).Cast<Lootable>().Where(l => l.QuestItem).ToList();
			Assert.Equal(2, chests.Count);
			Kill(chests[0]);
			Kill(chests[1]);
			Assert.Equal(new[] { "Treasure found: 1/2", "Treasure found: 2/2" }, m_progress);
			Completed("quest_find_treasure");
		}
	}
}
