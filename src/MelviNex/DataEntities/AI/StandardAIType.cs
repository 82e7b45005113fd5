/*
 * Makes StandardAI the component AIType.CreateAI adds to an actor.
 */
using System;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.AI {
	[DisplayName("Standard")]
	public class StandardAIType : AIType {
		public override Type InstanceType { get { return typeof(StandardAI); } }
	}
}
