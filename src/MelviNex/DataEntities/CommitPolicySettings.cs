/*
 * A root entity of editor-set commit policy settings: a policy type, a server save threshold, and
 * flags that force or prevent server saves.
 */
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities
{
    [DisplayName("Commit Policies")]
    public class CommitPolicySettings : RootEntity
    {
        [DisplayName("Policy Type")]
        public CommitPolicyType PolicyType;
        [DisplayName("Server Threshold")]
        public int SaveThreshold;
        [DisplayName("Force Server Save")]
        public bool ForceSave;
        [DisplayName("No Server Save")]
        public bool NeverSaveToServer;
    }
}
