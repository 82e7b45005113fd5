/*
 * Instant modifier that toggles a targetable's IsInvisible flag: Apply sets it and Revert clears
 * it, and each call does nothing for a null target.
 */
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Invisibility")]
    public class InvisibilityInstantModifierType : ModifierType
    {
        public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
        {
            if (target == null)
            {
                return;
            }
            target.IsInvisible = true;
        }


        /// <summary>
        /// Sets the flag to false outright rather than restoring whatever value it held before
        /// Apply.
        /// </summary>
        public override void Revert(Targetable target, IModifierContext a_context)
        {
            if (target == null)
            {
                return;
            }
            target.IsInvisible = false;
        }

        public override string ToString()
        {
            return "Invisibility";
        }
    }
}
