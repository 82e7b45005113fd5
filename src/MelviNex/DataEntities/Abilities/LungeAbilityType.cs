/*
 * Holds the data for a lunge. It covers the distance range it starts from, how fast the actor
 * moves and how it slows to a stop, a timeout, the collision radius and strength, the start, hit
 * and stop animations, the particle prefabs, and the two modifier lists. InstanceType names
 * LungeAbility as the component type it stands for. Nothing here reads or checks these values.
 */
using System;
using System.Collections.Generic;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Abilities {
	[DisplayName("Lunge")]
	public class LungeAbilityType : AbilityType {
		/// <summary>
		/// Code refers to the field names, not the DisplayName labels, so a label can change
		/// without touching any caller.
		/// </summary>
		[DisplayName("Min Distance")]
		public float distanceMin;
		[DisplayName("Max Distance")]
		public float distanceMax;
		[DisplayName("Distance To Enemy")]
		public float distanceToEnemy;
		[DisplayName("Move Speed")]
		public float moveSpeed;
		[DisplayName("Stop Deceleration")]
		public float stopDeceleration;
		[DisplayName("Timeout")]
		public float timeout;
		[DisplayName("Collision Radius")]
		public float collisionRadius;
		[DisplayName("Strength")]
		public float strength;
		[DisplayName("Start Anim")]
		public string startAnim;
		[DisplayName("Hit Anim")]
		public string hitAnim;
		[DisplayName("Stop Anim")]
		public string stopAnim;
		[DisplayName("Particle Prefab")]
		public string particlePrefabName;
		[DisplayName("Deactivate Particle Prefab")]
		public string deactivatePrtPrefabName;
		[DisplayName("Hide Actor Model")]
		public bool hideActorModel;
		/// <summary>
		/// Applied to the target at the end of the lunge.
		/// </summary>
		[DisplayName("Modifiers")]
		public List<ModifierType> modifiers = new List<ModifierType>();
		/// <summary>
		/// Applied to each enemy passed within collisionRadius on the way.
		/// </summary>
		[DisplayName("Collision Modifiers")]
		public List<ModifierType> collisionModifiers = new List<ModifierType>();

		public override Type InstanceType { get { return typeof(LungeAbility); } }
	}
}
