/*
 * Root container for the audit logs, holding funding records and in-game purchase records, stored
 * under a fixed key.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Data.StateManager;

namespace MelviNex.GameState.Entities.Auditing
{
    [Serializable]
    public class AuditData: IMaintainable, IStateEntity, IStorable
    {
        /// <summary>
        /// Both lists start out empty rather than null, so callers can append to a new instance at
        /// once.
        /// </summary>
        public List<FundingAuditData> FundingAudit = new List<FundingAuditData>();
        public List<PurchaseAuditData> PurchaseAudit = new List<PurchaseAuditData>();

        public AuditData()
        {
        }

        public bool PerformMaintenance()
        {
            return true;
        }

        public string StorageKey
        {
            get { return "AUDIT_LOGS"; }
        }
    }
}
