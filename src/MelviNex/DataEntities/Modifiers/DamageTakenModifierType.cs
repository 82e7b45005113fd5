/*
 * Changes how much damage a target takes, either from all sources or from one damage category.
 * With no category reference it adds to the target's general damage multiplier. Otherwise it
 * registers a per-category multiplier on the target's destroyable part, and Revert removes along
 * the same path with the same amount. Targets without a destroyable part are ignored.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Damage Taken Modifier")]
	public class DamageTakenModifierType : ModifierType
	{
		[DisplayName("Damage Taken Mod Amount")]
		public float damageTakenMod = 0;

		[DisplayName("Damage Category")]
		public EntityRef<DamageCategoryType> damageCategory = new EntityRef<DamageCategoryType>();

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Destroyable == null) return;

			if (damageCategory == null)
				target.Destroyable.damageMultiplier.AddMultiplier(damageTakenMod);
			else
				target.Destroyable.AddDamageMultiplier(damageCategory, damageTakenMod);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Destroyable == null) return;

			if (damageCategory == null)
				target.Destroyable.damageMultiplier.RemoveMultiplier(damageTakenMod);
			else
				target.Destroyable.RemoveDamageMultiplier(damageCategory, damageTakenMod);
		}

		public override string ToString()
		{
			// The default of 0 falls to the reduced branch. A ratio of 0.2 with no category gives
			// "20% increased all damage taken", and a set category is named by its entity id.
			return (damageTakenMod > 0 ? string.Format("{0:0}% increased {1} damage taken", ((damageTakenMod) * 100), (damageCategory == null ? "all" : damageCategory.entityId)) : string.Format("{0:0}% reduced {1} damage taken", ((-damageTakenMod) * 100), (damageCategory == null ? "all" : damageCategory.entityId)));
		}
	}
}
