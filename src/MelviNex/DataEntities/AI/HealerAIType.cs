using System;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.AI {
	[DisplayName("Healer")]
	public class HealerAIType : AIType {
		[DisplayName("Heal Ability")]
		public EntityRef<AbilityType> healerAbility;
		/// <summary>
		/// Allies below this health fraction (0..1) are healed.
		/// </summary>
		[DisplayName("Health Percentage")]
		public float healthPercentage;

		public override Type InstanceType { get { return typeof(HealerAI); } }
	}
}
