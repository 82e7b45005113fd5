/*
 * Quest data that lists named goals and carries a Follow Order flag and a particle prefab path.
 * InstanceType maps it to the VisitLocationQuest class.
 */
using Core.Data.Annotations;
using Core.Data.Entities;
using System;
using System.Collections.Generic;

namespace MelviNex.DataEntities.Quests
{
  [DisplayName("Visit Location")]
  public class VisitLocationQuestType : QuestType
  {
    [DisplayName("Goals")]
    public List<Goal> goals;
    [DisplayName("Follow Order")]
    public bool ordered;
    [DisplayName("Particle")]
    [PrefabReference]
    public string particlePrefab;
    public class Goal : IEntityContainer
    {
      public string goalName;
    }
    public override Type InstanceType { get { return typeof(VisitLocationQuest); } }
  }
}
