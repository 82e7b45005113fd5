using System;
using System.Linq;
using Core;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Friends and mail, against the server stand-in. The tavern is built as the title scene holds it: the
	// stash panel of the item screens, the friends list with its button prefab (a list item with a mailbox slot) and
	// the friend's info panel; opening it lists the friends and fetches the mail.
	public class FriendsTests : ServerTestBase
	{
		/// <summary>
		/// Counter for the button prefab's name: the first Tavern call loads FriendButton1, the
		/// next FriendButton2, so each tavern is built from its own button.
		/// </summary>
		static int s_prefabs;

		static T Get<T>(object target, string field)
		{
			return ItemsTests.Get<T>(target, field);
		}

		// Two registered devices whose profiles are friends: the first has a level 3 mage; the second, left running,
		// a warrior with a sword in his stash. Returns the first device's folder.
		string Friends(out Guid first)
		{
			// The first device is registered and its mage is committed before the second device
			// starts, so the server holds both profiles.
			string root = Device();
			Service.Data.CharacterManager.CreateAndAddToProfile(Env.DataSet.Get<ClassType>("mage"), Difficulty.NORMAL).level = 3;
			Commit(CommitPolicyType.CreateCharacter);
			first = Game.ProfileId;
			// The second device gets a new folder and becomes the running game, so Game.ProfileId
			// now refers to the warrior's profile.
			Device();
			Service.Data.CharacterManager.CreateAndAddToProfile(Env.DataSet.Get<ClassType>("warrior"), Difficulty.NORMAL)
				.stash.Add(Env.DataSet.Get<ItemTemplateType>("tpl_shop_sword_1").BuildItem(), 0, 0);
			Commit(CommitPolicyType.CreateCharacter);
			// The null check result means the profile check ran without error after the server
			// made the two profiles friends.
			server.MakeFriends(first, Game.ProfileId);
			Assert.Null(Check());
			return root;
		}

		static FriendList Tavern()
		{
			var button = Resources.Load<FriendButton>("FriendButton" + ++s_prefabs);
			Program.Set(button, "m_button", button.gameObject.AddComponent<UIListItem>());
			var mailbox = Program.Add<Mailbox>("Mailbox");
			mailbox.transform.parent = button.transform;
			var slot = ItemsTests.Prefab<StockMenuItem>();
			slot.transform.parent = mailbox.transform;
			Program.Set(mailbox, "m_menuItem", slot);
			Program.Set(button, "m_mailbox", mailbox);
			Program.Wire(button);
			Get<Icon>(button, "m_examineIcon").gameObject.AddComponent<SpriteRoot>().gameObject.AddComponent<MeshRenderer>();

			// The tavern stays inactive while its fields are set, so its components only start
			// when the wiring is complete.
			var tavern = new GameObject("Tavern");
			tavern.SetActive(false);
			var list = Program.Add<FriendList>("FriendList");
			list.transform.parent = tavern.transform;
			Program.Set(list, "m_stockManager", ItemsTests.Panel("stash"));
			Program.Set(list, "m_buttonPrefab", button);
			Program.Set(list, "m_friendInfoPanel", Program.Wire(Program.Add<FriendInfoPanel>("FriendInfo")));
			Program.Wire(list);
			Program.Set(tavern.AddComponent<TavernMenu>(), "m_friendList", list);
			// Exceptions thrown by scripts are rethrown here so that they fail the test.
			// ServerTestBase.Dispose turns this off again.
			Engine.RethrowExceptions = true;
			tavern.SetActive(true);
			// One frame lets the activated tavern start, which lists the friends and begins the
			// mail fetch.
			Engine.RunFrames(1);
			return list;
		}

		static FriendButton[] Buttons(FriendList list)
		{
			var scroll = Get<UIScrollList>(list, "m_scrollList");
			return Enumerable.Range(0, scroll.Count).Select(i => scroll.GetItem(i).gameObject.GetComponent<FriendButton>()).ToArray();
		}

		static StockMenu Stash(FriendList list)
		{
			return Get<StockManager>(list, "m_stockManager").GetComponentInChildren<StockMenu>();
		}

		// Drops the stash's first item on the friend's mailbox and waits for the send to end.
		static void DropOnMailbox(FriendList list)
		{
			ItemsTests.Drag(Stash(list).GetMenuItem(0), Get<StockMenuItem>(Buttons(list)[0].Mailbox, "m_menuItem"));
			// The send is still running right after the drop, which shows it is asynchronous.
			Assert.True(Service.Data.MailService.isSending);
			Assert.True(Program.RunUntil(() => !Service.Data.MailService.isSending, 10));
		}

		[Fact]
		public void TheTavernListsTheFriendAndTheInfoPanelShowsTheirHeroes()
		{
			Friends(out Guid first);
			FriendList list = Tavern();

			FriendButton button = Buttons(list).Single();
			Assert.Equal(first, button.Friend.profileId);
			ItemsTests.Press(button.Button);
			// Pressing the friend's button makes the friend's mailbox the target for stash moves.
			Assert.Same(button.Mailbox.gameObject, Get<StockManager>(list, "m_stockManager").VariableContainer);

			ItemsTests.Press(Get<ControlBase>(button, "m_examineButton"));
			var info = Get<FriendInfoPanel>(list, "m_friendInfoPanel");
			Assert.Equal(UIBistateInteractivePanel.STATE.SHOWING, Get<UIBistateInteractivePanel>(info, "m_panel").State);
			Assert.Equal("Mage - Level 3", Get<SpriteText>(Get<FriendCharacterList>(info, "m_friendCharacterList"), "m_classNameText").Text);
		}

		[Fact]
		public void AnItemDroppedOnTheMailboxLeavesTheStashAndReachesTheFriendsInbox()
		{
			string root = Friends(out Guid first);
			Guid second = Game.ProfileId;
			StashData stash = Game.Profile.activeCharacter.stash;
			ItemData sword = stash.GetSlot(0, 0).item;

			DropOnMailbox(Tavern());
			Assert.Null(stash.GetSlot(0, 0).item);
			// The server holds the mail until the recipient fetches it.
			Assert.Single(server.GetProfile(first).Mail);

			// The friend starts offline (else the start's profile check brings the mail), then opens the tavern.
			server.Stop();
			Boot.Start(root);
			// The server restarts at the same address the device already uses.
			server.Start(server.Url);
			// No mailbox yet, which proves the mail arrives only when the tavern is opened.
			Assert.Null(Game.Profile.GetMailbox(second));
			Tavern();
			// The wait also covers the commit that follows the fetch.
			Assert.True(Program.RunUntil(() => Game.Profile.GetMailbox(second) != null && !Game.CommitInProgress, 10));
			Assert.Equal(sword.name, Game.Profile.GetMailbox(second).mail.Single().attachment.name);
			// The fetch removes the mail from the server.
			Assert.Empty(server.GetProfile(first).Mail);
		}

		[Fact]
		public void ASecondMoveToTheMailboxWhileTheFirstIsSentLeavesItsItemAndTheFirstLeavesTheStash()
		{
			Friends(out Guid first);
			StashData stash = Game.Profile.activeCharacter.stash;
			stash.Add(Env.DataSet.Get<ItemTemplateType>("tpl_shop_sword_1").BuildItem(), 0, 1);
			FriendList list = Tavern();
			ItemsTests.Press(Buttons(list).Single().Button);
			// Each item is selected, then moved from the description.
			var shown = Get<StockMenuItem>(Get<StockDescription>(Get<StockManager>(list, "m_stockManager"), "m_description"), "m_item");
			Action<int> move = slot => {
				ItemsTests.Press(Stash(list).GetMenuItem(slot).UIButton);
				ItemsTests.Press(Get<UIButton>(shown, "m_moveButton"));
			};

			move(0);
			Assert.True(Service.Data.MailService.isSending);
			// This move happens while the first send is still in flight. The test expects it to
			// leave its item in slot (0,1).
			move(1);
			Assert.True(Program.RunUntil(() => !Service.Data.MailService.isSending, 10));
			Assert.Null(stash.GetSlot(0, 0).item);
			Assert.NotNull(stash.GetSlot(0, 1).item);
			Assert.Single(server.GetProfile(first).Mail);
		}

		[Fact]
		public void AGiftSentWhileAwayAddsItsGoldAtTheNextStart()
		{
			string root = Device();
			int gold = Service.Data.CharacterManager.CreateAndAddToProfile().gold, credits = Game.Profile.classCredits;
			Commit(CommitPolicyType.CreateCharacter);
			// The gift adds 100 gold and 1 class credit for the profile while the device is not
			// running.
			server.SendGift(Game.ProfileId, 100, 1);

			Boot.Start(root);
			Assert.True(Program.RunUntil(() => Game.hasVerifiedProfile && !Game.CommitInProgress, 10));
			Assert.Equal(gold + 100, Game.Profile.characters.Single().gold);
			Assert.Equal(credits + 1, Game.Profile.classCredits);
		}

		[Fact]
		public void WithoutFriendsTheListIsEmptyAndNoMailboxTakesItems()
		{
			Device();
			Service.Data.CharacterManager.CreateAndAddToProfile();
			// The sentinel tells "no callback yet" apart from a callback with a null error.
			string fetched = "unset";
			Service.Data.MailService.OnFetchMailComplete += error => fetched = error;
			FriendList list = Tavern();

			Assert.Empty(Buttons(list));
			Assert.Null(Get<StockManager>(list, "m_stockManager").VariableContainer);
			Assert.True(Program.RunUntil(() => fetched != "unset", 10));
			Assert.Null(fetched);
		}

		[Fact]
		public void AMailTheServerRefusesOrNeverGetsKeepsTheItem()
		{
			Friends(out Guid first);
			ItemData sword = Game.Profile.activeCharacter.stash.GetSlot(0, 0).item;
			FriendData friend = Game.Profile.friends.Single();
			Guid token = friend.publicToken;
			// With the token emptied, the first drop covers the refused case. After the token is
			// restored and the server stopped, the second drop covers the case where the mail
			// never reaches the server.
			friend.publicToken = Guid.Empty;
			FriendList list = Tavern();

			DropOnMailbox(list);
			Assert.Same(sword, Game.Profile.activeCharacter.stash.GetSlot(0, 0).item);
			Assert.Empty(server.GetProfile(first).Mail);

			friend.publicToken = token;
			server.Stop();
			DropOnMailbox(list);
			Assert.Same(sword, Game.Profile.activeCharacter.stash.GetSlot(0, 0).item);
			// Both the stash data and the stash view still hold the same sword object.
			Assert.Same(sword, Stash(list).GetMenuItem(0).Item);
		}
	}
}
