/*
 * Supplies the scene-building and input helpers that IdentifyTests also uses, and tests the stock
 * menus built with them: stash pages, bank, paper doll, shop, quest reward and the item
 * description. Each test starts with Hero, which boots the game, makes an active warrior with the
 * given gold and turns on exception rethrowing. Panel then builds an inactive panel, fills its
 * private fields through Program.Set and activates it, so Unity's start-up finds those fields
 * already set. Inputs are sent as taps (Press) or as begin and drop events (Drag). Results are
 * read from the hero's data and, through Get, from private UI fields.
 */
using System;
using System.Reflection;
using Core;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The item screens. A panel is built as the title scene holds it: a StockManager over its menus (each with
	// its data source and layout as children, and slot and tab prefabs) and the item description; then its handlers are
	// pressed: a slot's Move button, a tab, a drag and drop.
	public class ItemsTests : IDisposable
	{
		/// <summary>
		/// A static counter that is never reset: each Prefab call asks Resources.Load for a new
		/// name, such as StockMenuItem1 and then StockMenuItem2, and the count carries on across
		/// tests.
		/// </summary>
		static int s_prefabs;

		public void Dispose()
		{
			Engine.RethrowExceptions = false;
		}

		internal static CharacterData Hero(int gold)
		{
			// Boot.Start runs before the character is created.
			Boot.Start();
			var hero = Service.Data.CharacterManager.CreateAndAddToProfile(Env.DataSet.Get<ClassType>("warrior"), Difficulty.NORMAL);
			// The new warrior becomes the active character, the one whose stash, paper doll and
			// gold the menus show.
			Service.Data.CharacterManager.SetActive(hero);
			hero.gold = gold;
			// Switched on only after boot and character creation; Dispose turns it off again.
			Engine.RethrowExceptions = true;
			return hero;
		}

		internal static ItemData Item(string template)
		{
			ItemData item = Env.DataSet.Get<ItemTemplateType>(template).BuildItem();
			// Unlike IdentifyTests.Unidentified, the item comes back identified.
			item.Identify();
			return item;
		}

		internal static T Child<T>(Component parent, string name) where T : Component
		{
			var go = new GameObject(name);
			// Under an inactive root, as Panel and Blacksmith set up, the new component does not
			// wake until that root is activated.
			go.transform.parent = parent.transform;
			return go.AddComponent<T>();
		}

		// A prefab (an asset, outside the scene): its icons sit on sprites.
		internal static T Prefab<T>() where T : Component
		{
			var prefab = Resources.Load<T>(typeof(T).Name + ++s_prefabs);
			// A menu item prefab gets a drag-drop that points back at the item, which in turn
			// references it, plus a 3D button and a box collider. Any other type is taken to be a
			// page and gets a page drag-drop that points back at it.
			if (prefab is StockMenuItem item)
			{
				var drag = prefab.gameObject.AddComponent<StockMenuItemDragDrop>();
				Program.Set(drag, "m_item", item);
				Program.Set(item, "m_dragDrop", drag);
				Program.Set(item, "m_button", prefab.gameObject.AddComponent<UIButton3D>());
				prefab.gameObject.AddComponent<BoxCollider>();
			}
			else
				Program.Set(prefab.gameObject.AddComponent<StockMenuPageDragDrop>(), "m_page", prefab);
			Program.Wire(prefab);
			return prefab;
		}

		// Menus by name: stash, bank, doll, shop, reward; the first one is selected.
		internal static StockManager Panel(params string[] menus)
		{
			var root = new GameObject("StockPanel");
			// Kept inactive while its menus are assembled, so that no menu wakes before its
			// manager, data source, layout and prefabs are set.
			root.SetActive(false);
			var manager = root.AddComponent<StockManager>();
			var objects = new GameObject[menus.Length];
			for (int i = 0; i < menus.Length; i++)
			{
				var menu = Child<StockMenu>(manager, menus[i]);
				StockDataSource source;
				StockLayout layout;
				// Doll, shop and reward each get their own data source and layout. Any other name,
				// such as stash or bank, gets a stash source, with m_useBank true only for bank.
				switch (menus[i])
				{
				case "doll":
					source = Child<PaperDollStockDataSource>(menu, "Data");
					// Only the doll and shop layouts are passed through Program.Wire.
					layout = Program.Wire(Child<PaperDollStockLayout>(menu, "Layout"));
					break;
				case "shop":
					source = Child<ShopStockDataSource>(menu, "Data");
					layout = Program.Wire(Child<ShopStockLayout>(menu, "Layout"));
					break;
				case "reward":
					source = Child<RewardStockDataSource>(menu, "Data");
					layout = Child<RewardStockLayout>(menu, "Layout");
					break;
				default:
					source = Child<StashStockDataSource>(menu, "Data");
					Program.Set(source, "m_useBank", menus[i] == "bank");
					layout = Child<StashStockLayout>(menu, "Layout");
					// Stash and bank slots are laid out at unit size.
					Program.Set(layout, "m_itemSize", Vector2.one);
					break;
				}
				Program.Set(menu, "m_manager", manager);
				Program.Set(menu, "m_dataSource", source);
				Program.Set(menu, "m_layout", layout);
				Program.Set(menu, "m_itemPrefab", Prefab<StockMenuItem>());
				// Doll and reward menus get no page prefab; all the others do.
				if (menus[i] != "doll" && menus[i] != "reward")
					Program.Set(menu, "m_pagePrefab", Prefab<StockMenuPage>());
				Program.Set(menu, "m_dialogueBox", TitleDialogueBox.Instance);
				objects[i] = Program.Wire(menu).gameObject;
			}
			Program.Set(manager, "m_containerObjects", objects);
			// The first name passed in becomes the selected menu; for example, Panel("shop",
			// "stash") selects the shop.
			Program.Set(manager, "m_selectedMenuObject", objects[0]);
			// The description sits beside the panel and is awake before the manager's OnEnable reaches it.
			var description = new GameObject("Description");
			description.SetActive(false);
			Program.Set(description.AddComponent<StockDescription>(), "m_itemPrefab", Prefab<StockMenuItem>());
			// The inactive-then-active toggle lets m_itemPrefab be set before StockDescription
			// wakes.
			description.SetActive(true);
			Program.Set(manager, "m_description", description.GetComponent<StockDescription>());
			Program.Wire(Child<PaperDollStats>(manager, "Stats"));
			// Activating the root starts every menu with its fields set; two frames let that
			// start-up finish, so the menu items show the hero's data.
			root.SetActive(true);
			Engine.RunFrames(2);
			return manager;
		}

		internal static StockMenu Menu(StockManager manager, string name)
		{
			// Only direct children are searched, and only the names given to Panel exist, so any
			// other name ends in a NullReferenceException.
			return manager.transform.Find(name).GetComponent<StockMenu>();
		}

		internal static T Get<T>(object target, string field)
		{
			// Reads a private instance field by reflection. A private field declared on a base
			// class is not found this way, and a wrong name gives a null FieldInfo, so GetValue
			// throws NullReferenceException.
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		internal static void Press(IUIObject button)
		{
			// A single TAP event is enough to fire the button's handler.
			button.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
		}

		static void Move(StockMenu menu, int slot)
		{
			Press(Get<UIButton>(menu.GetMenuItem(slot), "m_moveButton"));
		}

		internal static void Drag(StockMenuItem from, Component onto)
		{
			// Sends Begin and then Dropped with the target's object and no movement in between, so
			// the target alone decides what the drop does.
			from.UIButton.DragDrop(EZDragDropEvent.Begin, null);
			from.UIButton.DragDrop(EZDragDropEvent.Dropped, onto.gameObject);
		}

		[Fact]
		public void AStashItemMovesFromPageOneToPageTwoAndIntoTheBank()
		{
			var hero = Hero(0);
			ItemData sword = Item("tpl_shop_sword_1");
			// Page 0, slot 3, shown as menu item 3 on the first page.
			hero.stash.Add(sword, 0, 3);
			// Page 1 must be unlocked before its tab will take the drop.
			hero.stash.GetPage(1).Unlock();
			var manager = Panel("stash", "bank");
			StockMenu stash = Menu(manager, "stash");

			// A drop onto page tab 1 puts the item in that page's first cell, (1, 0), and switches
			// the menu to page 1, where it shows as menu item 0.
			Drag(stash.GetMenuItem(3), stash.GetMenuPage(1));
			Assert.Null(hero.stash.GetSlot(0, 3).item);
			Assert.Same(sword, hero.stash.GetSlot(1, 0).item);
			Assert.Equal(1, stash.CurrentPageIndex);
			Assert.Same(sword, stash.GetMenuItem(0).Item);

			// With a bank in the panel, Move sends the stash item to bank cell (0, 0).
			Move(stash, 0);
			Assert.Empty(hero.stash.GetAll());
			Assert.Same(sword, Service.Data.GameState.Profile.bank.GetSlot(0, 0).item);
			Assert.Same(sword, Menu(manager, "bank").GetMenuItem(0).Item);
		}

		[Fact]
		public void ALockedPageIsUnlockedForItsPriceAndRefusedWhenTheGoldIsShort()
		{
			// With 1500 gold, page 1 costs 1000 (shown as "1,000") and leaves 500; page 2 asks
			// 1500, which is more than the 500 left, so it is refused.
			var hero = Hero(1500);
			StockMenu stash = Menu(Panel("stash"), "stash");
			SpriteText text = Get<SpriteText>(TitleDialogueBox.Instance, "m_text");

			Press(stash.GetMenuPage(1).UIButton);
			Assert.Contains("1,000", text.Text);
			TitleDialogueBox.Instance.OnButton1Press();
			Assert.True(hero.stash.GetPage(1).isUnlocked);
			Assert.Equal(500, hero.gold);
			Assert.True(Get<SpriteRoot>(stash.GetMenuPage(1), "m_lockedGlyph").IsHidden());
			TitleDialogueBox.Instance.OnButton1Press();

			Press(stash.GetMenuPage(2).UIButton);
			Assert.Contains("1,500", text.Text);
			TitleDialogueBox.Instance.OnButton1Press();
			Assert.False(hero.stash.GetPage(2).isUnlocked);
			Assert.Equal(500, hero.gold);
			// Confirming without enough gold replaces the dialogue text with
			// ITEM_RESTRICTION_FUNDS and changes neither the page nor the gold.
			Assert.Equal(Service.GetLocalisedString("ITEM_RESTRICTION_FUNDS"), text.Text);
		}

		[Fact]
		public void AWeaponAndAnArmourAreEquippedAndUnequippedAndTheStatsFollow()
		{
			var hero = Hero(0);
			ItemData sword = Item("tpl_shop_sword_1"), vest = Item("tpl_shop_chest_1");
			// The weapon the new warrior starts with on the paper doll.
			ItemData baseSword = hero.paperDoll.items.Find(i => i is WeaponData);
			// "of Haste": +10% attack speed.
			sword.attributes.Add(Env.DataSet.Get<AttributeType>("suf_weapon_1"));
			hero.stash.Add(sword, 0, 0);
			hero.stash.Add(vest, 0, 1);
			var manager = Panel("stash", "doll");
			StockMenu stash = Menu(manager, "stash"), doll = Menu(manager, "doll");
			var stats = manager.GetComponentInChildren<PaperDollStats>();
			Func<string, string> stat = name => Get<SpriteText>(stats, name).Text;
			// The unequipped readings are taken first, so the later comparisons show a change.
			string damage = stat("m_damageStat"), armour = stat("m_armourStat");

			Assert.Equal(Service.GetLocalisedString("STOCK_OP_EQUIP"), Get<UIButton>(stash.GetMenuItem(0), "m_moveButton").Text);
			Move(stash, 0);
			Move(stash, 1);
			// One step of 1/30 s lets the stats panel refresh after the moves.
			Engine.Step(1f / 30f);
			Assert.Same(sword, doll.GetMenuItem((int)PaperDollSlot.RightHand).Item);
			Assert.Contains(sword, hero.paperDoll.items);
			Assert.Contains(vest, hero.paperDoll.items);
			// The replaced starting weapon takes the cell the new sword left, (0, 0).
			Assert.Same(baseSword, hero.stash.GetSlot(0, 0).item);
			// Damage 4 to 5 raised by 10% (its prefix), at speed 1 raised by 10%: 4.95 x 1.1.
			Assert.InRange(float.Parse(stat("m_damageStat")), 5.4f, 5.5f);
			string equippedArmour = stat("m_armourStat");
			Assert.NotEqual(armour, equippedArmour);

			// Moving doll items back sends them into the stash; the vest goes first, then the
			// sword.
			Move(doll, (int)PaperDollSlot.UpperBody);
			Move(doll, (int)PaperDollSlot.RightHand);
			Engine.Step(1f / 30f);
			Assert.DoesNotContain(vest, hero.paperDoll.items);
			Assert.Contains(vest, hero.stash.GetAll());
			Assert.Contains(sword, hero.stash.GetAll());
			Assert.Null(doll.GetMenuItem((int)PaperDollSlot.RightHand).Item);
			Assert.NotEqual(equippedArmour, stat("m_armourStat"));
			// With no weapon on the doll (the starting one is still in the stash), damage reads 0.
			Assert.Equal(0f, float.Parse(stat("m_damageStat")));
		}

		[Fact]
		public void AShopItemIsBoughtIntoTheStashAndOneIsSoldForItsSellValue()
		{
			var hero = Hero(1000);
			ItemData old = Item("tpl_shop_helm_1");
			hero.stash.Add(old, 0, 5);
			var manager = Panel("shop", "stash");
			StockMenu shop = Menu(manager, "shop"), stash = Menu(manager, "stash");
			// The offered item is read before the purchase, for its price and name.
			ItemData wares = shop.GetMenuItem(0).Item;

			// Move on a shop item buys it into the first free stash cell, (0, 0), since the old
			// helm sits in cell 5.
			Move(shop, 0);
			Assert.Equal(1000 - wares.goldValue.Value, hero.gold);
			// The stash item is compared by name, not by reference, with the shop's item.
			Assert.Equal(wares.name, hero.stash.GetSlot(0, 0).item.name);

			// The gold and the sell value are both read before the sale, so the gain can be
			// checked exactly.
			int gold = hero.gold, value = Service.Data.StoreService.GetSellValue(old).Value;
			Assert.True(value > 0);
			// With a shop in the panel, Move on a stash item sells it.
			Move(stash, 5);
			Assert.Equal(gold + value, hero.gold);
			Assert.Null(hero.stash.GetSlot(0, 5).item);
		}

		[Fact]
		public void AnExpiredShopIsRestockedWhenItOpens()
		{
			var hero = Hero(0);
			StoreData store = hero.store;
			var manager = Panel("shop", "stash");
			// The panel is closed for a frame and server time is moved past restockPeriod + 60, so
			// the store has expired when the panel opens again.
			manager.gameObject.SetActive(false);
			Engine.Step(1f / 30f);
			Env.Clock.CalculateServerOffset(DateTime.UtcNow.AddSeconds(GameProperties.Instance.store.restockPeriod + 60));
			manager.gameObject.SetActive(true);
			Engine.RunFrames(2);

			// Restocking replaces the store object rather than changing it in place.
			Assert.NotSame(store, hero.store);
			Assert.False(hero.store.isExpired);
			Assert.Same(hero.store.GetItem(0, 0), Menu(manager, "shop").GetMenuItem(0).Item);
		}

		[Fact]
		public void AQuestRewardIsCollectedIntoTheStash()
		{
			var hero = Hero(0);
			ItemData reward = Item("tpl_reward_sword_1");
			// The reward menu reads its item from Quest.Instance.ItemRewardContainer, which Move
			// then clears.
			Quest.Instance = Program.Add<Quest>("Quest");
			Quest.Instance.ItemRewardContainer = reward;
			var manager = Panel("reward", "stash");

			Move(Menu(manager, "reward"), 0);
			Assert.Null(Quest.Instance.ItemRewardContainer);
			Assert.Same(reward, hero.stash.GetSlot(0, 0).item);
			Assert.Same(reward, Menu(manager, "stash").GetMenuItem(0).Item);
		}

		[Fact]
		public void TheDescriptionShowsTheSelectedItem()
		{
			var hero = Hero(0);
			ItemData sword = Item("tpl_shop_sword_1"), vest = Item("tpl_shop_chest_1");
			hero.stash.Add(sword, 0, 0);
			hero.stash.Add(vest, 0, 1);
			var manager = Panel("stash");
			// The description's own item display: the same object throughout, whose Item follows
			// the selection; at first it shows the first stash item.
			var shown = Get<StockMenuItem>(Get<StockDescription>(manager, "m_description"), "m_item");
			Assert.Same(sword, shown.Item);

			// Pressing a menu item's button selects it, and the description shows it, name
			// included.
			Press(Menu(manager, "stash").GetMenuItem(1).UIButton);
			Assert.Same(vest, shown.Item);
			Assert.Equal(vest.name, Get<SpriteText>(shown, "m_name").Text);
		}

		[Fact]
		public void AFullStashTakesNoPurchase()
		{
			var hero = Hero(1000);
			// Every cell of page 0 is filled, so no purchase has anywhere to go.
			for (int i = 0; i < StashPageData.PageSize; i++)
				hero.stash.Add(Item("tpl_shop_helm_1"), 0, i);
			var manager = Panel("shop", "stash");
			StockMenu shop = Menu(manager, "shop"), stash = Menu(manager, "stash");
			ItemData kept = hero.stash.GetSlot(0, 0).item;

			// With the stash full, the shop item's Move button is hidden, and a drag is refused as
			// well, taking no gold and displacing nothing.
			Assert.True(Get<UIButton>(shop.GetMenuItem(0), "m_moveButton").IsHidden());
			Drag(shop.GetMenuItem(0), stash.GetMenuItem(0));
			Assert.Equal(1000, hero.gold);
			Assert.Same(kept, hero.stash.GetSlot(0, 0).item);
		}

		[Fact]
		public void AnItemTheClassCannotEquipStaysInTheStash()
		{
			var hero = Hero(0);
			ItemData staff = Item("tpl_shop_staff_1");
			hero.stash.Add(staff, 0, 0);
			var manager = Panel("stash", "doll");
			StockMenu stash = Menu(manager, "stash");

			// The warrior cannot equip a staff: Move is hidden, the restriction button is enabled,
			// and a drop onto the right hand leaves the staff in the stash.
			Assert.True(Get<UIButton>(stash.GetMenuItem(0), "m_moveButton").IsHidden());
			Assert.True(Get<UIButton>(stash.GetMenuItem(0), "m_restrictButton").controlIsEnabled);
			Drag(stash.GetMenuItem(0), Menu(manager, "doll").GetMenuItem((int)PaperDollSlot.RightHand));
			Assert.Same(staff, hero.stash.GetSlot(0, 0).item);
			Assert.DoesNotContain(staff, hero.paperDoll.items);
		}

		[Fact]
		public void WithoutEnoughGoldNothingIsBought()
		{
			var hero = Hero(10);
			var manager = Panel("shop", "stash");
			StockMenu shop = Menu(manager, "shop");

			// With 10 gold the Move button is hidden and the price is drawn in the item's invalid
			// text colour; a drag buys nothing either.
			Assert.True(Get<UIButton>(shop.GetMenuItem(0), "m_moveButton").IsHidden());
			Assert.Equal(Get<Color>(shop.GetMenuItem(0), "m_invalidTextColor"), Get<SpriteText>(shop.GetMenuItem(0), "m_value").Color);
			Drag(shop.GetMenuItem(0), Menu(manager, "stash").GetMenuItem(0));
			Assert.Equal(10, hero.gold);
			Assert.Empty(hero.stash.GetAll());
		}

		[Fact]
		public void ADropOntoAnOccupiedSlotSwapsTheTwo()
		{
			var hero = Hero(0);
			ItemData sword = Item("tpl_shop_sword_1"), vest = Item("tpl_shop_chest_1");
			hero.stash.Add(sword, 0, 0);
			hero.stash.Add(vest, 0, 1);
			StockMenu stash = Menu(Panel("stash"), "stash");

			// A drop onto an occupied cell swaps the two items in the data as well as in the menu.
			Drag(stash.GetMenuItem(0), stash.GetMenuItem(1));
			Assert.Same(vest, hero.stash.GetSlot(0, 0).item);
			Assert.Same(sword, hero.stash.GetSlot(0, 1).item);
			Assert.Same(sword, stash.GetMenuItem(1).Item);
		}
	}
}
