/*
 * Defines a teleport ability directly on AbilityType rather than on the attack base, so it keeps
 * its own modifiers list, and CreateAbility builds a TeleportAbility component.
 */
using System;
using Core.Data.Annotations;
using System.Collections.Generic;

namespace MelviNex.DataEntities.Abilities {
	[DisplayName("Teleport")]
	public class TeleportAbilityType : AbilityType {
		[DisplayName("Animation")]
		public string animation = null;
		[DisplayName("Speed")]
		public float speed = 0.0f;
		[DisplayName("Hide Actor Model")]
		public bool hideActorModel = false;
		/// <summary>
		/// The default range runs from 4 to 25 units, starting at 4, the single attack's default
		/// maximum.
		/// </summary>
		[DisplayName("Min Distance")]
		public float distanceMin = 4;
		[DisplayName("Max Distance")]
		public float distanceMax = 25;
		[DisplayName("Modifiers")]
		public List<ModifierType> modifiers = new List<ModifierType>();
		[DisplayName("Start Effect")]
		public string startEffect = "teleport_start";
		[DisplayName("Stop Effect")]
		public string stopEffect = "teleport_stop";
		
		public override Type InstanceType { get { return typeof(TeleportAbility); } }
	}
}
