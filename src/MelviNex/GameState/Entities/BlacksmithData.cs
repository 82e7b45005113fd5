/*
 * Keeps the blacksmith's identify slots, a fixed count of three, where the first slot is always
 * unlocked. SetInitValues builds fresh slots, and PerformMaintenance repairs loaded data to the
 * same shape. CopyTo resets the target to initial values before copying the unlocked slots across.
 * UnlockNextSlot opens slots strictly in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Data.Entities;
using Core.Data.StateManager;

namespace MelviNex.GameState.Entities
{
    public class BlacksmithData : IEntityContainer, IMaintainable
    {
        public static readonly int NumSlots = 3;

        public List<IdentifySlotData> identifySlots = new List<IdentifySlotData>();

        public BlacksmithData()
        { }

        /// <summary>
        /// Replaces any existing slots with three new ones and unlocks only the first.
        /// </summary>
        public void SetInitValues()
        {
            identifySlots = new List<IdentifySlotData>();
            for (int i = 0; i < NumSlots; i++)
            {
                identifySlots.Add(new IdentifySlotData());
            }

            identifySlots[0].Unlock();

        }

        /// <summary>
        /// A null list is replaced, a short list is padded up to NumSlots, and slot 0 is unlocked
        /// again if needed. Each slot's own maintenance result is ignored, so this always returns
        /// true.
        /// </summary>
        public bool PerformMaintenance()
        {
            if (identifySlots == null)
            {
                identifySlots = new List<IdentifySlotData>();
            }

            while (identifySlots.Count < NumSlots) { identifySlots.Add(new IdentifySlotData()); }

            if (!identifySlots[0].isUnlocked)
            {
                identifySlots[0].Unlock();
            }

            identifySlots.ForEach(p => p.PerformMaintenance());

            return true;
        }

        /// <summary>
        /// The target is reset first, so any slot that is locked in the source ends up in its
        /// initial state in the target. Unlocked slots copy their start time, unlock date, identify
        /// period and item reference by index.
        /// </summary>
        public void CopyTo(BlacksmithData a_to)
        {
            a_to.SetInitValues();
            for (int i = 0; i < identifySlots.Count; i++)
            {
                if (identifySlots[i].isUnlocked)
                {
                    var fromSlot = identifySlots[i];
                    var toSlot = a_to.identifySlots[i];
                    toSlot.startTimeUTCTicks = fromSlot.startTimeUTCTicks;
                    toSlot.unlockedDateUTCTicks = fromSlot.unlockedDateUTCTicks;
                    toSlot.identPeriod = fromSlot.identPeriod;
                    toSlot.item = fromSlot.item;
                }
            }
            

            
        }

        /// <summary>
        /// Unlocks the lowest-indexed locked slot, leaving the rest locked; it does nothing when
        /// every slot is already unlocked.
        /// </summary>
        public void UnlockNextSlot()
        {
            for (int i = 0; i < identifySlots.Count; i++)
            {
                if (!identifySlots[i].isUnlocked)
                {
                    identifySlots[i].Unlock();
                    break;
                }
            }
        }
    }


}
