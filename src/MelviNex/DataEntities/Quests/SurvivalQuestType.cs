/*
 * Quest data that holds only a list of encounter references. InstanceType names SurvivalQuest as
 * the type this data maps to.
 */
using Core.Data.Annotations;
using Core.Data.Entities;
using System;
using System.Collections.Generic;

namespace MelviNex.DataEntities.Quests
{
  [DisplayName("Survival Quest Type")]
  public class SurvivalQuestType : QuestType
  {
    [DisplayName("Quest Encounters")]
    public List<EntityRef<EncounterType>> questEncounters;
    public override Type InstanceType { get { return typeof(SurvivalQuest); } }
  }
}
