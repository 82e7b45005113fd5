using System;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Abilities {
	[DisplayName("Cone Attack")]
	public class ConeAttackAbilityType : StandardAttackAbilityType {
		/// <summary>
		/// Degrees from the facing to each side.
		/// </summary>
		[DisplayName("Cone Angle")]
		public float coneAngle;
		[DisplayName("Cone Distance")]
		public float coneDistance;
		/// <summary>
		/// Seconds between hits while the attack lasts; 0 hits every frame.
		/// </summary>
		[DisplayName("Damage Interval")]
		public float damageInterval;
		[DisplayName("Start Effect")]
		public string startEffect;
		[DisplayName("Stop Effect")]
		public string stopEffect;

		public override Type InstanceType { get { return typeof(ConeAttackAbility); } }
	}
}
