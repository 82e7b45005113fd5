/*
 * Abstract base for data-defined rewards; each subclass grants its effect in a parameterless
 * Apply.
 */
namespace MelviNex.DataEntities
{
    using System;
    using Core.Data.Annotations;
    using Core.Data.Entities;
    using JsonFx.Json;
    [JsonPolymorphic]
    [DisplayName("Rewards")]
    [Serializable]
    public abstract class RewardType : RootEntity
    {
        [DisplayName("Single Use")]
        public bool singleUse;

        #region Behaviour

        /// <summary>
        /// Takes no target, so subclasses must find who to reward themselves, for example from the
        /// game state.
        /// </summary>
        public abstract void Apply();

        public override string ToString()
        {
            return this.entityId;
        }

        #endregion
    }
}
