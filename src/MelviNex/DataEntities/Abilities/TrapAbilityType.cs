/*
 * Describes a trap ability as editable data: its animation, prefab, node, radius (default 2),
 * modifier list and a maximum instance count (default 1).
 */
using System;
using Core.Data.Annotations;
using System.Collections.Generic;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Abilities {
	/// <summary>
	/// An ability that creates a trap
	/// </summary>
	[DisplayName("Trap")]
	public class TrapAbilityType : AbilityType {

		[DisplayName("Animation")]
		public string animation;
		[DisplayName("Prefab")][PrefabReference]
		public string prefab;
		[DisplayName("Node")]
		public string node;
		[DisplayName("Radius")]
		public float radius = 2;
		[DisplayName("Modifiers")]
		public List<ModifierType> modifiers = new List<ModifierType>();
		[DisplayName("Maximum Instances")]
		public int maximumInstances = 1;

		/// <summary>
		/// Maps this data type to its runtime counterpart, TrapAbility.
		/// </summary>
		public override System.Type InstanceType {
			get {
				return typeof(TrapAbility);
			}
		}

	}

}
