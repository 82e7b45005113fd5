/*
 * Abstract base for attack-style ability definitions, holding shared animations, hold time,
 * targeting filter, movement, modifiers, rotation and strength. It leaves InstanceType at null, so
 * a subclass must override it before CreateAbility can build anything.
 */
using System.Collections.Generic;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Abilities {
	public abstract class StandardAttackAbilityType : AbilityType {
		[DisplayName("Hold Duration")]
		public float holdDuration = 0.0f;
		[DisplayName("Attack Anim")]
		public string attackAnim = "attack";
		[DisplayName("Finish Anim")]
		public string finishAnim = null;
		[DisplayName("Enemies Only")]
		public bool targetEnemiesOnly = true;
		[DisplayName("Movement")]
		public AttackMovement movement;
		[DisplayName("Modifiers")]
		public List<ModifierType> modifiers = new List<ModifierType>();
		[DisplayName("Update Rotation")]
		public bool updateRotation = true;
		[DisplayName("Strength")]
		public float strength = 400;
	}
}
