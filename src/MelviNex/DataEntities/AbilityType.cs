/*
 * Abstract, polymorphically serialised base for ability definitions, holding category, cost and
 * cooldown plus hooks for subclasses. CreateAbility turns a definition into a live component.
 */
using System;
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;

namespace MelviNex.DataEntities {
	[Serializable]
	[JsonPolymorphic]
	[DisplayName("Abilities")]
	public abstract class AbilityType : RootEntity {
		[DisplayName("Category")]
		public AbilityCategory category = AbilityCategory.Self;
		[DisplayName("Power Cost")]
		public float cost = 10;
		[DisplayName("Cooldown")]
		public float cooldown = 1;
		
		public override string ToString() { return entityId; }
		public virtual Type InstanceType { get { return null; } }
		public virtual void OnCreateAbility(Ability ability) {}
		public virtual void OnEquip(Actor actor) {}
		public virtual void OnUnequip(Actor actor) {}
		
		/// <summary>
		/// Returns null when InstanceType is null, as it is in this base. Otherwise the new
		/// GameObject is named after the component type, and OnCreateAbility runs after
		/// SetAbilityType so overrides see the linked definition.
		/// </summary>
		public Ability CreateAbility() {
			if (InstanceType != null) {
				var go = new UnityEngine.GameObject(InstanceType.Name);
				Ability ability = go.AddComponent(InstanceType) as Ability;
				ability.SetAbilityType(this);
				OnCreateAbility(ability);
				return ability;
			}
			
			return null;
		}
	}
}
