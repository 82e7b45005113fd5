/*
 * Data for a ranged attack ability: on top of the standard attack data it holds a minimum and
 * maximum distance, a line-of-sight flag, and the names of a projectile prefab and node.
 */
using System;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Abilities {
	[DisplayName("Projectile Attack")]
	public class ProjectileAttackAbilityType : StandardAttackAbilityType {
		[DisplayName("Min Distance")]
		public float distanceMin;
		[DisplayName("Max Distance")]
		public float distanceMax;
		[DisplayName("Requires LoS")]
		public bool requiresLoS;
		[DisplayName("Projectile"), PrefabReference]
		public string projectile;
		[DisplayName("Projectile Node")]
		public string projectileNode;

		/// <summary>
		/// OnCreateAbility below relies on the ability being a ProjectileAttackAbility, because it
		/// casts with as and then sets a field on the result.
		/// </summary>
		public override Type InstanceType { get { return typeof(ProjectileAttackAbility); } }

		/// <summary>
		/// Loads the projectile prefab by name; a missing asset leaves the attack without one.
		/// </summary>
		public override void OnCreateAbility(Ability ability) {
			(ability as ProjectileAttackAbility).projectilePrefab = AssetManager.GetAsset<Projectile>(projectile);
		}
	}
}
