/*
 * Checks the title scene's town screens with a warrior made by Hero. Screens are built by Make on
 * inactive objects, and their private fields are read with Get or set with Program.Set before
 * activation. Press clicks a control by sending its own trigger event, or a chosen event. Tests
 * turn on Engine.RethrowExceptions once set up, so errors inside components fail the test, and
 * Dispose turns it off. Boot.Start returns a device id; passing it back reloads that device's
 * saved profile, which is how the ability and conversion tests check what was committed.
 */
using System;
using System.Linq;
using System.Reflection;
using Core;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The town: learning abilities, the level-up summary, the summons and its hurry, the legacy currency
	// conversion and the back key.
	public class TownTests : IDisposable
	{
		public void Dispose()
		{
			Engine.RethrowExceptions = false;
		}

		static CharacterData Hero()
		{
			// Creates a NORMAL-difficulty warrior in the profile and makes it the active
			// character.
			var hero = Service.Data.CharacterManager.CreateAndAddToProfile(Env.DataSet.Get<ClassType>("warrior"), Difficulty.NORMAL);
			Service.Data.CharacterManager.SetActive(hero);
			return hero;
		}

		// A component on an inactive object, its fields filled as the scene would; the caller activates it.
		static T Make<T>(string name) where T : Component
		{
			var go = new GameObject(name);
			// The object is inactive so nothing in T runs before Wire fills its fields.
			go.SetActive(false);
			return Program.Wire(go.AddComponent<T>());
		}

		static T Get<T>(object target, string field)
		{
			// Reads a private instance field by name. An unknown name makes GetField return null,
			// so the call throws.
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		static void Press(AutoSpriteControlBase button)
		{
			// Using the control's own trigger event makes OnInput act as a click.
			button.OnInput(new POINTER_INFO { evt = button.whenToInvoke });
		}

		[Fact]
		public void AnAbilityIsUnlockedWithAPointAndRefusedWithNone()
		{
			string device = Boot.Start();
			// From here on, component exceptions fail the test.
			Engine.RethrowExceptions = true;
			var hero = Hero();
			// One point is enough for exactly one unlock.
			hero.abilityPoints = 1;
			var buttonPrefab = Program.Wire(Resources.Load<AbilityButton>("town/AbilityButton"));
			var tierPrefab = Resources.Load<AbilityTier>("town/AbilityTier");
			// The menu builds its tiers from this tier prefab, and each tier builds its buttons
			// from the wired button prefab.
			Program.Set(tierPrefab, "m_buttonPrefab", buttonPrefab);
			// The scene's Training panel holds the menu, which commits what is learnt when the panel is left.
			var menu = Make<AbilityMenu>("AbilityMenu");
			menu.transform.parent = UIPanelManager.instance.transform.Find("Training");
			Program.Set(menu, "m_tierPrefab", tierPrefab);
			Program.Set(menu.gameObject.AddComponent<TitleGameStateTransaction>(), "m_commitPolicy", CommitPolicyType.UnlockAbility);
			UIPanelManager.instance.BringIn("Training");
			// Bringing Training in and stepping once makes the menu build its tiers.
			Engine.Step(0.03f);

			var buttons = menu.TiersAnchor.GetComponentsInChildren<AbilityButton>();
			// The warrior's tiers hold twenty ability buttons in all.
			Assert.Equal(20, buttons.Length);
			// Finds the single button for an ability id; Single throws if none or several match.
			Func<string, AbilityButton> button = id => buttons.Single(b => b.Ability.abilityType.entityId == id);
			var unlock = Get<UIButton>(menu, "m_button");
			var description = Get<AbilityDescription>(menu, "m_description");

			// A tier above the hero's level cannot be learnt, points or not.
			Press(Get<UIButton>(button("warrior_blade_combo_2"), "m_control"), POINTER_INFO.INPUT_EVENT.PRESS);
			Assert.True(unlock.IsHidden());
			Assert.Equal("Requires level 3", Get<SpriteText>(description, "m_levelRequirement").Text);

			Press(Get<UIButton>(button("warrior_charge_1"), "m_control"), POINTER_INFO.INPUT_EVENT.PRESS);
			Assert.False(unlock.IsHidden());
			Assert.Equal("Charge", Get<SpriteText>(description, "m_name").Text);
			// Unlocking spends the only point and hides the unlock button again.
			Press(unlock);
			Assert.True(hero.HasAbility(Env.DataSet.Get<AbilityType>("warrior_charge_1")));
			Assert.Equal(0, hero.abilityPoints);
			Assert.True(unlock.IsHidden());

			// With no points left an open ability offers no unlock, and the character refuses one.
			var cleave = Env.DataSet.Get<AbilityType>("warrior_cleave_1");
			Press(Get<UIButton>(button("warrior_cleave_1"), "m_control"), POINTER_INFO.INPUT_EVENT.PRESS);
			// CanUnlock is true for an open ability whatever the points. With 0 points the unlock
			// stays hidden, and pressing it changes nothing.
			Assert.True(menu.CanUnlock(button("warrior_cleave_1")));
			Assert.True(unlock.IsHidden());
			Press(unlock);
			Assert.False(hero.HasAbility(cleave));
			// Called directly with no points, UnlockAbility throws a plain Exception.
			Assert.Throws<Exception>(() => hero.UnlockAbility(cleave));

			// The label reads the count when activated, so 2 points gives "Abilities (2)".
			var count = Make<AbilityButtonCountUpdate>("AbilitiesLabel");
			hero.abilityPoints = 2;
			count.gameObject.SetActive(true);
			Assert.Equal("Abilities (2)", Get<SpriteText>(count, "m_text").Text);

			// Leaving Training closes the menu and commits the learnt ability: a restart finds it.
			Assert.True(UIPanelManager.instance.MoveBack());
			// MoveBack succeeds and the menu clears its buttons.
			Assert.Empty(menu.TiersAnchor.GetComponentsInChildren<AbilityButton>());
			// Rebooting with the device id reloads the saved profile, whose single character still
			// has Charge.
			Boot.Start(device);
			Assert.True(Service.Data.GameState.Profile.characters.Single().HasAbility(Env.DataSet.Get<AbilityType>("warrior_charge_1")));
		}

		[Fact]
		public void TheLevelUpScreenShowsTwoLevelsGainedInAQuestAndTheTokensAreClearedAfter()
		{
			Boot.Start();
			var hero = Hero();
			// With xp 2, completing a quest raises the level by two, from 1 to 3, and records 2 in
			// levelUpToken.
			hero.xp = 2;
			hero.CompleteQuest();
			Assert.Equal(3, hero.level);
			Assert.Equal(2, hero.levelUpToken);

			// Back in the title scene after the quest.
			Engine.RethrowExceptions = true;
			// Reloading the title shows the level-up screen, which takes both tokens and clears
			// them.
			Application.LoadLevel("title");
			Engine.Step(0.03f);

			var screen = (LevelUpScreen)UnityEngine.Object.FindObjectOfType(typeof(LevelUpScreen));
			Assert.Equal(UIBistateInteractivePanel.STATE.SHOWING, Get<UIBistateInteractivePanel>(screen, "m_panel").State);
			Assert.Equal("LevelUpPanel", UIPanelManager.instance.CurrentPanel.name);
			Assert.Equal(0, hero.levelUpToken);
			Assert.Equal(0, hero.xpUpToken);

			var bar = Get<UIProgressBar>(screen, "m_progressBar");
			// The bar animates from the old level. It starts below full on "Level 1 Warrior", and
			// after 90 frames it is full on "Level 3 Warrior" with the two new ability points
			// shown.
			Assert.True(bar.Value < 1f);
			Assert.Equal("Level 1 Warrior", Get<SpriteText>(screen, "m_characterInfo").Text);
			Engine.RunFrames(90);
			Assert.Equal(1f, bar.Value);
			Assert.Equal("Level 3 Warrior", Get<SpriteText>(screen, "m_characterInfo").Text);
			var points = Get<SpriteText>(screen, "m_abilityPoints");
			Assert.False(points.IsHidden());
			Assert.Equal("Level up!\n+2 ability point(s)", points.Text);
		}

		[Fact]
		public void TheLevelUpScreenShowsAHeroWithNoXpAndOneOnTheLastKey()
		{
			Boot.Start();
			var hero = Hero();
			Engine.RethrowExceptions = true;
			Application.LoadLevel("title");
			Engine.Step(0.03f);
			var screen = (LevelUpScreen)UnityEngine.Object.FindObjectOfType(typeof(LevelUpScreen));
			// With 0 xp the text reads 0/1, so level 2 needs 1 xp.
			Assert.Equal("0/1 to level 2", Get<SpriteText>(screen, "m_progressText").Text);

			// Xp at the curve's last key reaches the top level, shown as "Maximum level".
			hero.xp = GameProperties.Instance.xp.curve.Last().key;
			Application.LoadLevel("title");
			Engine.Step(0.03f);
			screen = (LevelUpScreen)UnityEngine.Object.FindObjectOfType(typeof(LevelUpScreen));
			Assert.Equal("Maximum level", Get<SpriteText>(screen, "m_progressText").Text);
		}

		// A hero whose first quest is done and whose summons is over, and the town screen (not yet shown).
		static TownScreen Town(out CharacterData hero)
		{
			Boot.Start();
			hero = Hero();
			// Completing the first quest and the summons slot leaves the slot for the town to fill
			// with a new summons when shown.
			Service.Data.SummonsManager.GetActiveQuest(hero).Complete();
			hero.summonsSlot.Complete();
			Engine.RethrowExceptions = true;
			var town = Make<TownScreen>("TownPanel");
			var start = Get<UIStartQuestButton>(town, "m_startQuestButton");
			// The start button's own dialogue box is destroyed and replaced by the shared
			// TitleDialogueBox, so tests can answer it through Instance.
			UnityEngine.Object.DestroyImmediate(Get<TitleDialogueBox>(start, "m_dialogueBox"));
			Program.Set(start, "m_dialogueBox", TitleDialogueBox.Instance);
			return town;
		}

		[Fact]
		public void TheTownChoosesASummonsReadyAfterItsTimeAndHandsItsQuestToTheLoader()
		{
			var town = Town(out CharacterData hero);
			// Activating the town fills the slot with a summons that waits 120 s.
			town.gameObject.SetActive(true);
			Engine.Step(0.03f);

			var slot = hero.summonsSlot;
			var start = Get<UIStartQuestButton>(town, "m_startQuestButton");
			Assert.False(slot.isEmpty);
			Assert.Equal(120, slot.timeRemaining);
			Assert.True(Get<TutorialTitlePopup>(town, "m_firstQuestComplete").isDone);
			Assert.Equal(UIStartQuestButton.SlotState.Waiting, Get<UIStartQuestButton.SlotState>(start, "m_slotState"));
			// Not ready yet: there is no quest to start.
			Assert.False(slot.isReady);
			Assert.Null(Service.Data.SummonsManager.GetActiveQuest(hero));

			// Moving the server clock 121 s ahead, past the 120 s wait, makes the slot ready, and
			// a step turns the button to Ready.
			Env.Clock.CalculateServerOffset(DateTime.UtcNow.AddSeconds(121));
			Engine.Step(0.03f);
			Assert.True(slot.isReady);
			Assert.Equal(UIStartQuestButton.SlotState.Ready, Get<UIStartQuestButton.SlotState>(start, "m_slotState"));

			// Pressing Ready starts loading and hands the slot's quest chain, not yet complete, to
			// the quest generator.
			Press(Get<ControlBase>(start, "m_button"));
			Assert.Equal(LoadManager.State.Start, LoadManager.CurrentState);
			Assert.Equal(slot.questChain, QuestGenerator.Instance.questData.questChain);
			Assert.False(QuestGenerator.Instance.questData.isComplete);
		}

		[Fact]
		public void AWaitingSummonsIsHurriedForItsPriceOrForFreeNearTheEnd()
		{
			var town = Town(out CharacterData hero);
			// With 30 gold the hurry is affordable; it costs 25 here, since accepting leaves 5.
			hero.gold = 30;
			town.gameObject.SetActive(true);
			Engine.Step(0.03f);
			var start = Get<UIStartQuestButton>(town, "m_startQuestButton");
			var dialogue = TitleDialogueBox.Instance;
			dialogue.OnButton1Press();

			// Pressing the start button while Waiting opens the hurry dialogue, and its first
			// button accepts: 30 − 25 = 5 gold, and the slot becomes ready.
			Press(Get<ControlBase>(start, "m_button"));
			Assert.Equal(UIBistateInteractivePanel.STATE.SHOWING, dialogue.Panel.State);
			dialogue.OnButton1Press();
			Assert.Equal(5, hero.gold);
			Assert.True(hero.summonsSlot.isReady);
			Engine.Step(0.03f);
			Assert.Equal(UIStartQuestButton.SlotState.Ready, Get<UIStartQuestButton.SlotState>(start, "m_slotState"));

			// The next summons: a hurry turned down keeps it waiting; a minute before the end it is free.
			hero.summonsSlot.Clear();
			// A side chain with a 120 s wait goes into the emptied slot, and OnEnable makes the
			// button read the new slot.
			hero.summonsSlot.SetQuestChain(Env.DataSet.Get<QuestChainType>("chain_side"), 120);
			start.OnEnable();
			Press(Get<ControlBase>(start, "m_button"));
			// The second button declines, so the slot keeps waiting and no gold is spent.
			dialogue.OnButton2Press();
			Assert.False(hero.summonsSlot.isReady);
			// After 70 s, 50 s remain, which is inside the last minute. Accepting then costs
			// nothing and gold stays at 5.
			Env.Clock.CalculateServerOffset(DateTime.UtcNow.AddSeconds(70));
			Press(Get<ControlBase>(start, "m_button"));
			dialogue.OnButton1Press();
			Assert.Equal(5, hero.gold);
			Assert.True(hero.summonsSlot.isReady);
		}

		[Fact]
		public void LegacyGemsAndScrollsAreConvertedOnLoadAndTheConversionIsShownOnce()
		{
			string device = Boot.Start();
			var profile = Service.Data.GameState.Profile;
			var hero = Hero();
			int credits = profile.classCredits;
			profile.gems = 120;
			profile.identifyScrolls = 4;
			// A LocalOnly commit saves the gems and scrolls to this device's profile for the
			// reboot.
			Service.Data.GameState.Commit(CommitPolicyType.LocalOnly);

			// Reloading converts the legacy currencies. Gems and scrolls drop to 0, class credits
			// rise by 2, and gold rises by 120 × 100 + 4 × 25 = 12100.
			Boot.Start(device);
			profile = Service.Data.GameState.Profile;
			Assert.Equal(0, profile.gems);
			Assert.Equal(0, profile.identifyScrolls);
			Assert.Equal(credits + 2, profile.classCredits);
			Assert.Equal(hero.gold + 120 * 100 + 4 * 25, profile.activeCharacter.gold);

			Engine.RethrowExceptions = true;
			// Conversion builds the step, which shows because a conversion is pending; its gem
			// counter starts at 120.
			var step = Conversion();
			Assert.True(step.gameObject.activeSelf);
			Assert.Equal("120", Get<SpriteText>(Get<CurrencyConversionBar>(step, "m_gemBar"), "m_counter").Text);
			var ok = Get<UIButton>(step, "m_okButton");
			// The first OK press runs the counters over the 1 s duration. After 120 frames gold
			// reads 12100, gems read 0, and the button reads OK; the second press closes the step.
			Press(ok);
			Engine.RunFrames(120);
			Assert.Equal("12100", Get<SpriteText>(Get<CurrencyConversionBar>(step, "m_goldBar"), "m_counter").Text);
			Assert.Equal("0", Get<SpriteText>(Get<CurrencyConversionBar>(step, "m_gemBar"), "m_counter").Text);
			Assert.Equal("OK", Get<SpriteText>(step, "m_buttonText").Text);
			Press(ok);
			Engine.Step(0.03f);
			Assert.False(step.gameObject.activeSelf);

			// The next start does not show it again.
			Assert.False(Conversion().gameObject.activeSelf);
		}

		static CurrencyConversion Conversion()
		{
			var step = Make<CurrencyConversion>("CurrencyConversion");
			// The counters run over a 1 s duration.
			Program.Set(step, "m_duration", 1f);
			// Each bar gets its icon name before the step is activated.
			Program.Set(Get<CurrencyConversionBar>(step, "m_gemBar"), "m_iconName", "gem");
			Program.Set(Get<CurrencyConversionBar>(step, "m_scrollBar"), "m_iconName", "scroll");
			Program.Set(Get<CurrencyConversionBar>(step, "m_goldBar"), "m_iconName", "gold");
			// Activation and one step decide whether the step shows.
			step.gameObject.SetActive(true);
			Engine.Step(0.03f);
			return step;
		}

		[Fact]
		public void TheBackKeyBringsInThePreviousPanel()
		{
			Boot.Start();
			Engine.RethrowExceptions = true;
			var manager = UIPanelManager.instance;
			var previous = manager.CurrentPanel;
			// Shop is added and brought in, so Back should return to the panel that was current
			// after boot.
			var shop = Program.Add<UIPanel>("Shop");
			manager.BringIn(shop);
			var back = Make<BackButton>("BackButton");
			// The button's panel change is set to go back.
			Get<UIBtnChangePanel>(back, "m_button").changeType = UIBtnChangePanel.CHANGE_METHOD.Back;
			back.gameObject.SetActive(true);

			// Ignored while the button waits to be enabled.
			Engine.PressKey(KeyCode.Escape);
			Engine.Step(0.1f);
			Assert.Same(shop, manager.CurrentPanel);
			// After four more 0.1 s frames the button is enabled, and Escape returns to the panel
			// that was current before Shop.
			Engine.RunFrames(4, 0.1f);
			Engine.PressKey(KeyCode.Escape);
			Engine.Step(0.1f);
			Assert.Same(previous, manager.CurrentPanel);
		}

		static void Press(ControlBase button)
		{
			// Clicks a control typed as ControlBase by sending its own trigger event.
			button.OnInput(new POINTER_INFO { evt = button.whenToInvoke });
		}

		static void Press(UIButton button, POINTER_INFO.INPUT_EVENT evt)
		{
			// Sends a chosen event instead of the trigger event, such as PRESS to select an
			// ability button.
			button.OnInput(new POINTER_INFO { evt = evt });
		}
	}
}
