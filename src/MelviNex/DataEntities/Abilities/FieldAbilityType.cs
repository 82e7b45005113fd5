using System;
using System.Collections.Generic;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Abilities {
	[DisplayName("Field")]
	public class FieldAbilityType : AbilityType {
		[DisplayName("Animation")]
		public string animation;
		[DisplayName("Prefab"), PrefabReference]
		public string prefab;
		/// <summary>
		/// Seconds the field lasts; 0 or less keeps it until it is disabled.
		/// </summary>
		[DisplayName("Duration")]
		public float duration;
		[DisplayName("Modifiers")]
		public List<ModifierType> modifiers = new List<ModifierType>();

		public override Type InstanceType { get { return typeof(FieldAbility); } }
	}
}
