/*
 * Defines an artifact that rewards friend count. On spawn it picks one tier and applies that
 * tier's modifiers to the player's Targetable, and unlocking it costs nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using MelviNex.DataEntities;

namespace MelviNex.DataEntities.Artifacts {
	[DisplayName("Social Artifact")]
	public class SocialArtifactType : ArtifactType {
		public class SocialTier : IEntityContainer {
			[DisplayName("Number Of Friends")]
			public int numberOfFriends;
			[DisplayName("Modifications")]
			public List<ModifierType> modifiers = new List<ModifierType>();
		}
		
		[DisplayName("Social Tiers")]
		public List<SocialTier> socialTiers = new List<SocialTier>();
		
		public override void OnPlayerSpawned(Player a_player) {
			int numberOfFriends = Service.Data.GameState.Profile.friends.Count;
			
			// Picks the highest threshold not above the friend count, so with tiers at 0, 5 and 10
			// and 7 friends the 5 tier wins. When the count is below every threshold, nothing is
			// applied.
			SocialTier socialTier = socialTiers
				.OrderBy(t => t.numberOfFriends)
				.LastOrDefault(t => t.numberOfFriends <= numberOfFriends);
			
			if (socialTier != null) {
				socialTier.modifiers.ForEach(m => m.Apply(a_player.Targetable));
			}
		}
		
		public override void OnUnlock(TitleDialogueBox a_dialogue, Action a_onUnlock) {
			a_onUnlock();
		}
	}
}
