/*
 * Reward that unlocks the next blacksmith slot for each character in the current profile that
 * accepts it.
 */
namespace MelviNex.DataEntities.Rewards
{
    using Core.Data.Annotations;
    using global::MelviNex.GameState.Entities;
    using Core;


    [DisplayName("Facebook Appraisal Slot Reward")]
    public class FacebookAppraisalRewardType : RewardType
    {
        #region RewardType

        public override void Apply()
        {
            foreach (var character in Service.Data.GameState.Profile.characters)
            {
                // When GiveReward returns false, that character is skipped, so slots unlock only
                // for characters that accepted this reward.
                if (!character.GiveReward(this))
                {
                    continue;
                }

                character.blacksmith.UnlockNextSlot();
            }
        }
        #endregion
    }
}
