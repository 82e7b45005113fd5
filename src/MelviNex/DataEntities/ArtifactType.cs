/*
 * Abstract, polymorphically serialised base for artifact definitions with name, description, icon
 * and premium purchase references. Subclasses override OnPlayerSpawned to affect the player and
 * OnUnlock to gate unlocking, and by default unlocking completes at once.
 */
using System;
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;
using MelviNex.DataEntities;

namespace MelviNex.DataEntities {
	[JsonPolymorphic]
	[DisplayName("Artifacts")]
	public abstract class ArtifactType : RootEntity {
		[DisplayName("Name")]
		public EntityRef<StringType> name;
		[DisplayName("Description")]
		public EntityRef<StringType> description;
		[DisplayName("Icon")]
		public EntityRef<IconType> icon;
		[DisplayName("Premium Purchase")]
		public EntityRef<PremiumPurchaseType> premiumPurchase;
		
		public virtual void OnPlayerSpawned(Player a_player) {}
		public virtual void OnUnlock(TitleDialogueBox a_dialogue, Action a_onUnlock) { a_onUnlock(); }
	}
}
