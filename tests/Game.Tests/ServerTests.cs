using System;
using System.IO;
using System.Linq;
using Core;
using GameServer;
using MelviNex.DataEntities;
using MelviNex.GameState;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The profile against the game's server stand-in, on a free loopback port. It serves the data set with its own
	// address, so a device that has taken the data-set update talks to it.
	public class ServerTests : ServerTestBase
	{
		[Fact]
		public void ANewInstallTakesTheDataSetRegistersAndRestartsIntoANewerOne()
		{
			Device();

			Assert.Equal(server.DataSetChecksum, MelviNexDataSet.Checksum);
			Assert.Equal(server.Url, GameProperties.Instance.server.url);
			Assert.True(Game.isRegistered);
			Assert.Equal(1, OnServer.SaveCount);
			Assert.Equal("title", Application.loadedLevelName);

			// The server switches to a newer data set; it reads its data folder when it starts.
			string file = Path.Combine(server.DataFolder, "json_datastore_GameProperties.store");
			File.WriteAllText(file, File.ReadAllText(file).Replace("\"dataSetVersion\":1", "\"dataSetVersion\":2"));
			server.DataSetVersion = 2;
			server.Stop();
			server.Start(server.Url);
			Assert.Equal("Data update required", Check());
			Application.LoadLevel("title");
			Assert.True(Program.RunUntil(() => TitleDialogueBox.Instance && TitleDialogueBox.Instance.Panel.IsShowing, 10));

			TitleDialogueBox.Instance.OnButton1Press();

			Assert.True(Program.RunUntil(Program.TitleStarted, 10));
			Assert.Equal(server.DataSetChecksum, MelviNexDataSet.Checksum);
			Assert.Equal(2, GameProperties.Instance.server.dataSetVersion);
			Assert.False(Game.DataUpdateRequired);
		}

		[Fact]
		public void CommitsReachTheServerAsTheirPolicySays()
		{
			Device();
			Commit(CommitPolicyType.LocalOnly);
			Assert.Equal(1, OnServer.SaveCount);

			Commit(CommitPolicyType.Immediate);
			Assert.Equal(2, OnServer.SaveCount);
			Assert.Equal(OnServer.LastSaveUtc.Value.Ticks, GameStateManager.LastSaveUTC.Value.Ticks);

			int second = 0;
			Game.Commit(CommitPolicyType.Immediate, null);
			Game.Commit(CommitPolicyType.Shop, () => second++);
			Assert.True(Program.RunUntil(() => !Game.CommitInProgress, 10));
			Assert.Equal(3, OnServer.SaveCount);
			Assert.Equal(0, second);
		}

		[Fact]
		public void RevertingBringsBackTheServerCopy()
		{
			Device();
			Game.Profile.classCredits += 7;
			Commit(CommitPolicyType.LocalOnly);
			string reverted = "unset";
			Game.OnRevertToServerComplete += error => reverted = error;

			Game.RevertToServer();

			Assert.True(Program.RunUntil(() => reverted != "unset", 10));
			Assert.Null(reverted);
			Assert.Equal(0, Game.Profile.classCredits);
			Assert.Equal(1, OnServer.PrivateDownloads);
		}

		[Fact]
		public void AReinstallFindsItsProfileThroughTheCloud()
		{
			string root = Device();
			Guid id = Game.ProfileId;
			Game.SyncWithCloud();
			foreach (string file in Directory.GetFiles(Path.Combine(root, "persistent")).Where(f => Path.GetFileName(f) != "cloud.store"))
				File.Delete(file);
			Directory.Delete(Path.Combine(root, "cache"), true);

			Device(root);

			Assert.Equal(id, Game.ProfileId);
			Assert.Single(server.Profiles);
		}

		[Fact]
		public void FriendsMailAndGiftsReachTheOtherProfile()
		{
			string first = Device();
			Service.Data.CharacterManager.CreateAndAddToProfile();
			Commit(CommitPolicyType.CreateCharacter);
			Guid firstId = Game.ProfileId;
			Device();
			Service.Data.CharacterManager.CreateAndAddToProfile();
			Commit(CommitPolicyType.CreateCharacter);
			server.MakeFriends(firstId, Game.ProfileId);

			Assert.Null(Check());
			var friend = Game.Profile.friends.Single(f => f.profileId == firstId);
			var sword = Game.Profile.characters[0].paperDoll.items[0];
			string sent = "unset";
			Service.Data.MailService.OnSendMailComplete += (error, to, attachment) => sent = error;
			Service.Data.MailService.SendMail(friend, sword);
			Assert.True(Program.RunUntil(() => sent != "unset", 10));
			Assert.Null(sent);

			Boot.Start(first);
			string fetched = "unset";
			Service.Data.MailService.OnFetchMailComplete += error => fetched = error;
			Service.Data.MailService.FetchMail();
			Assert.True(Program.RunUntil(() => fetched != "unset" && !Game.CommitInProgress, 10));
			Assert.Equal(sword.name, Game.Profile.mail.Single().mail.Single().attachment.name);

			int gold = Game.Profile.characters[0].gold;
			server.SendGift(firstId, 100, 0);
			Assert.Null(Check());
			Assert.Equal(gold + 100, Game.Profile.characters[0].gold);
		}

		[Fact]
		public void ServerErrorsEndTheCheckAndHoldSavesBack()
		{
			Device();
			string address = GameProperties.Instance.server.url;
			GameProperties.Instance.server.url = GameServerStandIn.FreeLoopbackPrefix();
			Assert.Equal("badResponse", Check());
			Assert.False(Game.hasVerifiedProfile);
			GameProperties.Instance.server.url = address;

			Core.Remoting.Response<MelviNex.Services.Remoting.Results.Profile.ProfileStatusResult> reply = null;
			Service.Remote.ProfileService.GetProfileStatus(Game.ProfileId, Guid.NewGuid(), 1, "dev", Env.DeviceType, r => reply = r, e => { });
			Assert.True(Program.RunUntil(() => reply != null, 10));
			Assert.False(reply.Ok);
			Assert.Equal("InvalidAccountToken", reply.ErrorCode);

			Commit(CommitPolicyType.Immediate);
			Assert.Equal(1, OnServer.SaveCount);
		}
	}
}
