/*
 * Defines a single-target attack ability, whose InstanceType makes AbilityType.CreateAbility
 * attach a SingleAttackAbility component.
 */
using System;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Abilities {
	[DisplayName("Single Attack")]
	public class SingleAttackAbilityType : StandardAttackAbilityType {
		[DisplayName("Min Distance")]
		public float distanceMin = 0.0f;
		[DisplayName("Max Distance")]
		public float distanceMax = 4.0f;
		
		public override Type InstanceType { get { return typeof(SingleAttackAbility); } }
	}
}
