/*
 * Checks audio, object pools, adverts and analytics through the running game's singletons.
 * StartSound gives the music prefabs their clips and then rebuilds the sound manager through
 * TitleManager. A test that needs saved volumes read afresh therefore first destroys the manager
 * that Boot.Start made. Channel volumes come from PlayerPrefs that are set before that rebuild,
 * and each channel multiplies the own volume of every sound on it. StartAds builds an AdManager on
 * an inactive object so its advert can be set first; its single step schedules the marketing
 * reminders that the advert tests read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Marketing;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Sound and music, object pools, adverts and marketing reminders, analytics events.
	public class SoundTests
	{
		// The title scene's sound manager made again by its TitleManager (a global singleton), its music given clips: a
		// title track of 60 s, and a game track that plays a playlist of two 1 s clips.
		static SoundManager StartSound()
		{
			// The clip is set on the prefab's source, so the instance that InstantiateSingletons
			// makes has a 60 s title clip.
			Resources.Load<SoundInstance>("Music/title").AudioSource.clip = new AudioClip { name = "title", length = 60f };
			var playlist = Resources.Load<SoundInstance>("Music/game").GetComponent<Playlist>();
			// Two 1 s clips let the playlist move on within a short run of frames. With
			// m_randStart off, the order is "one" then "two".
			Program.Set(playlist, "m_playlist", new[] { new AudioClip { name = "one", length = 1f }, new AudioClip { name = "two", length = 1f } });
			Program.Set(playlist, "m_randStart", false);
			TitleManager.Instance.InstantiateSingletons();
			// One frame lets the new singletons run their start-up before the manager is returned.
			Engine.Step(1f / 30f);
			return SoundManager.Instance;
		}

		[Fact]
		public void SavedChannelVolumesAreRestoredAndApplied()
		{
			Boot.Start();
			// These keys are saved before the manager exists and are read when StartSound builds
			// it. UI has no saved value and stays at 1.
			PlayerPrefs.SetFloat("audioGame", 0.5f);
			PlayerPrefs.SetFloat("audioMusic", 0.25f);
			// A sound enabled while there is no sound manager yet.
			UnityEngine.Object.DestroyImmediate(SoundManager.Instance.gameObject);
			// The object is built inactive so the source's 0.8 is in place before the
			// SoundInstance first runs on activation.
			var footstep = new GameObject("Footstep");
			footstep.SetActive(false);
			footstep.AddComponent<AudioSource>().volume = 0.8f;
			var early = footstep.AddComponent<SoundInstance>();
			footstep.SetActive(true);
			// With no manager to apply a channel, the sound is silenced.
			Assert.Equal(0f, early.AudioSource.volume);
			AudioListener.volume = 0.7f;

			var sound = StartSound();

			Assert.Equal(0.5f, sound.GetChannelByType(SoundChannel.Type.Gameplay).Volume);
			Assert.Equal(1f, sound.GetChannelByType(SoundChannel.Type.UI).Volume);
			// The channel applies once the manager starts: 0.8 × 0.5 = 0.4. After the change below
			// it becomes 0.8 × 0.25 = 0.2.
			Assert.Equal(0.4f, early.AudioSource.volume, 3);
			sound.GetChannelByType(SoundChannel.Type.Gameplay).Volume = 0.25f;
			Assert.Equal(0.2f, early.AudioSource.volume, 3);

			// Disabling the manager mutes the listener, and enabling it brings back the 0.7 the
			// listener held before.
			sound.enabled = false;
			Assert.Equal(0f, AudioListener.volume);
			sound.enabled = true;
			Assert.Equal(0.7f, AudioListener.volume);
		}

		[Fact]
		public void AnEffectSoundPlaysAtItsEventsVolumeScaledByTheGameplayChannel()
		{
			Arena.Build("warrior", "auto_sword");
			var channel = SoundManager.Instance.GetChannelByType(SoundChannel.Type.Gameplay);
			channel.Volume = 0.25f;
			// The hurt sound gets a SoundInstance and becomes the goblin's effect for damage_inc,
			// so a hit spawns it under the enemy.
			var hurt = Resources.Load<GameObject>("Sound/hurt").AddComponent<SoundInstance>();
			Resources.Load<GameObject>("model_goblin_grunt/effects").GetComponent<EffectSet>().effects = new[] { new EffectSet.Effect { eventName = "damage_inc", prefab = hurt.transform } };
			var enemy = Arena.Enemy("goblin_grunt", new Vector3(0, 0, 20));

			// 7 of its 30 health: the event's volume is 1 - 23 / 30 * 0.75.
			enemy.Destroyable.TakeDamage(Player.Instance.Targetable, 7, null, false, false);
			var sound = enemy.GetComponentInChildren<SoundInstance>();
			// 0.25 × 0.425 = 0.10625. The volume follows later channel changes: 0.5 × 0.425 =
			// 0.2125.
			Assert.Equal(0.25f * 0.425f, sound.AudioSource.volume, 3);
			channel.Volume = 0.5f;
			Assert.Equal(0.5f * 0.425f, sound.AudioSource.volume, 3);
		}

		[Fact]
		public void MusicCrossFadesWithTheSceneAndThePlaylistAdvances()
		{
			Boot.Start();
			// Only the music volume is saved, so 0.5 becomes the full volume of both tracks.
			PlayerPrefs.SetFloat("audioMusic", 0.5f);
			Engine.RegisterScene("sound_test_level", () => { });
			UnityEngine.Object.DestroyImmediate(SoundManager.Instance.gameObject);
			// The old manager is destroyed so StartSound makes a new one that reads the saved 0.5.
			var music = StartSound().GetComponentInChildren<Music>();
			var title = music.transform.Find("title").GetComponent<AudioSource>();
			// Twenty frames let the title track fade up to the channel's 0.5.
			Engine.RunFrames(20);
			Assert.True(title.isPlaying);
			Assert.Equal(0.5f, title.volume, 3);

			// The new scene keeps the same Music object and switches tracks. The title source ends
			// inactive and stopped, and the game source plays its first clip at 0.5.
			Application.LoadLevel("sound_test_level");
			Engine.RunFrames(20);
			Assert.Same(music, SoundManager.Instance.GetComponentInChildren<Music>());
			Assert.False(title.gameObject.activeSelf);
			Assert.False(title.isPlaying);
			var game = music.transform.Find("game").GetComponent<AudioSource>();
			Assert.True(game.isPlaying);
			Assert.Equal("one", game.clip.name);
			Assert.Equal(0.5f, game.volume, 3);

			// The playlist advances when each 1 s clip ends and wraps from the last clip back to
			// the first.
			Engine.RunFrames(30);
			Assert.True(game.isPlaying);
			Assert.Equal("two", game.clip.name);
			Engine.RunFrames(31);
			Assert.Equal("one", game.clip.name);
		}

		[Fact]
		public void APooledProjectileIsGivenBackAndReused()
		{
			Boot.Start();
			// The booted scene has no pool manager, so one is added before any pool is asked for.
			Program.Add<PoolManager>("PoolManager");
			var prefab = Resources.Load<Projectile>("Projectiles/arrow");
			// A zero time-out makes the arrow expire on its first step and return to its pool.
			prefab.timeOut = 0f;
			// Indexing the manager by prefab gives that prefab's pool.
			var pool = PoolManager.Instance[prefab];

			var arrow = pool.Get(Vector3.zero, Quaternion.identity) as Projectile;
			Assert.NotNull(arrow);
			Engine.Step(1f / 30f);

			// A returned object is deactivated and parented under its pool.
			Assert.False(arrow.gameObject.activeSelf);
			Assert.Same(pool.transform, arrow.transform.parent);
			// Getting again hands back the same arrow: active, unparented, at the requested
			// position, and the pool is left with no children.
			var again = pool.Get(new Vector3(1f, 2f, 3f), Quaternion.identity) as Projectile;
			Assert.Same(arrow, again);
			Assert.True(again.gameObject.activeSelf);
			Assert.Null(again.transform.parent);
			Assert.Equal(new Vector3(1f, 2f, 3f), again.transform.position);
			Assert.Equal(0, pool.transform.childCount);
		}

		[Fact]
		public void AnEmptyPoolGrowsAndObjectsWithATrailAreDestroyedNotPooled()
		{
			Boot.Start();
			Program.Add<PoolManager>("PoolManager");
			var prefab = Resources.Load<GameObject>("Effects/spark");
			var pool = PoolManager.Instance[prefab];

			// With nothing pooled, each Get makes a new instance.
			var a = (GameObject)pool.Get();
			var b = (GameObject)pool.Get();
			Assert.NotSame(a, b);
			// ObjectUtils.Destroy sends pooled objects back to their pool instead of destroying
			// them, so both become the pool's children.
			ObjectUtils.Destroy(a);
			ObjectUtils.Destroy(b);
			Assert.Equal(2, pool.transform.childCount);
			// Here the first object given back is the first handed out, which leaves one child.
			Assert.Same(a, pool.Get());
			Assert.Equal(1, pool.transform.childCount);

			var trailPrefab = Resources.Load<TrailRenderer>("Effects/trail");
			// A trail object gets no PoolItem, so Destroy really destroys it; after a step,
			// Unity's null check sees it gone.
			var trail = (TrailRenderer)PoolManager.Instance[trailPrefab].Get();
			Assert.Null(trail.GetComponent<PoolItem>());
			ObjectUtils.Destroy(trail.gameObject);
			Engine.Step(1f / 30f);
			Assert.True(trail == null);
		}

		static AdManager StartAds()
		{
			// The object is inactive so the AdManager does not start before its advert field is
			// set by reflection.
			var go = new GameObject("AdManager");
			go.SetActive(false);
			var ads = go.AddComponent<AdManager>();
			var advert = Program.Wire(go.AddComponent<AdvertFullScreen>());
			Program.Set(ads, "m_advertFullScreen", advert);
			go.SetActive(true);
			// This step lets the manager start, which schedules the reminders.
			Engine.Step(1f / 30f);
			return ads;
		}

		[Fact]
		public void MarketingRemindersAreScheduledAndTheAdvertIsShownClickedAndRecorded()
		{
			Boot.Start();
			// The network is set reachable before StartAds, so the manager starts with it
			// reachable.
			Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			var ads = StartAds();

			// Reads back the texts of the scheduled local notifications.
			var reminders = Env.LocalNotifier.getNotifications().Select(n => n.text).ToList();
			Assert.Equal(new[] { "Try the Mage for free!", "The Mage is on sale today!", "New quests await in the dungeon!" }, reminders);
			// A PlayerPrefs key named after the trial promotion is set alongside its reminder.
			Assert.True(PlayerPrefs.HasKey("mk_trial_mage"));

			var trial = Env.DataSet.Get<MarketingType>("mk_trial_mage");
			Directory.CreateDirectory(ads.m_imageCachePath);
			// The image was downloaded before (the cache is keyed by the url's hash): a PNG header of 64 x 32.
			var png = new byte[24];
			"\x89PNG".Select(c => (byte)c).ToArray().CopyTo(png, 0);
			// In the PNG layout, width and height are big-endian 4-byte fields ending at bytes 19
			// and 23, so these single bytes give 64 and 32.
			png[19] = 64;
			png[23] = 32;
			// The file is named by the cache folder plus the url's hash code, so the advert finds
			// its image here.
			File.WriteAllBytes(ads.m_imageCachePath + trial.imageUrl.GetHashCode(), png);
			var advert = ads.FullScreenAdvert;
			var image = advert.transform.Find("m_image").GetComponent<MeshRenderer>();

			// Showing the trial advert succeeds. RunUntil then waits up to 5 for the cached image
			// to load as its texture, and the image ends fully opaque.
			Assert.True(ads.ShowFullScreen<ClassTrialMarketingType>(false, false));
			Assert.True(ads.isShowingAd);
			Assert.Same(trial, advert.MarketingType);
			Assert.True(Program.RunUntil(() => image.material.mainTexture != null, 5));
			Assert.Equal(64, image.material.mainTexture.width);
			Assert.Equal(1f, image.material.color.a);

			var button = advert.transform.Find("m_button").GetComponent<UIButton>();
			// Sending the button its own trigger event clicks it. The advert closes, one
			// impression and one click are recorded, and afterwards the same advert type is
			// refused.
			button.OnInput(new POINTER_INFO { evt = button.whenToInvoke });

			Assert.False(ads.isShowingAd);
			Assert.Equal(1, Service.Data.MarketingService.GetImpressionCount(trial));
			Assert.Equal(1, Service.Data.MarketingService.GetClickCount(trial));
			Assert.False(ads.ShowFullScreen<ClassTrialMarketingType>(false, false));
		}

		[Fact]
		public void AnExpiredPromotionGetsNoReminderAndAFinishedOneLosesIt()
		{
			Boot.Start();
			// The expired promotion gets no key and is not active, and three reminders are
			// scheduled in all.
			StartAds();
			var expired = Env.DataSet.Get<MarketingType>("mk_expired");
			Assert.False(PlayerPrefs.HasKey("mk_expired"));
			Assert.DoesNotContain(expired, Service.Data.MarketingService.GetActive());
			Assert.Equal(3, Env.LocalNotifier.getNotifications().Count());

			// Moving the server clock forward past the promotions' end and restarting the ads
			// clears every reminder and the trial's PlayerPrefs key.
			Env.Clock.CalculateServerOffset(new DateTime(2031, 1, 2, 12, 0, 0, DateTimeKind.Utc));
			StartAds();
			Assert.Empty(Env.LocalNotifier.getNotifications());
			Assert.False(PlayerPrefs.HasKey("mk_trial_mage"));
		}

		[Fact]
		public void AQuestStartReportsItsEventsWithTheirArguments()
		{
			Boot.Start();
			var sent = new List<string>();
			// With no Java to call, the SDK call is logged instead. The callback keeps only the
			// lines that name the analytics class.
			Application.RegisterLogCallback((text, stack, type) => { if (text.Contains("com.apsalar.sdk.Apsalar")) sent.Add(text); });
			try
			{
				new TitleManager.Scenario { CharacterEntityId = "scenario_warrior_5", QuestEntityId = "quest_hunt_goblins" }.Play();
			}
			finally
			{
				// The callback is removed in finally, so a failing Play leaves nothing to feed
				// later tests.
				Application.RegisterLogCallback(null);
			}
			// One quest start reports two events. The first is general, with quest id, player
			// level 5 and difficulty. The second's name ends in the level and carries only the
			// difficulty.
			Assert.Equal(new[]
			{
				"AndroidJava CallStatic com.apsalar.sdk.Apsalar.eventWithArg(untrusted_quest_start, quest_id, quest_hunt_goblins, player_level, 5, player_difficulty, NORMAL) - no Java here",
				"AndroidJava CallStatic com.apsalar.sdk.Apsalar.eventWithArg(untrusted_quest_start5, player_difficulty, NORMAL) - no Java here"
			}, sent);
		}
	}
}
