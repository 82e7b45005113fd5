/*
 * Abstract base for marketing entries, stored as polymorphic JSON so each subclass keeps its type.
 * Start and end are local tick values read as whole days, and isActive and hasFinished compare a
 * local time against that window. Subclasses override Action and ActionLanguageKey to give the
 * entry its click behaviour and its button text key.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;

namespace MelviNex.DataEntities
{
    [Serializable]
    [DisplayName("Marketing")]
    [JsonPolymorphic]
    public abstract class MarketingType : RootEntity
    {

        [DisplayName("Start")]
        [DateTime(isUTC = false)]
        public long startDateLocalTicks;

        [DisplayName("End")]
        [DateTime(isUTC = false)]
        public long endDateLocalTicks;

        [DisplayName("Targets")]
        public List<DeviceType> targets;

        [DisplayName("Image Url")]
        public string imageUrl;

        [DisplayName("Always Show")]
        public bool alwaysShow;

        [DisplayName("Max Shows")]
        public int maxShows;

        [DisplayName("Click Reward")]
        public int clickReward;

        [DisplayName("Fullscreen")]
        public bool isFullScreen;

        [DisplayName("Once Per Session")]
        public bool oncePerSession;

        [DisplayName("Show Notification")]
        public bool showNotification;

        [DisplayName("Notifcation Text")]
        public EntityRef<StringType> notificationText;

        protected MarketingType() { }

        public virtual bool isValid
        {
            get { return true; }
        } 

        public bool isActive(System.DateTime currentLocalTime) {
            // A zero tick value means the date is unset, so the entry counts as neither active nor
            // finished.
            if (startDateLocalTicks == 0 || endDateLocalTicks == 0) {
                return false;
            }
            var start = new System.DateTime(startDateLocalTicks, DateTimeKind.Local).Date;
            // End becomes midnight after the end date so the whole last day counts: end ticks on 5
            // March 14:00 give 6 March 00:00, which itself still passes the <= test.
            var end = new System.DateTime(endDateLocalTicks, DateTimeKind.Local).Date.AddDays(1);
            return currentLocalTime >= start && currentLocalTime <= end;
        }

        public bool hasFinished(System.DateTime currentLocalTime) {
            if (startDateLocalTicks == 0 || endDateLocalTicks == 0) {
                return false;
            }
            var end = new System.DateTime(endDateLocalTicks, DateTimeKind.Local).Date.AddDays(1);
            return currentLocalTime > end;
        }

        public override string ToString()
        {
            return isActive(System.DateTime.UtcNow) ? "Active" : "Inactive";
        }

        /// <summary>
        /// Empty here; each shown subclass calls it before its own step.
        /// </summary>
        public virtual void Action() { }

        public virtual string ActionLanguageKey()
        {
            return null;
        }
    }
}
