/*
 * Base for modifiers that put a buff object on the target actor instead of acting at once.
 * Subclasses build the buff in CreateBuff, and Apply decides whether it may be added from the buff
 * category and the stackable flag. The child modifier list feeds ToString, whose text the subclass
 * descriptions append.
 */
using System.Collections.Generic;
using System;
using JsonFx.Json;
using UnityEngine;
using Core.Data;
using Core.Data.Annotations;
using Core.Data.Entities;
using MelviNex;

namespace MelviNex.DataEntities.Modifiers
{
    [JsonPolymorphic]
    [DisplayName("Buff")]
    public abstract class BuffModifierType : ModifierType
    {
        [DisplayName("Stackable")] public bool stackable;
        [DisplayName("Activate Effect")] public string activateEffect;
        [DisplayName("Deactivate Effect")] public string deactivateEffect;
        public abstract ActorBuff CreateBuff(Targetable source);

        [DisplayName("Buff Category")]
        public EntityRef<BuffCategoryType> buffCategory = new EntityRef<BuffCategoryType>();

        [DisplayName("Modifiers")]
        public List<ModifierType> modifiers = new List<ModifierType>();

        public override void Apply(Targetable target, Targetable a_source, IModifierContext a_context)
        {
            if (!target.Actor)
                return;

            // The buff is added if the target accepts another buff of this category. It is also
            // added if the source actor reports the category as stackable, even when the target
            // refuses.
            if (target.Actor.CanAddBuff(buffCategory, stackable) ||
                ((buffCategory != null) && (a_source != null) && a_source.Actor && a_source.Actor.IsBuffStackable(buffCategory)))
            {
                // A new buff object is built on every successful apply.
                target.Actor.AddBuff(CreateBuff(a_source));
            }
        }

        /// <summary>
        /// Joins the child descriptions with commas. An empty list gives an empty string.
        /// </summary>
        public override String ToString()
        {
            string text = (modifiers.Count > 0) ? modifiers[0].ToString() : string.Empty;

            for (int i = 1; i < modifiers.Count; i++)
            {
                text += ", " + modifiers[i].ToString();
            }

            return text;
        }
    }
}
