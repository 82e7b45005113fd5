using System.Reflection;
using Core;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// A quest from the town's start button through the loader and the map (host/MapScene.cs) back to the title.
	// The tests meet the quest's goal directly (Quest.CompleteQuest).
	public class QuestTests
	{
		static CharacterData NewHero()
		{
			Boot.Start();
			MapScene.Register();
			// The art: combat's blank models with their states (Arena.Model), and the hero's skin.
			var model = typeof(Arena).GetMethod("Model", BindingFlags.NonPublic | BindingFlags.Static);
			foreach (var actor in Env.DataSet.GetSet<ActorType>())
				model.Invoke(null, new object[] { actor.model });
			model.Invoke(null, new object[] { "model_warrior" });
			Program.Wire(Resources.Load<GameObject>("warrior_default").GetComponent<ActorSkin>(), 0);
			var hero = Service.Data.CharacterManager.CreateAndAddToProfile(Env.DataSet.Get<ClassType>("warrior"), Difficulty.NORMAL);
			Service.Data.CharacterManager.SetActive(hero);
			return hero;
		}

		static T Get<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		static void Press(AutoSpriteControlBase button)
		{
			button.OnInput(new POINTER_INFO { evt = button.whenToInvoke });
		}

		static void InMap()
		{
			Assert.True(Engine.RunUntil(() => GameManager.Instance != null && GameManager.Instance.ActiveGameState is GameState_Play, 900), "the map did not start");
			Assert.Equal("map_dungeon", Application.loadedLevelName);
		}

		// A new warrior given the abilities, in the map of the hunt started from the maps menu, once the camera has
		// pulled back. For the map's jobs in other tests.
		internal static Player Hunt(params string[] abilities)
		{
			var hero = NewHero();
			foreach (string ability in abilities)
				hero.abilities.Add(ability);
			Program.Add<MapsMenuQuestLoader>("MapsMenuQuestLoader").LoadQuest(new QuestData(Env.DataSet.Get<QuestType>("quest_hunt_goblins")));
			InMap();
			Engine.RunFrames(60);
			return Player.Instance;
		}

		// The town's start-quest button with the hero's summons ready.
		static QuestData PressStartQuest()
		{
			var go = new GameObject("StartQuestButton");
			go.SetActive(false);
			var button = Program.Wire(go.AddComponent<UIStartQuestButton>());
			go.SetActive(true);
			Engine.Step(1f / 30f);
			var control = Get<ControlBase>(button, "m_button");
			control.OnInput(new POINTER_INFO { evt = control.whenToInvoke });
			// The loader plays the intro conversation before it loads the map.
			Engine.Step(1f / 30f);
			Assert.Equal("loader", Application.loadedLevelName);
			Assert.False(Conversation.Instance.IsComplete);
			InMap();
			return QuestGenerator.Instance.questData;
		}

		// The goal met, then the results screen's continue button, the loader and the title.
		static void FinishQuest()
		{
			Quest.Instance.CompleteQuest();
			var post = Assert.IsType<GameState_Post>(GameManager.Instance.ActiveGameState);
			Press(Get<UIButton>(post, "m_continueButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "title" && Program.TitleStarted(), 900), "the title did not come back");
		}

		[Fact]
		public void AQuestRunsFromTheTownThroughTheMapBackToTheTitleWithItsRewards()
		{
			var hero = NewHero();
			int gold = hero.gold, reward;
			string found;
			Engine.RethrowExceptions = true;
			try
			{
				var quest = PressStartQuest();
				Assert.Equal("quest_hunt_goblins", quest.quest.entityId);
				Assert.NotNull(Player.Instance);
				Assert.NotEmpty(EncounterManager.Instance.Encounters);
				// The intro NPC talks through the dialogue box for the NPC dialog time.
				var npc = (Actor)typeof(Quest).GetField("m_introNPC", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Quest.Instance);
				npc.GetComponent<Interactable>().Interact();
				var line = Get<SpriteText>(DialogManager.Instance, "m_text");
				Assert.Equal("Be careful down there.", line.Text);
				Assert.False(line.IsHidden());
				Engine.RunFrames((int)(GameProperties.Instance.quest.npcDialogTime * 30) + 2);
				Assert.True(line.IsHidden());
				// Loot picked up on the way.
				ItemData item = Service.Data.ItemFactory.BuildItem(Env.DataSet.Get<RarityType>("common"), hero, 1f, 0, 0);
				found = item.name;
				Player.Instance.Inventory.Stash.AddLoot(item);
				Player.Instance.Inventory.Gold = 120;
				// The item reward was not collected, so it is sold.
				reward = Quest.Instance.GoldReward + Service.Data.StoreService.GetSellValue(Quest.Instance.ItemReward).Value;

				FinishQuest();

				var levelUp = Object.FindObjectOfType(typeof(LevelUpScreen)) as LevelUpScreen;
				Assert.Equal(UIBistateInteractivePanel.STATE.SHOWING, Get<UIBistateInteractivePanel>(levelUp, "m_panel").State);
				Assert.True(quest.isComplete);
				// The badges on the title: the new level's ability point to spend, no mail.
				var badges = UIPanelManager.instance.GetComponent<ButtonNotificationManager>();
				Assert.False(Get<SpriteRoot>(badges, "m_trainingBadge").IsHidden());
				Assert.True(Get<SpriteRoot>(badges, "m_tavernBadge").IsHidden());
			}
			finally
			{
				Engine.RethrowExceptions = false;
			}

			// The saved profile.
			Boot.Start(Engine.Root);
			hero = Service.Data.GameState.Profile.activeCharacter;
			Assert.Equal(gold + 120 + reward, hero.gold);
			Assert.Equal(1, hero.xp);
			Assert.Equal(2, hero.level);
			Assert.Equal(found, Assert.Single(hero.stash.GetAll()).name);
			Assert.Equal("quest_find_scout", hero.activeChains[0].GetNext().quest.entityId);
		}

		[Fact]
		public void AReplayGivesNoXPNoRewardAndKeepsTheSummons()
		{
			var hero = NewHero();
			// As after the first play.
			var quest = Service.Data.SummonsManager.GetActiveQuest(hero);
			quest.Complete();
			hero.CompleteQuest();
			hero.ResetXPLevelTokens();
			Engine.RethrowExceptions = true;
			try
			{
				Program.Add<MapsMenuQuestLoader>("MapsMenuQuestLoader").LoadQuest(quest);
				InMap();
				Assert.True(Quest.Instance.isReplay);
				Assert.Equal(0, Quest.Instance.GoldReward);
				Assert.Null(Quest.Instance.ItemRewardContainer);
				Player.Instance.Inventory.Gold = 30;
				FinishQuest();
			}
			finally
			{
				Engine.RethrowExceptions = false;
			}
			Assert.Equal(30, hero.gold);
			Assert.Equal(1, hero.xp);
			Assert.Equal(2, hero.level);
			Assert.True(hero.summonsSlot.isCollected);
		}

		[Fact]
		public void ACollectedItemRewardGoesToTheStashAndIsNotSold()
		{
			var hero = NewHero();
			Engine.RethrowExceptions = true;
			try
			{
				PressStartQuest();
				Quest.Instance.CompleteQuest();
				// The reward screen: the reward taken from its slot into the stash.
				var reward = Quest.Instance.ItemRewardContainer;
				Player.Instance.Inventory.Stash.Add(reward);
				Quest.Instance.ItemRewardContainer = null;
				Press(Get<UIButton>(GameManager.Instance.ActiveGameState, "m_continueButton"));
				Assert.True(Engine.RunUntil(Program.TitleStarted, 900));
				Assert.Equal(Env.DataSet.Get<QuestType>("quest_hunt_goblins").goldReward, hero.gold);
				Assert.Same(reward, Assert.Single(hero.stash.GetAll()));
			}
			finally
			{
				Engine.RethrowExceptions = false;
			}
		}

		[Fact]
		public void AQuestFailedMidwayReturnsToTheTitleWithNothingGained()
		{
			var hero = NewHero();
			Engine.RethrowExceptions = true;
			try
			{
				Program.Add<MapsMenuQuestLoader>("MapsMenuQuestLoader").LoadQuest(new QuestData(Env.DataSet.Get<QuestType>("quest_protect_relic")));
				InMap();
				Player.Instance.Inventory.Gold = 40;
				Player.Instance.Inventory.Stash.AddLoot(Service.Data.ItemFactory.BuildItem(Env.DataSet.Get<RarityType>("common"), hero, 1f, 0, 0));
				var relic = GameObject.Find("relic").GetComponent<Destroyable>();
				relic.TakeDamage(null, relic.health + 1, null, false, false);
				Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "title" && Program.TitleStarted(), 900), "the title did not come back");
			}
			finally
			{
				Engine.RethrowExceptions = false;
			}
			Assert.Equal(LoadManager.State.Fail, LoadManager.CurrentState);
			Assert.Null(QuestGenerator.Instance);
			Assert.Equal(0, hero.gold);
			Assert.Equal(0, hero.xp);
			Assert.Empty(hero.stash.GetAll());
			var levelUp = Object.FindObjectOfType(typeof(LevelUpScreen)) as LevelUpScreen;
			Assert.NotEqual(UIBistateInteractivePanel.STATE.SHOWING, Get<UIBistateInteractivePanel>(levelUp, "m_panel").State);
		}
	}
}
