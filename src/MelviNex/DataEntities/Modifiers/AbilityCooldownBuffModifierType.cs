/*
 * A buff modifier that creates an AbilityCooldownActorBuff carrying a ratio and a count of
 * abilities, which defaults to 3.
 */
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Ability Cooldown Buff")]
    public class AbilityCooldownBuffModifierType : BuffModifierType
    {
        [DisplayName("Power Add Ratio")]
        public float powerAddRatio;

        [DisplayName("Num Abilities Cooldown")]
        public int numAbilities = 3;

        public override ActorBuff CreateBuff(Targetable source)
        {
            // Passes this definition and the source into the buff, so the buff can read the
            // configured values.
            return new AbilityCooldownActorBuff(this, source);
        }

        public override string ToString()
        {
            // Scales the ratio by 100 for display, so 0.25 shows as 25, followed by the base class
            // text.
            return string.Format("when health below {0}%, {1}", powerAddRatio * 100, base.ToString());
        }
    }
}
