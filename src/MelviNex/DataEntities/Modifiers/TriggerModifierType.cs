/*
 * Base class for the event-driven modifiers above. Each subclass subscribes to an event in Apply
 * and, when the event fires, calls ApplyModifiers. That method rolls the shared chance, then
 * applies the target list and the source list. ToString builds a text description from the same
 * lists and chance.
 */
using Core.Data.Annotations;
using UnityEngine;
using System.Collections.Generic;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Trigger")]
	public abstract class TriggerModifierType : ModifierType 
	{
		[DisplayName("Chance")]
		public float chance = 1.0f;
		
		[DisplayName("Source Modifiers")]
		public List<ModifierType> sourceModifiers = new List<ModifierType>();
		
		[DisplayName("Target Modifiers")]
		public List<ModifierType> targetModifiers = new List<ModifierType>();

		protected TriggerModifierType() {}
		
		protected void ApplyModifiers(Targetable target, Targetable source)
		{
			// Random.value is between 0 and 1, so a chance of 0.3 fires when the roll is at most
			// 0.3, which is about 30% of the time.
			if(chance < 1 && Random.value > chance)
				return;
			// The target list runs first. The source list then runs with the roles swapped, so
			// each modifier sees the source as its target. Both get a null context.
			foreach(ModifierType modifier in targetModifiers)
				modifier.Apply(target, source, null);
			
			foreach(ModifierType modifier in sourceModifiers)
				modifier.Apply(source, target, null);
		}
		
		public override string ToString()
		{
			string s = string.Empty;
			if(targetModifiers.Count > 0) {
				s += "on target: " + targetModifiers[0].ToString();
				for(int i = 1; i < targetModifiers.Count; ++i)
					s += ", " + targetModifiers[i].ToString();
			}
			if(sourceModifiers.Count > 0) {
				s += "on source: " + sourceModifiers[0].ToString();
				for(int i = 1; i < sourceModifiers.Count; ++i)
					s += ", " + sourceModifiers[i].ToString();
			}
			if(chance < 1)
				return string.Format("{0}% chance for {1}", chance*100, s);
			return s;
		}
	}
}
