using System;
using System.Linq;
using Core;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using UnityEngine;

namespace Game.Tests
{
	// A plain ground with what a map scene holds for a fight (layers, camera and GameManager, input, pools,
	// floating text), the art the data set names as blank prefabs (models with their states and clips whose
	// "hit" event fires midway, projectiles, traps, fields, decoys), the player spawned from a new hero of
	// the profile and enemies from the data set's ActorTypes. Shared: "world" and "quests" may use it.
	static class Arena
	{
		public const int Ground = 12;

		// Boot, then the arena with a new hero of the class (its abilities replaced by the given ones, when
		// any) spawned at the origin.
		public static Player Build(string classId = "warrior", params string[] abilities)
		{
			return Build(Difficulty.NORMAL, classId, abilities);
		}

		public static Player Build(Difficulty difficulty, string classId, params string[] abilities)
		{
			Boot.Start();
			string[] layers = { "Actor", "Player", "Enemy", "Neutral", "Ground" };
			for (int i = 0; i < layers.Length; i++)
				Engine.LayerNames[8 + i] = layers[i];
			foreach (var actor in Env.DataSet.GetSet<ActorType>())
				Model(actor.model);
			foreach (var classType in Env.DataSet.GetSet<ClassType>())
				Model(classType.model);
			Prefab<Projectile>("projectile_arrow");
			Prefab<Projectile>("projectile_firebolt");
			foreach (var area in new Component[] { Prefab<Trap>("trap_caltrops"), Prefab<Field>("field_banner") })
			{
				var sphere = area.gameObject.GetComponent<SphereCollider>();
				sphere.isTrigger = true;
				sphere.radius = 2;
				area.gameObject.GetComponent<AudioSource>();
				area.gameObject.GetComponent<Rigidbody>().isKinematic = true;
				area.gameObject.GetComponent<Core.Data.Entities.Targetable>().hidden = true;
			}
			Program.Set(Prefab<Decoy>("decoy"), "m_modelSkin", "decoy_skin");
			Prefab<ActorSkin>("decoy_skin");

			var ground = Program.Add<BoxCollider>("Ground");
			ground.size = new Vector3(200, 1, 200);
			ground.center = new Vector3(0, -0.5f, 0);
			ground.gameObject.layer = Ground;

			var camera = Program.Add<Camera>("Main Camera");
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 30, 0);
			camera.transform.rotation = Quaternion.Euler(90, 0, 0);
			var manager = new GameObject("GameManager");
			manager.SetActive(false);
			Program.Wire(manager.AddComponent<GameManager>()).playerCamera = camera;
			manager.SetActive(true);
			Program.Add<UIManager>("UIManager");
			Program.Add<PoolManager>("PoolManager");
			Program.Wire(Program.Add<EncounterManager>("EncounterManager"));
			var textsObject = new GameObject("FloatingTextManager");
			textsObject.SetActive(false);
			var texts = textsObject.AddComponent<FloatingTextManager>();
			Program.Set(texts, "m_floatingTextPrefab", Prefab<FloatingText>("FloatingText"));
			Program.Set(texts, "m_floatingTextConfig", Enum.GetValues(typeof(FloatingText.Category)).Cast<FloatingText.Category>()
				.Select(c => new FloatingText.Configuration { category = c }).ToArray());
			textsObject.SetActive(true);
			var input = Program.Add<InputManager>("InputManager");
			input.groundLayerMask = 1 << Ground;
			input.targetableLayerMasks = new LayerMask[] { (1 << 9) | (1 << 10) | (1 << 11) };
			foreach (var name in new[] { "move", "look", "attack", "targetEnemy" })
				Program.Set(input, name + "IndicatorPrefab", Resources.Load<GameObject>("indicator_" + name));
			Program.Wire(input);

			var hero = Service.Data.CharacterManager.CreateAndAddToProfile(Env.DataSet.Get<ClassType>(classId), difficulty);
			Service.Data.CharacterManager.SetActive(hero);
			if (abilities.Length > 0)
				hero.abilities = abilities.Select(a => (Core.Data.Entities.EntityRef<AbilityType>)Env.DataSet.Get<AbilityType>(a)).ToList();
			if (hero.Skin != null)
				Program.Wire(Resources.Load<GameObject>(hero.Skin).GetComponent<ActorSkin>());
			Program.Add<PlayerSpawnPoint>("PlayerSpawnPoint").SpawnPlayer();
			Engine.RunFrames(2);
			return Player.Instance;
		}

		// An enemy of the data set's ActorType at the position, without its AI, started.
		public static Actor Enemy(string actorType, Vector3 position)
		{
			var at = new GameObject("at").transform;
			at.position = position;
			var type = Env.DataSet.Get<ActorType>(actorType);
			var ai = type.ai;
			type.ai = null;
			var actor = type.Spawn(at);
			type.ai = ai;
			UnityEngine.Object.Destroy(at.gameObject);
			Engine.RunFrames(2);
			return actor;
		}

		// The screen point of a world point through the game's camera, as a finger would touch it.
		public static POINTER_INFO Touch(Vector3 world, POINTER_INFO.INPUT_EVENT evt)
		{
			return new POINTER_INFO { evt = evt, devicePos = GameManager.Instance.playerCamera.WorldToScreenPoint(world) };
		}

		public static void Tap(Vector3 world)
		{
			UIManager.instance.DispatchInput(Touch(world, POINTER_INFO.INPUT_EVENT.PRESS));
			UIManager.instance.DispatchInput(Touch(world, POINTER_INFO.INPUT_EVENT.TAP));
		}

		static T Prefab<T>(string name) where T : Component
		{
			return Program.Wire(Resources.Load<GameObject>(name).GetComponent<T>());
		}

		// A model prefab (blank, its components made when asked for) as the art holds it: its state set, and clips of half a second whose events fire midway.
		internal static void Model(string name)
		{
			var prefab = Resources.Load<GameObject>(name);
			var model = prefab.GetComponent<ActorModel>();
			if (model.states)
				return;
			model.attachNodes = new[] { "head_node", "body_node", "legs_node", "left_hand_node", "right_hand_node" }.Select(node =>
			{
				var child = Resources.Load<GameObject>(name + "/" + node);
				child.transform.parent = prefab.transform;
				return new ActorModel.AttachNode { name = node, transform = child.transform };
			}).ToArray();
			model.m_accessories = new ActorModel.Accessory[0];
			model.states = Resources.Load<GameObject>(name + "/states").AddComponent<ActorStateSet>();
			foreach (var state in new (string, Type)[] { ("idle", typeof(ActorState_Idle)), ("move", typeof(ActorState_Move)), ("dead", typeof(ActorState_Dead)),
				("interact", typeof(ActorState_Interact)), ("stunned", typeof(ActorState_Stunned)), ("spawn", typeof(ActorState_Spawn)),
				("resurrect", typeof(ActorState_Resurrect)), ("target", typeof(ActorState_Target)) })
			{
				var child = Resources.Load<GameObject>(name + "/states/" + state.Item1);
				child.transform.parent = model.states.transform;
				((ActorState)child.AddComponent(state.Item2)).stateName = state.Item1;
			}
			model.effects = Resources.Load<GameObject>(name + "/effects").AddComponent<EffectSet>();
			model.effects.transform.parent = prefab.transform;
			model.anims = Resources.Load<GameObject>(name + "/anims").AddComponent<AnimSet>();
			model.anims.transform.parent = prefab.transform;
			foreach (var alias in new[] { "idle", "combat_idle", "move", "death", "attack", "cast", "slam", "interact", "cleave", "whirlwind",
				"place_trap", "blink", "summon", "lunge_start", "lunge_hit", "lunge_stop", "combo1_in", "combo1_out", "combo2_in", "combo2_out",
				"combo3_in", "combo3_out", "resurrect", "target" })
			{
				var clip = new AnimationClip { name = alias, length = 0.5f };
				clip.AddEvent(new AnimationEvent { time = 0.25f, functionName = "TriggerAnimationEvent", stringParameter = alias == "interact" ? "interact" : "hit" });
				var anim = Resources.Load<GameObject>(name + "/anims/" + alias);
				anim.transform.parent = model.anims.transform;
				Program.Set(anim.AddComponent<Anim>(), "m_animClip", clip);
			}
		}
	}
}
