/*
 * While applied, listens to buff activation and deactivation events raised through the ActorBuff
 * type itself rather than through a given actor, so it reacts to matching buffs whichever actor
 * holds them. When a buff of the configured category starts, the target modifiers go onto the
 * buff's holder and the source modifiers onto the buff's source. When it ends, the same lists are
 * reverted on the same sides.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Buff Augment Trigger")]
	public class BuffAugmentTriggerModifierType : TriggerModifierType 
	{
		[DisplayName("Buff Category")]
		public EntityRef<BuffCategoryType> buffCategory;
	
		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			ActorBuff.OnBuffActivated += OnBuffActivated;
			ActorBuff.OnBuffDeactivated += OnBuffDeactivated;
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			ActorBuff.OnBuffActivated -= OnBuffActivated;
			ActorBuff.OnBuffDeactivated -= OnBuffDeactivated;
		}

		void OnBuffActivated(ActorBuff buff)
		{
			if (buff.Category == buffCategory)
			{
				foreach (ModifierType m in targetModifiers)
					m.Apply(buff.TargetActor.Targetable, buff.Source, null);

				foreach (ModifierType m in sourceModifiers)
					m.Apply(buff.Source, buff.TargetActor.Targetable, null);
			}
		}

		void OnBuffDeactivated(ActorBuff buff)
		{
			if (buff.Category == buffCategory)
			{
				foreach (ModifierType m in targetModifiers)
					m.Revert(buff.TargetActor.Targetable, null);

				// Revert takes only the object being restored, so the source list is reverted on
				// the buff source alone.
				foreach (ModifierType m in sourceModifiers)
					m.Revert(buff.Source, null);
			}
		}

		public override string ToString()
		{
			return string.Format("augment buff {0} with {1}", (buffCategory != null ? buffCategory.entity.ToString() : "<none>"), base.ToString());
		}
	}
}
