/*
 * Tries to infect enemies near the source by chance, in one round per chance level. Each round
 * walks the remaining candidates from the end of the list. The modifier list is applied to the
 * first candidate that passes the roll. Every candidate checked in a round is removed, whether or
 * not it passed. Rounds end when infections reach maxInfects or the levels run out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;
using MelviNex;

namespace MelviNex.DataEntities.Modifiers
{    
    [DisplayName("Brain Worms AoE Instant Modifier")]
    public class BrainWormsChanceAoEInstantModifierType : ModifierType
    {
        public class ChanceLevel : IEntityContainer
        {
            public float chance;
        }

        [DisplayName("Radius")]
        public float radius = 0;

        [DisplayName("Max Infects")] public int maxInfects = 0;

        [DisplayName("AoE Mods")]
        public List<ModifierType> modifiers = new List<ModifierType>();

        [DisplayName("Chance Levels")]
        public List<ChanceLevel> chanceLevels = new List<ChanceLevel>();

        public override void Apply(Targetable target, Targetable a_source, IModifierContext a_context)
        {
            // The search centres on the source, not the target. The target is only handed on to
            // ApplyModifiers.
            var targets = a_source.EnumerateWithinRadius(radius, a_source.GetOpposingTeam()).ToList();

            int infected = 0;

            for (int i = 0; i < chanceLevels.Count; ++i)
            {
                ChanceLevel level = chanceLevels[i];

                for (int j = targets.Count - 1; j >= 0; --j)
                {
                    Targetable t = targets[j];

                    // Random.value lies between 0 and 1, so a chance of 0.25 passes about one time
                    // in four, and 1 always passes.
                    if (t != null && t.Actor != null && a_source.CanAttack(t) && Random.value <= level.chance)
                    {
                        t.Actor.ApplyModifiers(modifiers, target, null);
                        ++infected;
                        targets.RemoveAt(j);
                        break;
                    }

                    targets.RemoveAt(j);
                }

                // Checked only after a whole level. With maxInfects 0, one level still runs.
                if (infected >= maxInfects)
                    break;
            }
        }

        public override string ToString()
        {
            return "chance to apply brain worms to all uninfected in range";
        }
    }
}
