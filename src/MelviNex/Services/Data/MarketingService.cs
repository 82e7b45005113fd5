/*
 * Tracks per-device counters for marketing entries and chooses which one to show next. Impression,
 * click and priority values live in device storage under keys made from each entry's entityId plus
 * a suffix, and a separate prefixed key marks a once-per-session entry after its first impression.
 * GetActive merges data-set entries that target the current device and are active now with the
 * remote list given to UpdateRemoteMarketing. GetNext filters that set and rotates through it by
 * raising the stored priority of whatever it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using MelviNex;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Marketing;
using Core.Helpers;

namespace MelviNex.Services.Data
{
    public class MarketingService
    {
        /// <summary>
        /// Last list passed to UpdateRemoteMarketing; null means no remote entries, and GetActive
        /// then skips it.
        /// </summary>
        private List<MarketingType> RemoteMarketing { get; set; }

        private static readonly string MarketingClickSuffix = "_marketing_click";
        private static readonly string MarketingImpressionSuffix = "_marketing_impression";
        private static readonly string MarketingPrioritySuffix = "_marketing_priority";
        private static readonly string MarketingPlayerPrefsPrefix = "marketing_";

        // ----- Query Helpers -----
        public int GetImpressionCount(MarketingType marketing)
        {
            var key = marketing.entityId + MarketingImpressionSuffix;
            // An absent key reads as 0 through the nullable result, so an unseen entry has no
            // impressions.
            return Env.DeviceStorage.GetInt(key) ?? 0;
        }
        public int GetClickCount(MarketingType marketing)
        {
            var key = marketing.entityId + MarketingClickSuffix;
            return Env.DeviceStorage.GetInt(key) ?? 0;
        }
        public int GetDisplayPriority(MarketingType marketing)
        {
            var key = marketing.entityId + MarketingPrioritySuffix;
            return Env.DeviceStorage.GetInt(key) ?? 0;
        }

        // ----- Update Helpers -----
        private void IncrementImpressionCount(MarketingType marketing)
        {
            var key = marketing.entityId + MarketingImpressionSuffix;
            // Reads the current count first, so an absent key makes the first stored value 1.
            Env.DeviceStorage.Set(key, GetImpressionCount(marketing) + 1);
        }
        private void IncrementClickCount(MarketingType marketing)
        {
            var key = marketing.entityId + MarketingClickSuffix;
            Env.DeviceStorage.Set(key, GetClickCount(marketing) + 1);
        }
        private void SetDisplayPriority(MarketingType marketing, int priority)
        {
            var key = marketing.entityId + MarketingPrioritySuffix;
            Env.DeviceStorage.Set(key, priority);
        }

        // ----- Client API -----
        public void RecordClick(MarketingType marketing)
        {
            if (marketing == null)
                return;

            IncrementClickCount(marketing);
            Env.Reporting.Event(ReportingEvents.MarketingClick, ReportingArgs.MarketingId, marketing.entityId);
        }
        public void RecordImpression(MarketingType marketing)
        {
            if (marketing == null)
                return;

            IncrementImpressionCount(marketing);
            Env.Reporting.Event(ReportingEvents.MarketingImpression, ReportingArgs.MarketingId, marketing.entityId);

            // The stored mark makes HasKey true, which excludes the entry from GetNext until
            // ClearPlayerPrefs removes it.
            if (marketing.oncePerSession)
            {
                var key = MarketingPlayerPrefsPrefix+marketing.entityId;
                Env.DeviceStorage.Set(key, 1);
            }
        }

        public IEnumerable<MarketingType> GetActive() 
        {
            // A local entry needs non-null targets that include this device type and must be
            // active at the clock's current time; ToList lets remote entries be appended.
            var activeMarketing = Env.DataSet.GetSet<MarketingType>()
                                             .Where(m => m.targets != null &&
                                                    m.targets.Contains(Env.DeviceType) &&
                                                    m.isActive(Env.Clock.Now)).ToList();

            if (RemoteMarketing != null)
            {
                // Remote entries are checked only for being active, not for their targets.
                activeMarketing.AddRange(RemoteMarketing.Where(m => m.isActive(Env.Clock.Now)));
            }
            return activeMarketing;
        }

        public MarketingType GetNextOfType<T>() 
        {
            // Filters by the runtime type of each entry against the type argument.
            var showableOfType = GetActive().Where(m => m is T);
            return GetNext(showableOfType);
        }
        public MarketingType GetNext(IEnumerable<MarketingType> activeMarketing)
        {
            // Grab the max priority while we are counting
            var maxPriority = 0;
            MarketingType next = null;
            // An entry qualifies if it is always shown or still under maxShows, has no session
            // mark and is valid. The query is lazy, so each enumeration below re-reads storage.
            var showable = activeMarketing.Where(m =>
                                         (   m.alwaysShow ||
                                             GetImpressionCount(m) < m.maxShows) &&
                                         !HasKey(m) && m.isValid);
            if (showable.Count() == 0)
                return null;

            // Find the Max Priority

            foreach (var m in showable)
            {
                var p = GetDisplayPriority(m);
                // Starts from 0, so with no stored priorities maxPriority stays 0.
                if (p > maxPriority)
                    maxPriority = p;
            }

            // Find the first one with a lower priority
            foreach (var m in showable)
            {
                var p = GetDisplayPriority(m);
                
                // Example: priorities A=2, B=1, C=2 give max 2, so B is returned and set to 3; the
                // next call sees max 3 and returns A, giving a rotation in sequence order.
                if (p < maxPriority)
                {
                    next = m;
                    break;
                }
            }

            // If there isn't a lower one, pick a random one
            if (next == null)
            {
                // Reached when every showable entry shares the max, such as all 0 on first use.
                next = Core.Helpers.Math.Random(showable);
            }

            // bump priorities as needed
            if (maxPriority == Int32.MaxValue)
            {
                // Adding 1 to Int32.MaxValue would overflow, so all showable priorities restart at
                // 0 and the chosen entry gets 1.
                maxPriority = 0;
                foreach (var m in showable)
                {
                    SetDisplayPriority(m, 0);
                }
            }

            SetDisplayPriority(next, maxPriority + 1);
            
            return next;
        }

        public MarketingType GetNext() 
        {
            return GetNext( GetActive());
        }

        public bool IsAvailableForTrial(ClassType classType)
        {
            var active = GetActive();
            // Counts active class-trial entries whose trialClass matches the given class.
            var have = (from m in active
                       where (m as ClassTrialMarketingType) != null
                       let trial = m as ClassTrialMarketingType
                       where trial.trialClass == classType
                       select trial).Count();
            return have > 0;
        }

        public float GetClassCostMultiplier(ClassType classType)
        {
            float? mult = null;
            return mult ?? 1;
        }

        public bool HasKey(MarketingType m)
        {
            // True only while the once-per-session mark written by RecordImpression is stored.
            return Env.DeviceStorage.HasKey(MarketingPlayerPrefsPrefix+m.entityId);
        }

        public void ClearPlayerPrefs()
        {
            // Walks only entries in the data set, so marks on remote-only entries stay stored.
            foreach (MarketingType m in Env.DataSet.GetSet<MarketingType>())
            {
                Env.DeviceStorage.Remove(MarketingPlayerPrefsPrefix + m.entityId);
            }
        }

        public void UpdateRemoteMarketing(IEnumerable<MarketingType> marketing)
        {
            if (marketing == null)
            {
                RemoteMarketing = null;
                return;
            }
            // ToList takes a snapshot of the sequence at call time.
            RemoteMarketing = marketing.ToList();
        }
    }
}
