/*
 * Applies a list of child modifiers to each attackable enemy within a radius of the target,
 * weakening them with distance. Optional effects play first on the source and the target, and a
 * pooled effect is spawned at the target. One Falloff context is reused: it is rewritten for each
 * hit target and passed to every child modifier. The damage modifiers in this document multiply
 * their ratio by its value.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("AoE Instant Modifier")]
    public class AoEInstantModifierType : ModifierType
    {
        /// <summary>
        /// Context handed to child modifiers. Value is the strength multiplier, and it is 1 at or
        /// inside the inner radius.
        /// </summary>
        public class Falloff : IModifierContext
        {
            public float value;
        }

        [DisplayName("AoE Mods")]
        public List<ModifierType> modifiers;

        [DisplayName("Radius")]
        public float radius = 0;

        [DisplayName("Inner Radius")]
        public float innerRadius = 0;

        [DisplayName("Falloff")]
        public float falloffRatio = 1f;

        [DisplayName("Source AoE Effect")]
        public string effectName = null;

        [DisplayName("Target AoE Effect")]
        public string targetEffectName = null;

        [PrefabReference, DisplayName("AoE Effect")]
        public string aoeEffect;

        /// <summary>
        /// This single object is overwritten for each target. A child modifier must therefore read
        /// value during its own Apply rather than keep the object.
        /// </summary>
        Falloff m_falloff;

        public AoEInstantModifierType()
        {
            m_falloff = new Falloff();
            modifiers = new List<ModifierType>();
            falloffRatio = 1;
        }

        public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
        {
            if (!string.IsNullOrEmpty(effectName) && source && source.Actor)
                source.Actor.PlayEffect(effectName);

            if (!string.IsNullOrEmpty(targetEffectName) && target && target.Actor)
                target.Actor.PlayEffect(targetEffectName);

            if (target)
            {
                if (!string.IsNullOrEmpty(aoeEffect)) {
                    Transform aoeEffectObj = AssetManager.GetAsset<Transform>(aoeEffect);
                    PoolManager.Instance[aoeEffectObj].Get(target.transform.position, target.transform.rotation);
                }

                // Candidates are searched around the target's position, from the teams other than
                // the source's.
                var targets = target.EnumerateWithinRadius(radius, source.GetOtherTeams());

                foreach (Targetable t in targets)
                {
                    if (t && source.CanAttack(t))
                    {
                        float distance = Vector3.Distance(target.transform.position, t.transform.position);
                        // Example: with innerRadius 2, radius 10 and distance 6, InverseLerp gives
                        // 0.5. With falloffRatio 1 the value is 0.5, and with falloffRatio 0.5 it
                        // is 0.75.
                        float falloff = Mathf.Clamp01(Mathf.InverseLerp(innerRadius, radius, distance));
                        m_falloff.value = 1 - (falloff * falloffRatio);

                        foreach (ModifierType modifier in modifiers)
                        {
                            modifier.Apply(t, source, m_falloff);
                        }
                    }
                }
            }
        }

        public override string ToString()
        {
            string text = (modifiers.Count > 0) ? modifiers[0].ToString() : string.Empty;

            for (int i = 1; i < modifiers.Count; i++)
            {
                text += ", " + modifiers[i].ToString();
            }

            // The child descriptions are joined with commas after the radius. An empty list leaves
            // only the radius text.
            return string.Format("apply AoE in {0} yards: {1}", radius.ToString(), text);
        }
    }
}
