/*
 * Deals a rolled amount of damage to the target. With a positive radius, it deals the same amount
 * to others near it from the teams other than the source's. The roll happens once, so every hit
 * takes equal damage. The trigger effect plays only on the area hits.
 */
using System.Linq;
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Point Damage")]
    public class PointDamageInstantModifierType : ModifierType
    {
        [DisplayName("Radius")]
        public float radius = 0;

        [DisplayName("Trigger Effect")]
        public string triggerEffect = null;

        [DisplayName("Base Damage")]
        public int baseDamage = 1;

        [DisplayName("Random Damage")]
        public int randomDamage = 1;

        [DisplayName("Damage Category")]
        public EntityRef<DamageCategoryType> damageCategory = new EntityRef<DamageCategoryType>();

        public override void Apply(Targetable a_target, Targetable a_source, IModifierContext a_context)
        {
            if (a_target && a_target.Destroyable)
            {
                // Example: base 5 and random 3 give 5 plus a rounded value from 0 to 3, so 5 to 8.
                float damage = baseDamage + Mathf.Round(Random.value * randomDamage);
                a_target.Destroyable.TakeDamage(a_source, damage, damageCategory, false, false);

                if (radius > 0)
                {
                    // Searched around the target. The source and the target itself are skipped
                    // below, so the target is not hit twice.
                    var areaTargets = a_target.EnumerateWithinRadius(radius, a_source.GetOtherTeams());

                    Debug.Log(string.Format("Applying {0} area damage to {1} targets", damage, areaTargets.Count()));

                    foreach (Targetable t in areaTargets)
                    {
                        if (t == a_source || t == a_target)
                            continue;

                        if (!string.IsNullOrEmpty(triggerEffect))
                            ActorUtils.PlayEffect(t, triggerEffect);

                        // Area targets without a Destroyable still get the trigger effect.
                        if (t.Destroyable)
                            t.Destroyable.TakeDamage(a_source, damage, damageCategory, false, false);
                    }
                }
            }
        }

        public override string ToString()
        {
            return string.Format("inflict {0} to {1} points of {2} damage", baseDamage, baseDamage + randomDamage, damageCategory.entity);
        }
    }
}
