/*
 * Drives the identify flows end to end through the item UI, reusing the panel, drag and reflection
 * helpers that ItemsTests provides through its static import. An unidentified item is placed in a
 * stash cell, and then the stash's identify button or the blacksmith slots are pressed or dropped
 * onto. After that the hero's gold, the item's identified state and the slot texts are checked.
 * Every dialogue goes through the shared TitleDialogueBox, so a press that opens one must be
 * followed by Answer before anything that depends on the dialogue's outcome. Time is moved on by
 * shifting the clock's server offset and then running a frame.
 */
using System;
using System.Linq;
using Core;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using UnityEngine;
using Xunit;
using static Game.Tests.ItemsTests;

namespace Game.Tests
{
	// An item identified at once for gold from its stash slot, the gold pack menu when gold is short, and the
	// blacksmith's three identify slots beside the stash (an item dropped from the stash, hurried, collected; a slot unlocked).
	public class IdentifyTests : IDisposable
	{
		/// <summary>
		/// xUnit calls this after each test; it turns off the rethrowing that Hero switched on,
		/// because Engine is static and the setting would otherwise carry into the next test.
		/// </summary>
		public void Dispose()
		{
			Engine.RethrowExceptions = false;
		}

		// A magic item as loot brings it: not identified yet.
		static ItemData Unidentified(string template)
		{
			// Unlike ItemsTests.Item, the built item is not identified; clearing identUTCDate
			// below leaves it unidentified, and the tests then expect isIdentified to stay false
			// until it is paid for or collected.
			ItemData item = Env.DataSet.Get<ItemTemplateType>(template).BuildItem();
			item.identUTCDate = null;
			return item;
		}

		// Answers the dialogue on screen (1: OK/YES, 2: CANCEL/NO) and gives its text.
		static string Answer(int button)
		{
			// Fails at once if no dialogue is showing, so a press that should have opened one is
			// caught here rather than by a later, less clear assertion.
			Assert.True(TitleDialogueBox.Instance.Panel.IsShowing);
			// The text is read before the button press, because the press may close the dialogue
			// or replace its text with a follow-up.
			string text = Get<SpriteText>(TitleDialogueBox.Instance, "m_text").Text;
			// Any value other than 1 presses the second button.
			if (button == 1) TitleDialogueBox.Instance.OnButton1Press(); else TitleDialogueBox.Instance.OnButton2Press();
			return text;
		}

		// The blacksmith beside the stash menu: three slot buttons and the free hurry tutorial.
		static UIBlacksmithSlotButton[] Blacksmith(StockMenu stash)
		{
			// The object starts inactive, so Unity wakes none of its components until the slot
			// buttons and the tutorial have been set by reflection; activating it at the end
			// starts the menu with those fields in place.
			var go = new GameObject("Blacksmith");
			go.SetActive(false);
			var menu = go.AddComponent<BlacksmithMenu>();
			// One button for each of the BlacksmithData.NumSlots slots; the tests use indices 0 to
			// 2.
			var slots = new UIBlacksmithSlotButton[BlacksmithData.NumSlots];
			for (int i = 0; i < slots.Length; i++)
			{
				var button = Child<UIButton>(menu, "Slot" + i);
				slots[i] = button.gameObject.AddComponent<UIBlacksmithSlotButton>();
				Program.Set(slots[i], "m_button", button);
				// Each slot is given the stash menu it works with; a drop from that stash submits
				// the item, and a collect puts it back into the same menu.
				Program.Set(slots[i], "m_stash", stash);
				Program.Wire(slots[i]);
			}
			Program.Set(menu, "slotButtons", slots);
			var tutorial = Child<TutorialTitlePopup>(menu, "FreeHurryIdentTutorial");
			Program.Set(tutorial, "m_text", "IDENTIFY_FREE_HURRY_TUTORIAL");
			Program.Set(menu, "m_freeHurryIdentTutorial", tutorial);
			go.SetActive(true);
			// One frame lets the menu's start-up run, so the slot texts (UNLOCK,
			// IDENTIFY_SLOT_EMPTY) are set before any test reads them.
			Engine.RunFrames(1);
			return slots;
		}

		static void PressSlot(UIBlacksmithSlotButton slot)
		{
			Press(Get<UIButton>(slot, "m_button"));
		}

		static string SlotText(UIBlacksmithSlotButton slot)
		{
			return Get<SpriteText>(slot, "m_text").Text;
		}

		// A stash with the item in its first cell and the blacksmith beside it; the item is dropped on slot 0.
		static UIBlacksmithSlotButton[] Submitted(CharacterData hero, ItemData item, out StockMenu stash)
		{
			// Cell (0, 0) is page 0, slot 0, which the first stash page shows as menu item 0.
			hero.stash.Add(item, 0, 0);
			stash = Menu(Panel("stash"), "stash");
			UIBlacksmithSlotButton[] slots = Blacksmith(stash);
			// The drop submits the item to slot 0 and raises the free-hurry tutorial dialogue,
			// which every caller answers next.
			Drag(stash.GetMenuItem(0), slots[0]);
			return slots;
		}

		[Fact]
		public void AnItemIsIdentifiedAtOnceForItsHurryPrice()
		{
			var hero = Hero(1000);
			ItemData sword = Unidentified("tpl_shop_sword_4");
			hero.stash.Add(sword, 0, 0);
			StockMenu stash = Menu(Panel("stash"), "stash");
			// The identify button is read from the first menu item and must be visible for an
			// unidentified item.
			UIButton identify = Get<UIButton>(stash.GetMenuItem(0), "m_identifyButton");
			Assert.False(identify.IsHidden());

			Press(identify);
			// The confirm dialogue names hurryGold, the same amount that then leaves the hero's
			// 1000.
			Assert.Contains(sword.hurryGold + " gold", Answer(1));
			Assert.True(sword.isIdentified);
			Assert.Equal(1000 - sword.hurryGold, hero.gold);
			// Once the item is identified, its identify button hides.
			Assert.True(identify.IsHidden());
		}

		[Fact]
		public void InAQuestTheWalletPaysFirstAndTheHeroTheRest()
		{
			// The wallet of the quest's player holds 10 and the hero holds 1000. Paying takes the
			// 10 first and the rest, hurryGold - 10, from the hero, so the hero ends at 1010 -
			// hurryGold.
			Player player = Arena.Build();
			CharacterData hero = Service.Data.GameState.Profile.activeCharacter;
			hero.gold = 1000;
			player.Inventory.Gold = 10;
			ItemData sword = Unidentified("tpl_shop_sword_4");
			hero.stash.Add(sword, 0, 0);
			StockMenu stash = Menu(Panel("stash"), "stash");

			Press(Get<UIButton>(stash.GetMenuItem(0), "m_identifyButton"));
			Answer(1);
			Assert.True(sword.isIdentified);
			Assert.Equal(0, player.Inventory.Gold);
			Assert.Equal(1010 - sword.hurryGold, hero.gold);
		}

		[Fact]
		public void ShortOfGoldTheGoldPackMenuOpensAndTheUnpaidBillingRefusesThePack()
		{
			var hero = Hero(10);
			// Marks the network as reachable, so the purchase flow runs as it would online; the
			// billing still refuses the pack, as asserted below.
			Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			GoldCurrencyPackMenu gold = GoldCurrencyPackMenu.Instance;
			ItemData sword = Unidentified("tpl_shop_sword_4");
			hero.stash.Add(sword, 0, 0);
			StockMenu stash = Menu(Panel("stash"), "stash");
			// Kept so the test can check that closing the gold menu returns to this same panel.
			UIPanelBase before = UIPanelManager.instance.CurrentPanel;

			Press(Get<UIButton>(stash.GetMenuItem(0), "m_identifyButton"));
			// With 10 gold the confirmed identify cannot be paid: the item and the gold stay as
			// they were, and the gold pack menu becomes the current panel instead.
			Answer(1);
			Assert.False(sword.isIdentified);
			Assert.Equal(10, hero.gold);
			Assert.Same(gold.gameObject, UIPanelManager.instance.CurrentPanel.gameObject);
			Assert.True(gold.gameObject.activeSelf);
			var packs = Get<UIButton[]>(gold, "m_packButtons");
			Assert.Equal("Pouch of Gold\n1000 gold", packs[0].Text);

			Press(packs[0]);
			// Billing never completes the purchase, so the failure dialogue shows PURCHASE_FAIL
			// and no gold is added.
			Assert.Equal(Service.GetLocalisedString("PURCHASE_FAIL"), Answer(1));
			Assert.Equal(10, hero.gold);

			Press(Get<UIButton>(gold, "m_closeButton"));
			Assert.Same(before, UIPanelManager.instance.CurrentPanel);
			Assert.False(gold.gameObject.activeSelf);
		}

		[Fact]
		public void AtTheBlacksmithAnItemIsSubmittedTimedHurriedAndCollected()
		{
			var hero = Hero(1000);
			ItemData sword = Unidentified("tpl_shop_sword_10");
			// The period must exceed 120 seconds, so that 30 simulated seconds leave the timer
			// running and its progress below one half.
			Assert.True(sword.identPeriod > 120);
			// The cast assumes the environment's notifier is the Android one; its pending
			// notifications are inspected below.
			var notifier = (AndroidLocalNotifier)Env.LocalNotifier;
			UIBlacksmithSlotButton[] slots = Submitted(hero, sword, out StockMenu stash);

			Assert.Empty(hero.stash.GetAll());
			Assert.Null(stash.GetMenuItem(0).Item);
			Assert.Same(sword, hero.blacksmith.identifySlots[0].item);
			// Submitting schedules exactly one local notification, of type identify; hurrying
			// clears it again.
			Assert.Equal("identify", Assert.Single(notifier.getNotifications()).type);
			Assert.Equal(Service.GetLocalisedString("IDENTIFY_FREE_HURRY_TUTORIAL"), Answer(1));
			Assert.Equal(Service.GetLocalisedString("WAITING"), SlotText(slots[0]));

			// Moves server time 30 seconds ahead, and one frame lets the slot refresh its
			// countdown and progress bar.
			Env.Clock.CalculateServerOffset(DateTime.UtcNow.AddSeconds(30));
			Engine.RunFrames(1);
			int left = int.Parse(Get<SpriteText>(slots[0], "m_progressText").Text);
			// The remaining seconds may differ by one either way from identPeriod - 30, to allow
			// for rounding.
			Assert.InRange(left, sword.identPeriod - 31, sword.identPeriod - 29);
			Assert.InRange(Get<UIProgressBar>(slots[0], "m_progressBar").Value, 0.01f, 0.5f);

			PressSlot(slots[0]);
			// In the slot's hurry dialogue the price is formatted with N0, that is, with thousands
			// separators.
			Assert.Contains(sword.hurryGold.ToString("N0") + " gold", Answer(1));
			Assert.Equal(1000 - sword.hurryGold, hero.gold);
			Assert.Empty(notifier.getNotifications());
			Assert.Equal(Service.GetLocalisedString("IDENTIFY_SLOT_COLLECT"), SlotText(slots[0]));

			// The second press, now in the collect state, identifies the item and returns it to
			// stash cell (0, 0) and to its menu item, which leaves the slot empty.
			PressSlot(slots[0]);
			Assert.True(sword.isIdentified);
			Assert.Same(sword, hero.stash.GetSlot(0, 0).item);
			Assert.Same(sword, stash.GetMenuItem(0).Item);
			Assert.Null(hero.blacksmith.identifySlots[0].item);
			Assert.Equal(Service.GetLocalisedString("IDENTIFY_SLOT_EMPTY"), SlotText(slots[0]));
		}

		[Fact]
		public void ALockedSlotIsUnlockedForItsPriceAndTheGoldMenuOpensWhenShort()
		{
			var hero = Hero(1000);
			GoldCurrencyPackMenu gold = GoldCurrencyPackMenu.Instance;
			UIBlacksmithSlotButton[] slots = Blacksmith(Menu(Panel("stash"), "stash"));
			// Slot 1 starts locked and shows the UNLOCK text.
			Assert.Equal(Service.GetLocalisedString("UNLOCK"), SlotText(slots[1]));

			PressSlot(slots[1]);
			// The dialogue names 600; confirming takes the hero from 1000 down to 400 gold.
			Assert.Contains("600", Answer(1));
			Assert.Equal(400, hero.gold);
			Assert.True(hero.blacksmith.identifySlots[1].isUnlocked);
			Assert.Equal(Service.GetLocalisedString("IDENTIFY_SLOT_EMPTY"), SlotText(slots[1]));

			PressSlot(slots[2]);
			// Slot 2 asks 900, which is more than the 400 left: the gold is kept, the slot stays
			// locked and the gold pack menu opens.
			Assert.Contains("900", Answer(1));
			Assert.Equal(400, hero.gold);
			Assert.False(hero.blacksmith.identifySlots[2].isUnlocked);
			Assert.Same(gold.gameObject, UIPanelManager.instance.CurrentPanel.gameObject);
		}

		[Fact]
		public void WhileTheTimerRunsTheItemIsNotCollectedAndAPressOffersTheHurry()
		{
			// No gold is needed here, because the hurry offer is declined.
			var hero = Hero(0);
			ItemData sword = Unidentified("tpl_shop_sword_10");
			UIBlacksmithSlotButton[] slots = Submitted(hero, sword, out StockMenu stash);
			Answer(1);

			// Collecting before the timer ends returns null and leaves the slot and the stash as
			// they were.
			Assert.Null(Service.Data.IdentificationManager.CollectIntoStash(0));
			PressSlot(slots[0]);
			// Answer(2) cancels the hurry, so the item stays in the slot, unidentified.
			Assert.Contains(sword.hurryGold.ToString("N0") + " gold", Answer(2));
			Assert.Same(sword, hero.blacksmith.identifySlots[0].item);
			Assert.False(sword.isIdentified);
			Assert.Empty(hero.stash.GetAll());
		}

		[Fact]
		public void AFullSlotTakesNoSecondItem()
		{
			var hero = Hero(0);
			ItemData sword = Unidentified("tpl_shop_sword_10"), helm = Unidentified("tpl_shop_helm_4");
			// The helm goes in the next cell, so it shows as menu item 1 beside the submitted
			// sword.
			hero.stash.Add(helm, 0, 1);
			UIBlacksmithSlotButton[] slots = Submitted(hero, sword, out StockMenu stash);
			Answer(1);

			// A drop onto an occupied slot is ignored: no dialogue opens and the helm stays in its
			// cell.
			Drag(stash.GetMenuItem(1), slots[0]);
			Assert.Same(sword, hero.blacksmith.identifySlots[0].item);
			Assert.Same(helm, hero.stash.GetSlot(0, 1).item);
			Assert.False(TitleDialogueBox.Instance.Panel.IsShowing);
		}

		[Fact]
		public void AFullStashLeavesTheIdentifiedItemInItsSlot()
		{
			var hero = Hero(0);
			ItemData sword = Unidentified("tpl_shop_sword_4");
			UIBlacksmithSlotButton[] slots = Submitted(hero, sword, out StockMenu stash);
			Answer(1);
			// Fills every cell of page 0, including cell 0, which the submission had freed.
			for (int i = 0; i < StashPageData.PageSize; i++)
				hero.stash.Add(Item("tpl_shop_helm_1"), 0, i);
			// Moving server time past identPeriod + 1 ends the timer, so after one frame the slot
			// offers collect.
			Env.Clock.CalculateServerOffset(DateTime.UtcNow.AddSeconds(sword.identPeriod + 1));
			Engine.RunFrames(1);
			Assert.Equal(Service.GetLocalisedString("IDENTIFY_SLOT_COLLECT"), SlotText(slots[0]));

			PressSlot(slots[0]);
			// Collecting into a full stash shows IDENTIFY_STASH_FULL and leaves the item in the
			// slot, still unidentified.
			Assert.Equal(Service.GetLocalisedString("IDENTIFY_STASH_FULL"), Answer(1));
			Assert.Same(sword, hero.blacksmith.identifySlots[0].item);
			Assert.False(sword.isIdentified);
			Assert.DoesNotContain(sword, hero.stash.GetAll());
		}
	}
}
