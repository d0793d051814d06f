/*
 * Groups quests into an ordered arc that the quest manager walks in list order. It relays each
 * quest's start, update and completion: the quest raises its own event first, then the arc raises
 * its own. An empty arc counts as complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using UnityEngine;

namespace CALLENEX.Quests
{
    [CreateAssetMenu(fileName = "QuestsArcData_", menuName = "BPT/Quests Arc Data", order = 1)]
    public class QuestsArcDataSO : BaseDataSO
    {
        public Action<QuestDataSO> OnQuestStarted;
        public Action<QuestDataSO> OnQuestUpdated;
        public Action<QuestDataSO> OnQuestComplete;

        public List<QuestDataSO> QuestsList = new List<QuestDataSO>();
        public int Order;
        /// <summary>
        /// When null, the arc starts at quest manager Init; otherwise it starts once this quest
        /// completes.
        /// </summary>
        public QuestDataSO UnlockWithQuest;

        public bool IsComplete => QuestsList.All(q => q.IsComplete);

        public override void OnValidate()
        {
            ID = "questarc." + name.ToLower();
        }

        public void StartQuest(QuestDataSO quest)
        {
            quest.StartQuest();
            OnQuestStarted?.Invoke(quest);
        }

        public void UpdateQuest(QuestDataSO quest)
        {
            quest.UpdateQuest();
            OnQuestUpdated?.Invoke(quest);
        }

        public void CompleteQuest(QuestDataSO quest)
        {
            quest.CompleteQuest();
            OnQuestComplete?.Invoke(quest);
        }
    }
}
