/*
 * Defines a summon ability that names the actor type to summon, and CreateAbility builds a
 * SummonAbility component for it.
 */
using System;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Abilities {
	[DisplayName("Summon")]
	public class SummonAbilityType : StandardAttackAbilityType {
		[DisplayName("Actor")]
		public EntityRef<ActorType> actor;
		
		public override Type InstanceType { get { return typeof(SummonAbility); } }
	}
}
