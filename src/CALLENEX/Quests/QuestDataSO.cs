/*
 * Defines a quest as an asset with an ordered list of objectives, each counting matched events up
 * to a target. A quest counts as complete once every objective is, so a quest with no objectives
 * is complete at once. StartQuest, UpdateQuest and CompleteQuest only raise the matching event;
 * the quest manager does the counting and decides when to call them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using CALLENEX.Research;
using UnityEngine;

namespace CALLENEX.Quests
{
    [CreateAssetMenu(fileName = "QuestData_", menuName = "BPT/Quest Data", order = 1)]
    public class QuestDataSO : BaseDataSO
    {
        public Action<QuestDataSO> OnQuestStarted;
        public Action<QuestDataSO> OnQuestUpdated;
        public Action<QuestDataSO> OnQuestComplete;
        
        public List<QuestObjectivesData> Objectives = new List<QuestObjectivesData>();
        public bool IsLastQuest;
        public AchievementsData UnlocksAchievement;
        
        public string NameTerm => $"Quests/{ID}";
        public string DescriptionTerm => $"Quests/{ID}_desc";
        public bool IsComplete => Objectives.All(obj => obj.IsComplete);

        public override void OnValidate()
        {
            ID = "quest." + name.ToLower();
        }

        public void StartQuest()
        {
            OnQuestStarted?.Invoke(this);
        }

        public void UpdateQuest()
        {
            OnQuestUpdated?.Invoke(this);
        }

        public void CompleteQuest()
        {
            OnQuestComplete?.Invoke(this);
        }
    }

    [Serializable]
    public class QuestObjectivesData
    {
        public QuestEvent TargetEvent;
        public int TargetAmount = 1;
        /// <summary>
        /// Runtime progress, kept out of the asset's serialized data; the quest save restores it
        /// and the quest manager resets it.
        /// </summary>
        [NonSerialized]
        public int Amount;

        public bool IsComplete => TargetAmount <= Amount;
    }
}
