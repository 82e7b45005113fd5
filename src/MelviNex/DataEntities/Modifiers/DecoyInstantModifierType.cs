/*
 * Spawns a decoy for either the target or the source of the modifier. It loads a Decoy asset by
 * its prefab key and passes it, along with the configured duration and health ratio, to that
 * targetable's actor.
 */
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Decoy")]
    public class DecoyInstantModifierType : ModifierType
    {
        [DisplayName("Use Source")]
        public bool useSource = false;

        [PrefabReference]
        [DisplayName("Prefab")]
        public string prefab;

        [DisplayName("Duration")]
        public float duration = 5f;

        [DisplayName("Health Ratio")]
        public float healthRatio = 0.1f;

        public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
        {
            // With the default useSource of false, the decoy is made for the target.
            var actor = useSource ? source : target;
            // Nothing happens if the chosen targetable or its actor is absent, or if the prefab
            // key yields no Decoy asset.
            if (actor && actor.Actor)
            {
                var effect = AssetManager.GetAsset<Decoy>(this.prefab);
                if (effect != null)
                {
                    actor.Actor.Decoy(effect, this.duration, this.healthRatio);
                }
            }
        }

        public override string ToString()
        {
            return string.Format("creates a decoy of the {0} that lasts for {1} seconds", this.useSource ? "source" : "target", this.duration);
        }
    }
}
