/*
 * Quest data that lists encounter references and named targets, each with a health value.
 * InstanceType maps this data to the ProtectArtifactQuest class.
 */
using Core.Data.Annotations;
using Core.Data.Entities;
using Core.Helpers;
using System;
using System.Collections.Generic;

namespace MelviNex.DataEntities.Quests
{
  [DisplayName("Protect Artifact")]
  public class ProtectArtifactQuestType : QuestType
  {
    [DisplayName("Quest Encounters")]
    public List<EntityRef<EncounterType>> questEncounters;        
    [DisplayName("Quest Targets")]
    public List<ProtectTargetData> protectTargets;
    public class ProtectTargetData : IEntityContainer
    {
      public string targetName;
      public float health;
    }
    public override Type InstanceType { get { return typeof(ProtectArtifactQuest); } }
  }
}
