/*
 * Holds the data for an area attack. It adds a distance range, a blast radius, a particle prefab
 * and a stop event name to the standard attack fields, and names AoEAttackAbility as the component
 * type it stands for.
 */
using System;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Abilities {
	[DisplayName("AoE Attack")]
	public class AoEAttackAbilityType : StandardAttackAbilityType {
		[DisplayName("Min Distance")]
		public float distanceMin;
		[DisplayName("Max Distance")]
		public float distanceMax;
		[DisplayName("Radius")]
		public float radius;
		/// <summary>
		/// The blast centres on the caster instead of the target.
		/// </summary>
		[DisplayName("Execute On Self")]
		public bool executeOnSelf;
		[DisplayName("Particle Prefab")]
		public string particlePrefab;
		[DisplayName("Stop Event")]
		public string stopEventName;

		public override Type InstanceType { get { return typeof(AoEAttackAbility); } }
	}
}
