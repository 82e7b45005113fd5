using System;
using System.Linq;
using Core;
using MelviNex.DataEntities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The fight on a plain ground (Arena): its abilities on the data set's enemies, hits, stuns, buffs, death and
	// resurrection; and in the map as the host's scene holds it (QuestTests.Hunt), a tap, a drag and the camera.
	public class CombatTests
	{
		static void Run(Action test)
		{
			Engine.RethrowExceptions = true;
			try
			{
				test();
			}
			finally
			{
				Engine.RethrowExceptions = false;
			}
		}

		[Fact]
		public void ThePlayerWalksToTheTappedPoint()
		{
			var player = QuestTests.Hunt();
			Run(() =>
			{
				var point = player.transform.position + new Vector3(6, 0, 4);
				Arena.Tap(point);
				Assert.IsType<ActorState_Move>(player.CurrentState);
				Assert.True(Engine.RunUntil(() => player.IsIdle(), 600), "the player did not arrive");
				Assert.True(Vector3.Distance(point, player.transform.position) < 0.5f, "the player stopped at " + player.transform.position);
			});
		}

		// The player with the one ability, and an enemy of the type at the distance, tapped to target it.
		static Actor Fight(string classId, string ability, string enemyType, float distance)
		{
			Arena.Build(classId, ability);
			var enemy = Arena.Enemy(enemyType, new Vector3(0, 0, distance));
			Arena.Tap(enemy.transform.position);
			return enemy;
		}

		static string[] FloatingTexts()
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(FloatingText)).Cast<FloatingText>().Where(t => t.gameObject.activeInHierarchy)
				.Select(t => t.GetComponentInChildren<SpriteText>().Text).ToArray();
		}

		// Auto attacks start from the tap on the enemy, the others from the ability button's call.
		[Theory]
		[InlineData("warrior", "auto_sword", 2f)]
		[InlineData("mage", "auto_staff", 6f)]
		[InlineData("warrior", "warrior_cleave_1", 2f)]
		[InlineData("warrior", "warrior_whirlwind_4", 2f)]
		[InlineData("mage", "mage_frost_nova_1", 3f)]
		[InlineData("mage", "mage_firebolt_1", 6f)]
		[InlineData("warrior", "warrior_blade_combo_1", 2f)]
		[InlineData("warrior", "warrior_charge_1", 6f)]
		[InlineData("warrior", "warrior_caltrops_1", 2f)]
		public void EachAbilityFamilyHitsTheEnemyAndItsDamageFloatsUp(string classId, string abilityId, float distance)
		{
			var enemy = Fight(classId, abilityId, "goblin_brute", distance);
			Run(() =>
			{
				var player = Player.Instance;
				var ability = player.Abilities.Abilities.Single();
				if (ability.AbilityType.category != AbilityCategory.Auto)
					player.ActivateAbility(ability);
				Assert.True(Engine.RunUntil(() => enemy.Destroyable.health < enemy.Destroyable.maxHealth, 300), "no hit");
				float damage = enemy.Destroyable.maxHealth - enemy.Destroyable.health;
				Engine.RunFrames(1);
				Assert.Contains(Mathf.CeilToInt(damage).ToString(), FloatingTexts());
			});
		}

		// A hit with the auto sword's modifiers (its damage) from the player, as Actor.AttackHit lands it.
		static float Hit(Actor target, params ModifierType[] extra)
		{
			var player = Player.Instance;
			var sword = player.Abilities.Abilities.First(a => a.AbilityType.entityId == "auto_sword");
			float health = target.Destroyable.health;
			player.AttackHit(target.Targetable, ((MelviNex.DataEntities.Abilities.StandardAttackAbilityType)sword.AbilityType).modifiers.Concat(extra).ToList(), sword, false);
			return health - target.Destroyable.health;
		}

		[Fact]
		public void DraggingFromThePlayerAimsAndTheReleaseDashesAtTheEnemyThenAttacksIt()
		{
			var player = QuestTests.Hunt("warrior_charge_1");
			var enemy = Arena.Enemy("goblin_brute", player.transform.position + new Vector3(0, 0, 8));
			Run(() =>
			{
				UIManager.instance.DispatchInput(Arena.Touch(player.transform.position, POINTER_INFO.INPUT_EVENT.PRESS));
				for (int i = 0; i < 5; i++)
				{
					Engine.Step(1f / 30f);
					UIManager.instance.DispatchInput(Arena.Touch(Vector3.Lerp(player.transform.position, enemy.transform.position, i / 4f), POINTER_INFO.INPUT_EVENT.DRAG));
				}
				Assert.IsType<ActorState_Target>(player.CurrentState);
				UIManager.instance.DispatchInput(Arena.Touch(enemy.transform.position, POINTER_INFO.INPUT_EVENT.RELEASE));
				Assert.IsType<LungeAbility>(player.CurrentState);
				Assert.True(Engine.RunUntil(() => enemy.Destroyable.health < enemy.Destroyable.maxHealth, 120), "the dash did not hit");
				// Once its hit animation ends, the charge goes back to attacking the living enemy.
				Assert.True(Engine.RunUntil(() => (player.CurrentState as Ability)?.AbilityType.category == AbilityCategory.Auto, 300), "the player did not attack after the charge");
				float health = enemy.Destroyable.health;
				Assert.True(Engine.RunUntil(() => enemy.Destroyable.health < health, 120), "the attack did not hit");
			});
		}

		[Fact]
		public void TheAbilityButtonRefusesAnAbilityWithoutPowerOrOnCooldown()
		{
			var enemy = Fight("warrior", "warrior_cleave_1", "goblin_brute", 2);
			Run(() =>
			{
				var player = Player.Instance;
				var go = new GameObject("AbilityButtonHUD");
				go.SetActive(false);
				var button = go.AddComponent<UIButton>();
				var hud = Program.Wire(go.AddComponent<AbilityButtonHUD>());
				hud.abilityIndex = 2;
				foreach (var icon in go.GetComponentsInChildren<Icon>())
					if (!icon.GetComponent<SpriteRoot>())
						icon.gameObject.AddComponent<SpriteRoot>();
				go.SetActive(true);
				Engine.Step(1f / 30f);
				var press = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS };

				player.Abilities.power = 7;
				button.OnInput(press);
				Assert.True(player.IsIdle(), "cleave costs 8");
				player.Abilities.power = player.Abilities.maxPower;
				button.OnInput(press);
				Assert.IsType<ConeAttackAbility>(player.CurrentState);
				Assert.True(Engine.RunUntil(() => player.IsIdle(), 120));
				Assert.Equal(player.Abilities.maxPower - 8, player.Abilities.power, 3);
				button.OnInput(press);
				Assert.True(player.IsIdle(), "cleave cools down for 5 s");
			});
		}

		[Theory]
		[InlineData(0f, 1f)]
		[InlineData(-0.5f, 0.5f)]
		public void AStunStopsTheTargetForItsTimeLessItsResistance(float resistance, float seconds)
		{
			var enemy = Fight("warrior", "auto_sword", "skeleton", 20);
			Run(() =>
			{
				new MelviNex.DataEntities.Resistances.StunResistanceType { multiplier = resistance }.Apply(enemy.Targetable);
				Hit(enemy, new MelviNex.DataEntities.Modifiers.StunInstantModifierType { duration = 1 });
				Assert.IsType<ActorState_Stunned>(enemy.CurrentState);
				Engine.RunFrames(Mathf.RoundToInt(seconds * 30) - 2);
				Assert.IsType<ActorState_Stunned>(enemy.CurrentState);
				Engine.RunFrames(3);
				Assert.True(enemy.IsIdle());
			});
		}

		[Fact]
		public void AKnockbackPushesTheTargetAwayForItsTime()
		{
			var enemy = Fight("warrior", "auto_sword", "skeleton", 20);
			Run(() =>
			{
				Vector3 start = enemy.transform.position;
				Hit(enemy, new MelviNex.DataEntities.Modifiers.KnockbackInstantModifierType { speed = 10, duration = 1 });
				Assert.IsType<ActorState_Stunned>(enemy.CurrentState);
				Engine.RunFrames(28);
				Assert.IsType<ActorState_Stunned>(enemy.CurrentState);
				Assert.True(Vector3.Distance(start, enemy.transform.position) > 2f);
				Engine.RunFrames(4);
				Assert.True(enemy.IsIdle());
			});
		}

		[Fact]
		public void ATimedBuffChangesAStatAndRevertsAtItsEnd()
		{
			var enemy = Fight("warrior", "auto_sword", "goblin_king", 20);
			Run(() =>
			{
				var buff = Env.DataSet.Get<MelviNex.DataEntities.Abilities.StandardAttackAbilityType>("mage_frost_nova_1").modifiers.OfType<MelviNex.DataEntities.Modifiers.TimedBuffModifierType>().Single();
				float speed = enemy.moveSpeed;
				Hit(enemy, buff);
				Assert.Equal(speed * 0.5f, (float)enemy.moveSpeed, 3);
				// It lasts its 3 s of game time, counted in fixed steps.
				Engine.RunFrames(3 * 30 - 5);
				Assert.Equal(speed * 0.5f, (float)enemy.moveSpeed, 3);
				Engine.RunFrames(10);
				Assert.Equal(speed, (float)enemy.moveSpeed, 3);
			});
		}

		[Fact]
		public void AnEnemyDiesAndThePlayerResurrectsWithAFreeResurrect()
		{
			var enemy = Fight("warrior", "auto_sword", "goblin_grunt", 20);
			Run(() =>
			{
				var player = Player.Instance;
				while (!enemy.Destroyable.IsDead)
					Hit(enemy);
				Assert.True(enemy.IsDead());
				Assert.False(enemy.Targetable.enabled);

				player.freeResurrects = 1;
				player.Abilities.power = 0;
				player.Destroyable.TakeDamage(enemy.Targetable, player.Destroyable.health, null, false, false);
				Assert.True(player.IsDead());
				Engine.RunFrames(2);
				Assert.IsType<ActorState_Resurrect>(player.CurrentState);
				Assert.Equal((float)player.Destroyable.maxHealth, (float)player.Destroyable.health);
				Assert.Equal((float)player.Abilities.maxPower, (float)player.Abilities.power);
				Assert.True(Engine.RunUntil(() => player.IsIdle(), 120));
				Assert.True(player.Targetable.enabled);
				Assert.Equal(0, player.freeResurrects);
			});
		}

		[Fact]
		public void AnAreaAttackHurtsEnemiesButNotAllies()
		{
			var enemy = Fight("warrior", "warrior_whirlwind_4", "goblin_king", 2);
			Run(() =>
			{
				var ally = Arena.Enemy("summoned_imp", new Vector3(-2, 0, 0));
				Assert.False(Player.Instance.Targetable.CanAttack(ally.Targetable));
				Player.Instance.ActivateAbility(Player.Instance.Abilities.Abilities.Single());
				Assert.True(Engine.RunUntil(() => enemy.Destroyable.health < enemy.Destroyable.maxHealth, 120));
				Engine.RunFrames(30);
				Assert.Equal((float)ally.Destroyable.maxHealth, (float)ally.Destroyable.health);
			});
		}

		[Fact]
		public void ASlamAroundItselfHitsItsTargetOnceAsItHitsTheAllyBeside()
		{
			var player = Arena.Build();
			Run(() =>
			{
				var king = Arena.Enemy("goblin_king", new Vector3(0, 0, 2));
				var imp = Arena.Enemy("summoned_imp", new Vector3(-1, 0, 0));
				int hits = 0, impHits = 0;
				player.Destroyable.OnTakeDamage += (d, a, amount, critical, ticking) => hits++;
				imp.Destroyable.OnTakeDamage += (d, a, amount, critical, ticking) => impHits++;
				king.CurrentTarget = player.Targetable;
				king.ActivateAbility(king.Abilities.Abilities.Single(a => a.AbilityType.entityId == "enemy_ground_slam"));
				Assert.True(Engine.RunUntil(() => impHits > 0, 120), "no slam");
				Engine.RunFrames(30);
				Assert.Equal(impHits, hits);
			});
		}

		[Fact]
		public void ArmourOnACoveredPartSoaksItsValueOfTheHit()
		{
			var enemy = Fight("warrior", "auto_sword", "goblin_king", 20);
			Run(() =>
			{
				var player = Player.Instance;
				player.critChance = 0;
				player.attackRandomDamage = 0;
				float bare = Hit(enemy);
				enemy.torsoArmourValue = 3;
				enemy.torsoArmourCoverage = 1;
				Assert.Equal(bare - 3, Hit(enemy), 3);
				enemy.torsoArmourCoverage = 0;
				Assert.Equal(bare, Hit(enemy), 3);
			});
		}

		[Fact]
		public void AFieldAppliesItsModifiersToWhoIsInIt()
		{
			var enemy = Fight("mage", "mage_healing_circle_4", "goblin_king", 1);
			Run(() =>
			{
				enemy.Destroyable.health = 100;
				Player.Instance.ActivateAbility(Player.Instance.Abilities.Abilities.Single());
				Assert.True(Engine.RunUntil(() => enemy.Destroyable.health > 100, 120), "the field did not heal");
				Engine.RunFrames(1);
				Assert.Contains(Mathf.CeilToInt(enemy.Destroyable.health - 100).ToString(), FloatingTexts());
			});
		}

		[Fact]
		public void ASummonFightsOnThePlayersSide()
		{
			Fight("mage", "mage_summon_imp_1", "goblin_king", 20);
			Run(() =>
			{
				Player.Instance.ActivateAbility(Player.Instance.Abilities.Abilities.Single());
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(Actor)).Cast<Actor>().Any(a => a.ActorType != null && a.ActorType.entityId == "summoned_imp"), 120));
				var imp = UnityEngine.Object.FindObjectsOfType(typeof(Actor)).Cast<Actor>().Single(a => a.ActorType != null && a.ActorType.entityId == "summoned_imp");
				Assert.Equal(TeamType.Player, imp.Targetable.team);
			});
		}

		[Fact]
		public void ABlinkTeleportsToTheTappedPointAndLeavesADecoy()
		{
			Arena.Build("mage", "mage_blink_1");
			Run(() =>
			{
				var player = Player.Instance;
				var point = new Vector3(0, 0, 8);
				Arena.Tap(point);
				player.ActivateAbility(player.Abilities.Abilities.Single());
				Assert.IsType<TeleportAbility>(player.CurrentState);
				Assert.True(Engine.RunUntil(() => player.IsIdle(), 120));
				Assert.True(Vector3.Distance(point, player.transform.position) < 0.5f, "the player is at " + player.transform.position);
				Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType(typeof(Decoy)));
			});
		}

		[Fact]
		public void ACriticalHitMultipliesTheDamageAndFloatsAsCritical()
		{
			var enemy = Fight("warrior", "auto_sword", "goblin_king", 20);
			Run(() =>
			{
				var player = Player.Instance;
				player.attackRandomDamage = 0;
				player.critChance = 0;
				float bare = Hit(enemy);
				Engine.RunFrames(1);
				player.critChance = 1;
				Assert.Equal(bare * player.critDamage, Hit(enemy), 3);
				Engine.RunFrames(1);
				var config = typeof(FloatingText).GetField("m_config", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(FloatingText)).Cast<FloatingText>(), t => t.gameObject.activeInHierarchy
					&& ((FloatingText.Configuration)config.GetValue(t)).category == FloatingText.Category.CriticalDamage
					&& t.GetComponentInChildren<SpriteText>().Text == Mathf.CeilToInt(bare * player.critDamage).ToString());
			});
		}

		[Fact]
		public void TheTargetStatusShowsTheTappedEnemyAndItsHealth()
		{
			var enemy = Fight("warrior", "auto_sword", "goblin_king", 20);
			Run(() =>
			{
				var status = Program.Wire(Program.Add<TargetStatus>("TargetStatus"));
				Engine.RunFrames(2);
				var bar = status.GetComponentInChildren<UIProgressBar>();
				Assert.Equal(Service.GetLocalisedString(enemy.ActorType.name), status.GetComponentInChildren<SpriteText>().Text);
				Hit(enemy);
				Engine.RunFrames(1);
				Assert.Equal(enemy.Destroyable.Percentage, bar.Value, 3);
				Assert.True(bar.Value < 1);
			});
		}

		[Fact]
		public void ThePlayerRegainsHealthAfterAWhileOutOfHarm()
		{
			var enemy = Fight("warrior", "auto_sword", "goblin_king", 20);
			Run(() =>
			{
				var health = Player.Instance.Destroyable;
				health.TakeDamage(enemy.Targetable, 50, null, false, false);
				float hurt = health.health;
				Engine.RunFrames(3 * 30);
				Assert.Equal(hurt, health.health);
				Engine.RunFrames(2 * 30);
				Assert.True(health.health > hurt);
			});
		}

		[Theory]
		[InlineData(Difficulty.NORMAL, 1f, 1f)]
		[InlineData(Difficulty.HARD, 1.5f, 1.25f)]
		public void TheDifficultysModifiersStrengthenTheEnemies(Difficulty difficulty, float health, float damage)
		{
			Arena.Build(difficulty, "warrior", "auto_sword");
			Run(() =>
			{
				var enemy = Arena.Enemy("goblin_king", new Vector3(0, 0, 20));
				enemy.attackRandomDamage = 0;
				enemy.critChance = 0;
				var target = Player.Instance.Destroyable;
				Player.Instance.torsoArmourCoverage = Player.Instance.headArmourCoverage = 0;
				float before = target.health;
				var melee = enemy.Abilities.Abilities.First();
				enemy.AttackHit(Player.Instance.Targetable, ((MelviNex.DataEntities.Abilities.StandardAttackAbilityType)melee.AbilityType).modifiers, melee, false);
				Assert.Equal(500 * health, (float)enemy.Destroyable.maxHealth, 3);
				Assert.Equal(500 * health, enemy.Destroyable.health, 3);
				Assert.Equal(enemy.ActorType.attackBaseDamage * damage, before - target.health, 3);
			});
		}

		[Fact]
		public void ASwipeAcrossThePlayerLaysItsSwipeAbility()
		{
			Arena.Build("warrior", "auto_sword", "warrior_blade_combo_1", "warrior_charge_1", "warrior_cleave_1", "warrior_caltrops_1");
			Run(() =>
			{
				UIManager.instance.DispatchInput(Arena.Touch(new Vector3(-3, 0, 0), POINTER_INFO.INPUT_EVENT.PRESS));
				for (int i = 1; i <= 4; i++)
				{
					Engine.Step(1f / 30f);
					UIManager.instance.DispatchInput(Arena.Touch(new Vector3(-3 + 1.5f * i, 0, 0), POINTER_INFO.INPUT_EVENT.DRAG));
				}
				UIManager.instance.DispatchInput(Arena.Touch(new Vector3(3, 0, 0), POINTER_INFO.INPUT_EVENT.RELEASE));
				Assert.IsType<TrapAbility>(Player.Instance.CurrentState);
			});
		}

		[Fact]
		public void TheCameraFollowsThePlayerAndAShakeMovesItForItsTime()
		{
			var player = QuestTests.Hunt();
			Run(() =>
			{
				var camera = GameManager.Instance.playerCamera;
				GameManager.Instance.ActivateCamera(true);
				Func<Vector3> offset = () => camera.transform.position - player.transform.position;
				var still = offset();
				player.MoveTo(new Vector3(3, 0, 3));
				Assert.True(Engine.RunUntil(() => player.IsIdle(), 300));
				Engine.RunFrames(1);
				Assert.Equal(still, offset());
				Program.Add<CameraShake>("CameraShake");
				Engine.RunFrames(3);
				Assert.NotEqual(still, offset());
				Engine.RunFrames(15);
				Assert.Equal(still, offset());
			});
		}
	}
}
