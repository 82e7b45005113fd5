/*
 * Sets whether one buff category may stack on the target actor. Revert sets it to not stackable. A
 * target without an actor is ignored by both.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Stackablity Augment")]
    public class AugmentStackabilityInstantModifierType : ModifierType
    {
        /// <summary>
        /// Value that Apply writes into the actor. True allows buffs of the category to stack.
        /// </summary>
        [DisplayName("Stackability")]
        public bool stackability = false;

        [DisplayName("Buff Category")]
        public EntityRef<BuffCategoryType> buffCategory = new EntityRef<BuffCategoryType>();

        public override void Apply(Targetable a_target, Targetable a_source, IModifierContext a_context)
        {
            if (a_target == null || a_target.Actor == null)
                return;

            a_target.Actor.SetBuffCategoryTypeStackable(buffCategory.entity, stackability);
        }

        /// <summary>
        /// Always writes false, so a category that was stackable before Apply does not get that
        /// back.
        /// </summary>
        public override void Revert(Targetable a_target, IModifierContext a_context)
        {
            if (a_target == null || a_target.Actor == null)
                return;

            a_target.Actor.SetBuffCategoryTypeStackable(buffCategory, false);
        }

        public override string ToString()
        {
            return string.Format("Augment stackability of buff type {0}", buffCategory.ToString());
        }
    }
}
