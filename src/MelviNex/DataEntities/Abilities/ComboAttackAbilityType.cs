using System;
using System.Collections.Generic;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Abilities {
	[DisplayName("Combo Attack")]
	public class ComboAttackAbilityType : AbilityType {
		/// <summary>
		/// One step of the combo. An empty projectile makes it a melee step.
		/// </summary>
		public class ComboAttack : IEntityContainer {
			/// <summary>
			/// Euler angles in degrees that turn the knockback direction.
			/// </summary>
			public class Rotation : IEntityContainer {
				public float x;
				public float y;
				public float z;
			}

			[DisplayName("Enter Anim")]
			public string enterAnim;
			[DisplayName("Exit Anim")]
			public string exitAnim;
			[DisplayName("Particle Prefab")]
			public string particlePrefabName;
			[DisplayName("Projectile"), PrefabReference]
			public string projectile;
			[DisplayName("Projectile Node")]
			public string projectileNode;
			[DisplayName("Is Transition")]
			public bool isTransition;
			[DisplayName("Modifiers")]
			public List<ModifierType> modifiers = new List<ModifierType>();
			[DisplayName("Strength")]
			public float strength;
			[DisplayName("Rotation")]
			public Rotation rotation = new Rotation();
		}

		[DisplayName("Max Distance")]
		public float maxDistance;
		/// <summary>
		/// Played in order and wrapping; must not be empty.
		/// </summary>
		[DisplayName("Attacks")]
		[Ordered]
		public List<ComboAttack> attacks = new List<ComboAttack>();

		public override Type InstanceType { get { return typeof(ComboAttackAbility); } }
	}
}
