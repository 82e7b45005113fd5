/*
 * Powered buff variant that builds ShadowWalkBuffModifier instances and holds a list of ability
 * references to ignore. It inherits cost and rate, and its description puts "shadow walk" before
 * the powered text.
 */
using Core.Data.Entities;
using Core.Data.Annotations;
using System.Collections.Generic;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Shadow Walk Buff")]
    public class ShadowWalkBuffModifierType : PoweredBuffModifierType
    {
        [DisplayName("Ignored Abilities")]
        public List<EntityRef<AbilityType>> ignoredAbilities = new List<EntityRef<AbilityType>>();

        public override ActorBuff CreateBuff(Targetable source)
        {
            return new ShadowWalkBuffModifier(this, source);
        }

        public override string ToString()
        {
            return string.Format("shadow walk {0}", base.ToString());
        }
    }
}
