/*
 * Holds the data definition for an actor and the factory that builds it. Spawn creates a
 * GameObject at the given transform and adds and configures Actor, an optional Destroyable,
 * Targetable, NavMeshAgent, inventory and ability components. It then applies modifiers,
 * abilities, items, resistances and difficulty modifiers before attaching AI. DeSpawn reverts the
 * definition's resistances and modifiers on an actor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;
using UnityEngine;

namespace MelviNex.DataEntities {
	[Serializable]
	[DisplayName("Actors")]
	public class ActorType : RootEntity {
		[DisplayName("Name")]
		public EntityRef<StringType> name;
		[DisplayName("Model"), PrefabReference]
		public string model;
		[DisplayName("Category")]
		public EntityRef<ActorCategoryType> category;
		[DisplayName("AI")]
		public EntityRef<AIType> ai;
		[DisplayName("Role")]
		public ActorRole role;
		[DisplayName("Team")]
		public TeamType team;
		[DisplayName("Level")]
		public int level = 0;
		[DisplayName("Health")]
		public float health = 10;
		[DisplayName("Move Speed")]
		public float moveSpeed = 1;
		[DisplayName("Att Speed")]
		public float attackSpeed = 1;
		[DisplayName("Att Base Damage")]
		public int attackBaseDamage = 1;
		[DisplayName("Att Rnd Damage")]
		public int attackRandomDamage = 0;
		[DisplayName("Sight Radius")]
		public float sightRadius = 10;
		[DisplayName("Modifiers")]
		public List<ModifierType> modifiers = new List<ModifierType>();
		
		[DisplayName("Abilities"), Ordered]
		public List<EntityRef<AbilityType>> abilities = new List<EntityRef<AbilityType>>();
		[DisplayName("Items")]
		public List<EntityRef<ItemTemplateType>> items = new List<EntityRef<ItemTemplateType>>();
		[DisplayName("Resistances")]
		public List<EntityRef<ResistanceType>> resistances = new List<EntityRef<ResistanceType>>();
		
		[DisplayName("Loot Item Weight")]
		public float lootItemWeight = 0;
		[DisplayName("Loot Gold Weight")]
		public float lootGoldWeight = 0;
		
		public override string ToString() {
			// The shown name is the referenced string's entity id, and an unset name falls back to
			// this actor's own id.
			return name.entityId == null ? entityId : name.entityId;
		}
		
		public Actor Spawn(Transform transform) {
			GameObject go = new GameObject(entityId);
			go.transform.position = transform.position;
			go.transform.rotation = transform.rotation;
			
			Actor actor = go.AddComponent<Actor>();
			actor.ActorType = this;
			actor.moveSpeed = moveSpeed;
			actor.attackSpeed = attackSpeed;
			actor.attackBaseDamage = attackBaseDamage;
			actor.attackRandomDamage = attackRandomDamage;
			
			ActorModel actorModel = AssetManager.GetAsset<ActorModel>(model);
			actor.SetupModel(actorModel);
			
			Destroyable destroyable = null;
			
			// An actor with zero or negative health gets no Destroyable.
			if (health > 0) {
				destroyable = go.AddComponent<Destroyable>();
				destroyable.maxHealth = health;
				destroyable.health = health;
				destroyable.destroyDelay = -1;
			}
			
			Targetable targetable = go.AddComponent<Targetable>();
			// Targeting size comes from the model, and the aim point sits at 70% of model height,
			// e.g. 1.4 for a height of 2.
			targetable.radius = actorModel.radius;
			targetable.height = actorModel.height;
			targetable.aimOffset = new Vector3(0, actorModel.height * 0.7f, 0);
			targetable.team = team;
			
			// Agent size and steering are the same for every actor and do not depend on the
			// model's radius or height.
			NavMeshAgent navmeshAgent = go.AddComponent<NavMeshAgent>();
			navmeshAgent.radius = 0.75f;
			navmeshAgent.height = 2;
			navmeshAgent.angularSpeed = 1000;
			navmeshAgent.acceleration = 100;
			navmeshAgent.stoppingDistance = 0;
			navmeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
			
			go.AddComponent<ActorInventory>();
			go.AddComponent<ActorAbilities>();
			
			// This runs after every component is added, and the steps below reach them through
			// actor.Abilities, Inventory and Targetable.
			actor.InitialiseCachedComponents();
			
			actor.ApplyModifiers(modifiers);
			this.abilities.ForEach(a => actor.Abilities.Add(a));
			this.items.ForEach(i => actor.Inventory.AddItem(i.entity.BuildItem()));
			this.resistances.ForEach(r => r.entity.Apply(actor.Targetable));
			
			// Looks up the difficulty entry matching the player's setting, and applies no
			// difficulty modifiers when none matches.
			GameProperties.Difficulty.Level difficulty = GameProperties.Instance.difficulty.levels.FirstOrDefault(d => d.difficulty == Player.Instance.difficulty);
			
			if (difficulty != null) {
				actor.ApplyModifiers(difficulty.enemyModifiers);
				actor.DifficultyModifiers = difficulty.enemyModifiers;
			}
			
			// An enemy spawns at full health, its maximum raised by the modifiers above.
			if (destroyable != null) {
				destroyable.health = destroyable.maxHealth;
			}
			
			// AI is created last, after stats, items and health are final.
			if (ai != null && ai.hasValue) {
				ai.entity.CreateAI(actor);
			}
			
			return actor;
		}
		
		/// <summary>
		/// Reverts only resistances and the definition's own modifiers, and does not touch the
		/// difficulty modifiers that Spawn applied.
		/// </summary>
		public void DeSpawn(Actor actor) {
			resistances.ForEach(r => r.entity.Revert(actor.Targetable));
			actor.RevertModifiers(modifiers);
		}
	}
}
