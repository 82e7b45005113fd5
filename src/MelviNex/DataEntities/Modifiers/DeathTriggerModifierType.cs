/*
 * When the target's Destroyable dies, runs the inherited modifier lists on the dying entity. The
 * source of those modifiers is the dying entity itself or, if usePlayerAsSource is set, the
 * player's Targetable. Apply and Revert attach and detach the OnDie handler, skipping a null
 * target or Destroyable.
 */
using Core.Data.Annotations;
using UnityEngine;
using Core.Data.Entities;
using MelviNex.Services.Data;

namespace MelviNex.DataEntities.Modifiers {
	[DisplayName("Death Trigger")]
	public class DeathTriggerModifierType : TriggerModifierType {
		
		[DisplayName("Use Player As Source")]
		public bool usePlayerAsSource;
		
		
		public DeathTriggerModifierType() {}

		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if(target == null || target.Destroyable == null)
				return;
			target.Destroyable.OnDie += OnDie;
		}
		
		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if(target == null || target.Destroyable == null)
				return;
			target.Destroyable.OnDie -= OnDie;
		}
		
		private void OnDie(Destroyable destroyable)
		{
			Targetable target = destroyable.GetComponent<Targetable>();
			// By default source and target are the same entity, so the source modifiers also land
			// on the one that died.
			Targetable source = target;
			if(usePlayerAsSource)
				source = Player.Instance.Targetable;
			ApplyModifiers(destroyable.GetComponent<Targetable>(), source);
		}
		
		public override string ToString() {
			return string.Format("on death, " + base.ToString());
		}

	}

}
