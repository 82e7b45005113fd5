/*
 * Gives the target actor's ability set a ratio of power, either on every apply or by a chance
 * roll.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Give Power")]
    public class GivePowerInstantModifierType : ModifierType
    {
        [DisplayName("Chance")]
        public float successChance;

        [DisplayName("Power Ratio")]
        public float powerRatio;

        public override void Apply(Targetable a_target, Targetable a_source, IModifierContext a_context)
        {
            if (a_target == null || a_target.Actor == null || a_target.Actor.Abilities == null)
                return;

            // A chance of 0 or less means no roll and power is always given. Example:
            // successChance 0.3 gives power on about three applies in ten.
            if (successChance > 0)
            {
                if (Random.value <= successChance)
                    a_target.Actor.Abilities.GivePowerRatio(powerRatio);
            }
            else {
                a_target.Actor.Abilities.GivePowerRatio(powerRatio);
            }
        }

        public override string ToString()
        {
            // Shown as a whole percent, so 0.25 prints 25%.
            return string.Format("give {0:0}% of target's power", powerRatio * 100);
        }
    }
}
