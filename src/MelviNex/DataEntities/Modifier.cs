/*
 * Modifiers are data entities that act on a Targetable. The abstract base requires Apply and gives
 * Revert a default that does nothing. ExternalModifierType forwards Apply to another modifier
 * entity, so one modifier can be reused by reference.
 */
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;

namespace MelviNex.DataEntities
{
    [DisplayName("Modifiers")]
    [JsonPolymorphic]
    public abstract class ModifierType : RootEntity
    {
        /// <summary>
        /// Source and context are optional, and implementations receive null when callers omit
        /// them.
        /// </summary>
        public abstract void Apply(Targetable target, Targetable source = null, IModifierContext a_context = null);

        public override string ToString()
        {
            return entityId;
        }

        /// <summary>
        /// Does nothing by default, so only modifiers that override it undo their effect.
        /// </summary>
        public virtual void Revert(Targetable target, IModifierContext a_context)
        {
        }
    }

    [DisplayName("External")]
    public class ExternalModifierType : ModifierType
    {
        public EntityRef<ModifierType> externalModifier;

        public override string ToString()
        {
            // Shows the id of the referenced modifier, or "none" when no reference is set.
            return externalModifier != null ? externalModifier.entityId : "none";
        }

        public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
        {
            // When no reference is set, Apply does nothing. Otherwise the same target, source and
            // context pass straight to the referenced modifier.
            if(externalModifier != null)
                externalModifier.entity.Apply(target, source, a_context);
        }
    }
}
