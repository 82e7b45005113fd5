using System;
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;

namespace MelviNex.DataEntities {
	[Serializable]
	[JsonPolymorphic]
	[DisplayName("AI")]
	public abstract class AIType : RootEntity {
		[DisplayName("Avoid Obstacles")]
		public bool avoidObstacles;
		/// <summary>
		/// The AI re-thinks after a random time between the two, in seconds.
		/// </summary>
		[DisplayName("Min AI Interval")]
		public float minAIInterval;
		[DisplayName("Max AI Interval")]
		public float maxAIInterval;
		[DisplayName("Can Flee")]
		public bool canFlee;

		public override string ToString() { return entityId; }

		/// <summary>
		/// Must name an AI component type.
		/// </summary>
		public abstract Type InstanceType { get; }

		/// <summary>
		/// Adds the InstanceType component to the actor's GameObject and hands it this type.
		/// </summary>
		public global::AI CreateAI(Actor actor) {
			global::AI ai = actor.gameObject.AddComponent(InstanceType) as global::AI;
			ai.AIType = this;
			return ai;
		}
	}
}
