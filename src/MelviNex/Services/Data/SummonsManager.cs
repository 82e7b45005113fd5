/*
 * Picks, schedules and hands out a character's next summons, meaning the quest chain that will be
 * offered once the character's summons slot becomes ready. Selection follows the character's
 * class-defined linear list or a random mix of continuing and new chains. A chosen chain is stored
 * in the slot together with a wait time that an equipped summons artifact can shorten. Local
 * reminder notifications are scheduled alongside it. The expected order is SelectNewSummons, then
 * GetActiveQuest once the slot is ready (this collects it and registers the chain), then Complete,
 * which starts the next selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Data.Entities;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Artifacts;
using static MelviNex.DataEntities.ClassType;
using MelviNex.Filters;
using MelviNex.GameState;
using MelviNex.GameState.Entities;

namespace MelviNex.Services.Data
{
	public class SummonsManager
	{
		/// <summary>
		/// Upper bound on incomplete chains a character may have; read from game properties on
		/// every access and rejected with an exception only when it is exactly zero.
		/// </summary>
		private static int MaxActiveChains
		{
			get
			{
				int maxActiveChains = GameProperties.Instance.summons.maxActiveChains;
				if (maxActiveChains == 0)
				{
					throw new Exception("Max Active Chains cannot be set to zero");
				}
				return maxActiveChains;
			}
		}

		/// <summary>
		/// Cap on a character's total activeChains list, counting completed chains too; it throws
		/// on zero like MaxActiveChains.
		/// </summary>
		private static int MaxChains
		{
			get
			{
				int maxChains = GameProperties.Instance.summons.maxChains;
				if (maxChains == 0)
				{
					throw new Exception("Max Chains cannot be set to zero");
				}
				return maxChains;
			}
		}

		/// <summary>
		/// Returns the wait in seconds, as later passed to AddSeconds, before a newly chosen
		/// summons becomes ready.
		/// </summary>
		public int CalculatedWaitTime(CharacterData character)
		{
			// The summons time table is indexed from level 1, so a level-1 character reads entry 0
			// and the level must lie within the table's length.
			int waitTime = GameProperties.Instance.summons.summonsTime[character.level - 1].time;
			// Only the first non-null loadout artifact whose type is a SummonsArtifactType counts;
			// any further summons artifacts are ignored.
			ArtifactData artifactData = Core.Service.Data.GameState.Profile.artifactLoadout.Artifacts.Where((ArtifactData a) => a != null && (a.type.entity as SummonsArtifactType) != null).FirstOrDefault();
			if (artifactData != null)
			{
				// The result is scaled and truncated toward zero: a 3600-second base with
				// summonsPercentage 0.75 becomes 2700.
				waitTime = (int)((artifactData.type.entity as SummonsArtifactType).summonsPercentage * (float)waitTime);
			}
			return waitTime;
		}

		/// <summary>
		/// Puts the given chain straight into the slot with zero wait, skipping selection and the
		/// notifications that SelectNewSummons schedules.
		/// </summary>
		public bool SetNewImmediateSummons(CharacterData character, QuestChainType questChain)
		{
			return character.summonsSlot.SetQuestChain(questChain, 0);
		}

		/// <summary>
		/// With zero wait the waitTime &gt; 0 branch below is skipped, so no notifications are
		/// scheduled.
		/// </summary>
		public bool SelectNewImmediateSummons(CharacterData character)
		{
			return SelectNewSummons(character, 0);
		}

		public bool SelectNewSummons(CharacterData character)
		{
			int waitTime = CalculatedWaitTime(character);
			return SelectNewSummons(character, waitTime);
		}

		/// <summary>
		/// Chooses a chain for an empty slot, stores it with the given wait and returns true only
		/// when the slot accepted it.
		/// </summary>
		private bool SelectNewSummons(CharacterData character, int waitTime)
		{
			Core.Env.Logger.Log("Selecting new Summons for " + character.name + " (Level " + character.level + ")");
			// An occupied slot is never overwritten; the caller must complete or clear it first.
			if (!character.summonsSlot.isEmpty)
			{
				Core.Env.Logger.Log("Summons slot is not empty, so cannot choose a new summons. Aborting");
				return false;
			}
			QuestChainType questChainType = null;
			if (character.linearQuests)
			{
				questChainType = SelectSummonsLinear(character);
			}
			else
			{
				questChainType = SelectSummonsRandom(character, waitTime);
			}
			if (questChainType != null)
			{
				Core.Env.Logger.Log("Using chain " + questChainType.name);
				if (character.summonsSlot.SetQuestChain(questChainType, waitTime))
				{
					Core.Env.Logger.Log("Summons has been set.");
					// A chain already in activeChains resumes at its next quest, while a chain not
					// yet collected starts at its first quest; this quest's title and description
					// make up the notification text. SingleOrDefault throws if the chain appears
					// twice.
					QuestChainData questChainData = character.activeChains.Where((QuestChainData a) => a.questChain == questChainType).SingleOrDefault();
					QuestType questType = (questChainData == null) ? questChainType.quests.First() : questChainData.GetNext().quest;
					// The ready notification's id is kept on the slot as its localNotification.
					if (waitTime > 0)
					{
						string notificationText = $"{Core.Service.GetLocalisedString(questType.summonsTitle)} - {Core.Service.GetLocalisedString(questType.summonsDescription)}";
						character.summonsSlot.localNotification = SummonsNotification(notificationText, Core.Service.GetLocalisedString("SUMMONS_NOTIFICATION_ACTION"), Core.Env.Clock.Now.AddSeconds(waitTime), questChainType.entityId);
						// The day and week reminders use fixed storage keys, so only one pair
						// exists at a time across all characters; the earlier pair is removed
						// before being replaced.
						string dayNagId = Core.Env.DiskStorage.Get("SUMMONS_NOTIFICATION_DAY_NAG");
						if (!string.IsNullOrEmpty(dayNagId))
						{
							Core.Env.LocalNotifier.removeNotification(dayNagId);
						}
						string weekNagId = Core.Env.DiskStorage.Get("SUMMONS_NOTIFICATION_WEEK_NAG");
						if (!string.IsNullOrEmpty(weekNagId))
						{
							Core.Env.LocalNotifier.removeNotification(weekNagId);
						}
						// Reminders fire 86400 seconds (one day) and 604800 seconds (one week)
						// after now; their ids are saved so the next selection can remove them.
						dayNagId = SummonsNotification(Core.Service.GetLocalisedString("SUMMONS_NOTIFICATION_DAY_NAG"), Core.Service.GetLocalisedString("SUMMONS_NOTIFICATION_ACTION"), Core.Env.Clock.Now.AddSeconds(86400.0), questChainType.entityId);
						Core.Env.DiskStorage.Set("SUMMONS_NOTIFICATION_DAY_NAG", dayNagId);
						weekNagId = SummonsNotification(Core.Service.GetLocalisedString("SUMMONS_NOTIFICATION_WEEK_NAG"), Core.Service.GetLocalisedString("SUMMONS_NOTIFICATION_ACTION"), Core.Env.Clock.Now.AddSeconds(604800.0), questChainType.entityId);
						Core.Env.DiskStorage.Set("SUMMONS_NOTIFICATION_WEEK_NAG", weekNagId);
					}
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Returns either a continuable active chain or a newly picked one, or null when neither is
		/// possible.
		/// </summary>
		private QuestChainType SelectSummonsRandom(CharacterData character, int waitTime)
		{
			QuestChainType result = null;
			// A chain is continuable when it is unfinished and its next quest suits the
			// character's level. The query is lazy, so Count() and the later random pick each
			// re-run it.
			IEnumerable<QuestChainData> continuableChains = from a in character.activeChains
				where !a.allQuestsComplete && a.GetNext().quest.entity.isInLevelRange(character.level)
				select a;
			bool hasContinuableChains = continuableChains.Count() > 0;
			if (!hasContinuableChains)
			{
				Core.Env.Logger.Log("We have no chains we can continue with, let's pick one");
				// With nothing to continue, a new chain is tried only while the number of
				// unfinished chains is below MaxActiveChains; otherwise null is returned.
				if (character.activeChains.Where((QuestChainData a) => !a.allQuestsComplete).Count() < MaxActiveChains)
				{
					QuestChainType questChainType = SelectNewQuestChain(character);
					if (questChainType == null)
					{
						Core.Env.Logger.Log("We could not find a new chain to use, aborting.");
						return null;
					}
					Core.Env.Logger.Log("Selected new quest chain " + questChainType.name);
					result = questChainType;
				}
				else
				{
					Core.Env.Logger.Log("We have no space for new chains, abort.");
				}
			}
			else
			{
				Core.Env.Logger.Log("We have some chains we can use.");
				// A random roll at or above the number of unfinished chains opts for a new chain,
				// so the fewer chains are in progress, the likelier a new one is.
				if (Core.Env.Random.Range(0, MaxActiveChains) >= character.activeChains.Where((QuestChainData q) => !q.allQuestsComplete).Count())
				{
					Core.Env.Logger.Log("We've decided to pick a new chain instead of an existing");
					QuestChainType newQuestChain = SelectNewQuestChain(character);
					if (newQuestChain != null)
					{
						Core.Env.Logger.Log("Picked the new chain " + newQuestChain.name);
						result = newQuestChain;
					}
					else
					{
						Core.Env.Logger.Log("Could not find a new chain to use");
					}
				}
				// Falls back to a random continuable chain when no new chain was wanted or none
				// could be found, so this branch never returns null.
				if (result == null)
				{
					result = Core.Helpers.Math.Random(continuableChains).questChain;
					Core.Env.Logger.Log("We aren't using a new chain, let's just run with " + result.name);
				}
			}
			return result;
		}

		/// <summary>
		/// Walks the class's ordered linearQuests list using character.linearQuestIndex, which this
		/// method advances in place.
		/// </summary>
		private QuestChainType SelectSummonsLinear(CharacterData character)
		{
			List<LinearQuest> linearQuests = character.characterClass.entity.linearQuests;
			// An index past the end of the list yields null, and the method then returns null.
			LinearQuest linearQuest = ((character.linearQuestIndex >= linearQuests.Count) ? null : linearQuests[character.linearQuestIndex]);
			if (linearQuest != null)
			{
				QuestChainData questChainData = character.activeChains.Where((QuestChainData a) => a.questChain == linearQuest.questChain).SingleOrDefault();
				// An entry naming a specific quest counts as done when that quest is complete in
				// its active chain; an entry without one needs the whole chain complete. Either
				// way the index moves on by at most one step per call.
				if (linearQuest.specificQuest != null)
				{
					if (questChainData != null)
					{
						QuestData questData = questChainData.quests.Where((QuestData q) => q.quest.entityId == linearQuest.specificQuest.entityId).SingleOrDefault();
						if (questData != null && questData.isComplete)
						{
							character.linearQuestIndex++;
							linearQuest = ((character.linearQuestIndex >= linearQuests.Count) ? null : linearQuests[character.linearQuestIndex]);
						}
					}
				}
				else if (questChainData != null && questChainData.allQuestsComplete)
				{
					character.linearQuestIndex++;
					linearQuest = ((character.linearQuestIndex >= linearQuests.Count) ? null : linearQuests[character.linearQuestIndex]);
				}
				// The entry after an advance is returned without checking its own completion, and
				// is null if the advance ran past the end of the list.
				return linearQuest?.questChain;
			}
			return null;
		}

		/// <summary>
		/// fireTime is an absolute fire time. The returned id is what removeNotification later
		/// takes, and the chain id travels in the payload under "questChainId".
		/// </summary>
		private static string SummonsNotification(string notificationText, string actionText, DateTime fireTime, string questID)
		{
			Notification notification = new Notification
			{
				time = fireTime,
				action = actionText,
				text = notificationText,
				badgeCount = 0
			};
			notification.data["questChainId"] = questID;
			return Core.Env.LocalNotifier.scheduleLocalNotification(notification);
		}

		/// <summary>
		/// Returns the next quest of the slot's chain, or null if the slot isn't ready or its chain
		/// isn't among activeChains.
		/// </summary>
		public QuestData GetActiveQuest(CharacterData character)
		{
			if (!character.summonsSlot.isReady)
			{
				return null;
			}
			if (!character.summonsSlot.isCollected)
			{
				// Collection happens lazily here, and it is what adds the chain to activeChains
				// before the lookup below.
				Collect(character);
			}
			QuestChainData questChainData = character.activeChains.SingleOrDefault((QuestChainData c) => c.questChain == character.summonsSlot.questChain);
			if (questChainData == null)
			{
				return null;
			}
			return questChainData.GetNext();
		}

		/// <summary>
		/// Does nothing unless the slot is ready and not yet collected, so repeated calls are
		/// harmless.
		/// </summary>
		private void Collect(CharacterData character)
		{
			if (!character.summonsSlot.isReady || character.summonsSlot.isCollected)
			{
				return;
			}
			QuestChainType questChainType = character.summonsSlot.Collect();
			QuestChainData questChainData = character.activeChains.Where((QuestChainData c) => c.questChain == questChainType).SingleOrDefault();
			if (questChainData == null)
			{
				// A chain is first registered as active on collection, which starts its progress
				// at the first quest.
				questChainData = new QuestChainData(questChainType);
				character.activeChains.Add(questChainData);
			}
		}

		/// <summary>
		/// Ignored unless the slot is both ready and collected, that is, after GetActiveQuest has
		/// been called.
		/// </summary>
		public void Complete(CharacterData character)
		{
			if (!character.summonsSlot.isReady || !character.summonsSlot.isCollected)
			{
				return;
			}
			character.summonsSlot.Complete();
			// A replacement is chosen straight away with the artifact-adjusted wait, which also
			// reschedules notifications; a false result is discarded.
			SelectNewSummons(character);
		}

		/// <summary>
		/// Returns a random chain type the character can start, or null.
		/// </summary>
		private QuestChainType SelectNewQuestChain(CharacterData character)
		{
			// The count includes completed chains, so finished chains still take up room toward
			// MaxChains.
			if (character.activeChains.Count == MaxChains)
			{
				return null;
			}
			// Candidates must have quests, suit the character's level, not already be active for
			// the character, and pass the class restriction.
			IEnumerable<QuestChainType> candidateChains = Core.Env.DataSet.GetSet<QuestChainType>().HasQuests().InLevelRange(character.level)
				.IsNotActiveChain(character)
				.MeetsClassRestriction(character.characterClass);
			if (candidateChains.Count() == 0)
			{
				return null;
			}
			return Core.Helpers.Math.Random(candidateChains);
		}
	}
}
