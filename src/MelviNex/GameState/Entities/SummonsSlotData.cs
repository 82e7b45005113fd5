/*
 * Tracks one summons slot: a quest chain that becomes collectable after a wait measured from a UTC
 * start time, together with the local notifications scheduled for it. SetQuestChain starts the
 * wait, and isReady, timeRemaining and GetProgress read it. Hurry zeroes the wait, Collect hands
 * the chain out once, and Complete or Clear empty the slot for the next chain. Times are persisted
 * as UTC ticks behind JsonIgnore'd DateTime wrappers. PerformMaintenance pulls a future start time
 * back to now and clears a slot whose chain is missing or invalid.
 */
using System;
using Core;
using Core.Data.Entities;
using Core.Data.StateManager;
using Core.Helpers;
using JsonFx.Json;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

namespace MelviNex.GameState.Entities
{
    [Serializable]
    public class SummonsSlotData : IEntityContainer, IMaintainable
    {
        /// <summary>
        /// Null until Complete first stamps it. Clear leaves it untouched.
        /// </summary>
        public long? lastCompletionDateUTCTicks { get; set; }
        [JsonIgnore]
        public DateTime? lastCompletionDate
        {
            get { return lastCompletionDateUTCTicks == null ? (DateTime?) null : new DateTime(lastCompletionDateUTCTicks.Value, DateTimeKind.Utc); }
            set
            {
                if (value == null)
                {
                    lastCompletionDateUTCTicks = null;
                }
                else
                {
                    lastCompletionDateUTCTicks = value.Value.Ticks;
                }
            }
        }
        public long? waitStartUTCTicks {get; set;}
        [JsonIgnore]
        public DateTime? waitStartUTC
        {
            get { return waitStartUTCTicks == null ? (DateTime?)null : new DateTime(waitStartUTCTicks.Value, DateTimeKind.Utc); }
            set
            {
                if (value == null)
                {
                    waitStartUTCTicks = null;
                }
                else
                {
                    waitStartUTCTicks = value.Value.Ticks;
                }
            }
        }
        public int waitTime;
        /// <summary>
        /// Set by Collect and reset only by Clear, so a chain is collected at most once per
        /// assignment.
        /// </summary>
        public bool isCollected;
        public EntityRef<QuestChainType> questChain;
        public string localNotification;

        public bool isEmpty
        {
            get { return questChain == null || !questChain.hasValue; }
        }

        /// <summary>
        /// Ready means a quest chain is assigned and its wait has passed.
        /// </summary>
        public bool isReady
        {
            get { return isEmpty == false && Tasks.isReady(waitStartUTC, waitTime); }
        }

        public int? timeRemaining
        {
            get { return Tasks.timeRemaining(waitStartUTC, waitTime); }
        }

        /// <summary>
        /// True when the remaining time is at or below the configured threshold. With a threshold
        /// of 300, 120 remaining gives true and 301 gives false. A null remaining time gives false.
        /// </summary>
        public bool inFreeUnlockThreshold
        {
            get
            {
                var time = timeRemaining;
                if (time != null)
                {
                    return !(time > GameProperties.Instance.summons.freeUnlockThreshold);
                }

                return false;
            }
        }

        private void ClearSummonsNotification()
        {
            if (!string.IsNullOrEmpty(localNotification))
            {
                Env.Logger.Log("Removing summons notifiaction");
                Env.LocalNotifier.removeNotification(localNotification);
                localNotification = null;
            }
            else
            {
                Env.Logger.Log("Summons notification already removed");
            }
        }

        /// <summary>
        /// Nag notification identifiers are read from disk storage under fixed keys, and each one
        /// found is cancelled.
        /// </summary>
        private void ClearSummonsNagNotifications()
        {
            var nagDayNotif = Env.DiskStorage.Get("SUMMONS_NOTIFICATION_DAY_NAG");
            if (!string.IsNullOrEmpty(nagDayNotif))
            {
                Env.Logger.Log("Removing summons nag day notification");
                Env.LocalNotifier.removeNotification(nagDayNotif);
                nagDayNotif = null;
            }
            else
            {
                Env.Logger.Log("Summons nag day already removed");
            }

            var nagWeekNotif = Env.DiskStorage.Get("SUMMONS_NOTIFICATION_WEEK_NAG");
            if (!string.IsNullOrEmpty(nagWeekNotif))
            {
                Env.Logger.Log("Removing summons nag week notification");
                Env.LocalNotifier.removeNotification(nagWeekNotif);
                nagWeekNotif = null;
            }
            else
            {
                Env.Logger.Log("Summons nag week already removed");
            }
        }

        /// <summary>
        /// Returns null when the slot is not ready or was already collected. On success, it cancels
        /// the notifications but keeps the chain, so Complete or Clear must run to free the slot.
        /// </summary>
        public QuestChainType Collect()
        {
            if (!isReady || isCollected)
            {
                return null;
            }

            isCollected = true;
            ClearSummonsNotification();
            ClearSummonsNagNotifications();
            return questChain;
        }

        /// <summary>
        /// Only a ready slot completes. A clock earlier than the previous completion is logged but
        /// does not stop it. Clear runs before the stamp so that the new completion date survives.
        /// </summary>
        public void Complete()
        {
            if (!isReady)
            {
                return;
            }

            if (lastCompletionDate != null && Env.Clock.UtcNow < lastCompletionDate)
            {
                Env.Logger.LogWarning("Collection time mismatch detected. Time has been rolled forward and back");
            }

            Clear();
            lastCompletionDate = Env.Clock.UtcNow;
        }

        /// <summary>
        /// Throws on null and otherwise always returns true. Notifications and isCollected are left
        /// untouched.
        /// </summary>
        public bool SetQuestChain(QuestChainType newQuestChain, int time)
        {
            if (newQuestChain == null)
            {
                throw new ArgumentNullException("newQuestChain");
            }

            Env.Logger.LogInfo("Setting new quest " + newQuestChain + " to become available in " + time + " seconds");
            waitStartUTC = Env.Clock.UtcNow;
            waitTime = time;
            questChain = newQuestChain;

            return true;
        }

        /// <summary>
        /// Afterwards isEmpty is true, while lastCompletionDate is kept.
        /// </summary>
        public void Clear()
        {
            ClearSummonsNotification();
            ClearSummonsNagNotifications();

            isCollected = false;
            questChain = null;
            waitStartUTC = null;
            waitTime = 0;
        }

        public bool PerformMaintenance()
        {
            if (waitStartUTC != null)
            {
                if (waitStartUTC > Env.Clock.UtcNow)
                {
                    waitStartUTC = Env.Clock.UtcNow;
                }
            }

            // This clears every slot without a valid chain, empty ones included, so their
            // notifications are cancelled on each pass.
            if ((questChain == null) || !questChain.isValidAndHasValue)
            {
                Env.Logger.LogWarning("Missing Quest Chain in Summon Slot. Clearing summons");
                Clear();
            }

            return true;
        }

        public float GetProgress()
        {
            if (isEmpty)
            {
                return 0f;
            }

            if (waitTime == 0)
            {
                return 1f;
            }

            // Fraction of the wait elapsed. For example, 30 of 120 seconds remaining gives 0.75. It
            // relies on waitStartUTC being set whenever a chain is present.
            return 1f - (float)timeRemaining.Value / (float)waitTime;
        }

        /// <summary>
        /// Zeroing the wait makes GetProgress return 1. Only the slot's own notification is
        /// cancelled; nag notifications stay.
        /// </summary>
        public void Hurry()
        {
            Env.Reporting.Event(ReportingEvents.HurrySummonsSuccessful);

            waitTime = 0;
            ClearSummonsNotification();
        }
    }
}
