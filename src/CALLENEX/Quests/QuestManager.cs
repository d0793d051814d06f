/*
 * Tracks quest progress across every quest arc in the data storage. Game code reports happenings
 * through SendEvent; an event is queued only if some incomplete quest has an objective waiting for
 * it, and HandleActiveQuests then lets each objective of an active quest consume one matching
 * queued event. Completing a quest starts the next eligible one in its arc and the arcs it
 * unlocks, reports analytics and achievements, and may trigger a save. Objective progress lives on
 * the shared quest assets, so ApplySave restores it and Dispose zeroes it, while ToSaveSchema
 * writes completed arcs, queued events and active quest progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using CALLENEX.Services;
using UnityEngine;

namespace CALLENEX.Quests
{
    public class QuestManager : IMPTService
    {
        public Action<QuestDataSO> OnQuestStarted;
        public Action<QuestDataSO> OnQuestUpdated;
        public Action<QuestDataSO> OnQuestComplete;
        
        /// <summary>
        /// Quests started and not yet completed, in start order; only their objectives consume
        /// queued events.
        /// </summary>
        private readonly List<QuestDataSO> _activeQuests = new List<QuestDataSO>();
        /// <summary>
        /// Events waiting for an objective to consume them; an event can wait here for a quest that
        /// has not started yet.
        /// </summary>
        private readonly List<QuestEvent> _collectedQuestEvents = new List<QuestEvent>();
        /// <summary>
        /// False during Init, which keeps analytics calls out of the quest starts and completions
        /// that Init causes.
        /// </summary>
        private bool _initCompleted;
        /// <summary>
        /// Set when an objective completes or an arc unlocks; HandleActiveQuests saves once at its
        /// end and clears it.
        /// </summary>
        private bool _needToSave;
        private AnalyticsManager _analyticsManager;
        private AchievementsManager _achievementsManager;

        /// <summary>
        /// Starts the first incomplete quest of each arc that has no unlocking quest or whose
        /// unlocking quest is already complete, so the result depends on objective progress as it
        /// stands when this is called. Starting a quest also handles queued events, so quests may
        /// complete and chain during Init.
        /// </summary>
        public void Init(AnalyticsManager analyticsManager, AchievementsManager achievementsManager)
        {
            _analyticsManager = analyticsManager;
            _achievementsManager = achievementsManager;
            
            foreach (var questsArc in DataManager.DataStorage.QuestArcs)
            {
                if (questsArc.UnlockWithQuest == null ||
                   (questsArc.UnlockWithQuest != null && questsArc.UnlockWithQuest.IsComplete))
                {
                    StartFirstAvailableQuest(questsArc);
                }
            }
            
            _initCompleted = true;
        }

        /// <summary>
        /// Objective amounts are runtime state on the quest assets, so they are zeroed here or they
        /// would carry into the next session.
        /// </summary>
        public void Dispose()
        {
            _activeQuests.Clear();
            _collectedQuestEvents.Clear();

            foreach (var arc in DataManager.DataStorage.QuestArcs)
            {
                foreach (var quest in arc.QuestsList)
                {
                    ResetAllObjectives(quest);
                }
            }
        }

        /// <summary>
        /// An arc whose quests are all complete starts nothing.
        /// </summary>
        private void StartFirstAvailableQuest(QuestsArcDataSO questsArc)
        {
            QuestDataSO firstQuest = questsArc.QuestsList.FirstOrDefault(i => !i.IsComplete);
            
            if (firstQuest != null)
            {
                StartQuest(firstQuest);
            }
        }
        
        /// <summary>
        /// The quest joins the active list before the arc and listeners are told, so their handlers
        /// already see it as active.
        /// </summary>
        private void MarkQuestStarted(QuestDataSO quest)
        {
            _activeQuests.Add(quest);
            GetArcByQuest(quest).StartQuest(quest);
            OnQuestStarted?.Invoke(quest);

            if (_initCompleted)
            {
                _analyticsManager.StartQuest(quest.ID);
            }
        }

        private void MarkQuestUpdated(QuestDataSO quest)
        {
            GetArcByQuest(quest).UpdateQuest(quest);
            OnQuestUpdated?.Invoke(quest);
        }

        private void MarkQuestComplete(QuestDataSO quest)
        {
            _activeQuests.Remove(quest);
            GetArcByQuest(quest).CompleteQuest(quest);
            OnQuestComplete?.Invoke(quest);

            DataManager.UnlockTierIfPossible(quest);
            
            // Each arc gated on this quest starts its first incomplete quest now, and that start
            // also handles queued events.
            var arcs = DataManager.DataStorage.QuestArcs.FindAll(i => i.UnlockWithQuest == quest);
            foreach (var arc in arcs)
            {
                StartFirstAvailableQuest(arc);
                _needToSave = true;
            }
            
            if (_initCompleted)
            {
                _analyticsManager.CompleteQuest(quest.ID);
            }
            
            if (quest.UnlocksAchievement != null)
            {
                _achievementsManager.UnlockAchievements(quest.UnlocksAchievement);
            }
        }
        
        private void StartQuest(QuestDataSO quest)
        {
            MarkQuestStarted(quest);
            HandleActiveQuests();
        }
        
        /// <summary>
        /// Completes the quest first, which may start quests in other arcs, then starts the next
        /// eligible quest in this arc.
        /// </summary>
        private void SwitchToNextQuest(QuestDataSO quest)
        {
            MarkQuestComplete(quest);
            var questArc = GetArcByQuest(quest);
            // Without AvailableContent every quest flagged IsLastQuest is passed over; with it,
            // only the flagged quest that is AvailableContent.LastQuest can start, and finding
            // that quest already complete ends the search. Example: arc [A, B, C] with C flagged
            // and no AvailableContent; after B completes, A and B are complete and C is skipped,
            // so nothing starts.
            bool isFullVersion = DataManager.DataStorage.AvailableContent != null;
            
            foreach (QuestDataSO questDataSO in questArc.QuestsList)
            {
                if (!isFullVersion && questDataSO.IsLastQuest)
                    continue;
                
                if (isFullVersion && DataManager.DataStorage.AvailableContent.LastQuest != questDataSO && questDataSO.IsLastQuest)
                {
                    continue;
                }
                
                if (questDataSO.IsComplete && isFullVersion &&
                    DataManager.DataStorage.AvailableContent.LastQuest == questDataSO)
                {
                    return;
                }
                    
                if (questDataSO.IsComplete)
                    continue;
                
                // Starts the first incomplete eligible quest in list order; the start handles
                // queued events and can come back into this method.
                StartQuest(questDataSO);
                
                return;
            }
            
        }

        /// <summary>
        /// Returns the first arc whose list contains the quest.
        /// </summary>
        private QuestsArcDataSO GetArcByQuest(QuestDataSO quest)
        {
            return DataManager.DataStorage.QuestArcs.Find(i => i.QuestsList.Contains(quest));
        }

        /// <summary>
        /// Ignored when no quest is active or for HiddenObjective; the single config is wrapped in
        /// a one-item list.
        /// </summary>
        public void SendEvent(QuestEventType questEventType, BaseDataSO eventType, LocationData location = null)
        {
            if (_activeQuests.Count == 0)
                return;
            
            if (questEventType == QuestEventType.HiddenObjective)
                return;
            
            var questEvent = new QuestEvent(questEventType, new List<BaseDataSO>(){eventType}, location);
            InternalSendEvent(questEvent);
        }
        
        public void SendEvent(QuestEventType questEventType, List<BaseDataSO> events, LocationData location = null)
        {
            if (_activeQuests.Count == 0)
                return;

            if (questEventType == QuestEventType.HiddenObjective)
                return;
            
            QuestEvent questEvent = new QuestEvent(questEventType, events, location);
            
            InternalSendEvent(questEvent);
        }

        /// <summary>
        /// Queues the event once for each arc that has an incomplete quest, active or not, with an
        /// objective it matches, because the break leaves only the quest loop. An event that
        /// matches nothing is dropped, and only a queued event leads to HandleActiveQuests.
        /// </summary>
        private void InternalSendEvent(QuestEvent questEvent)
        {
            bool isCollected = false;
            
            foreach (var arc in DataManager.DataStorage.QuestArcs)
            {
                foreach (var quest in arc.QuestsList.Where(i => !i.IsComplete))
                {
                    bool hasObjectiveWithEvent = quest.Objectives.Any(i => CompareQuestEvents(i.TargetEvent, questEvent));
                    
                    if (!hasObjectiveWithEvent)
                        continue;

                    _collectedQuestEvents.Add(questEvent);
                    isCollected = true;
                    break;
                }
            }

            if (!isCollected)
                return;
            
            HandleActiveQuests();
        }

        /// <summary>
        /// Each pass advances each unfinished objective of an active quest by at most one. Example:
        /// two matching events are queued for an objective with TargetAmount 3; one pass moves
        /// Amount from 0 to 1 and leaves one event queued for a later pass.
        /// </summary>
        private void HandleActiveQuests()
        {
            var activeQuestsObjectives = _activeQuests.SelectMany(quest => quest.Objectives);
            
            foreach (var objective in activeQuestsObjectives)
            {
                HandleObjective(objective);
            }

            // Iterates a copy because completing a quest removes it and may add the next one; a quest
            // that a nested pass (started by a follow-up quest) already completed is skipped.
            foreach (var quest in _activeQuests.ToList())
            {
                if (!_activeQuests.Contains(quest))
                    continue;
                
                MarkQuestUpdated(quest);
                if (!quest.IsComplete)
                {
                    continue;
                }
                
                SwitchToNextQuest(quest);
            }

            // Nested passes started by follow-up quests may already have saved and cleared the
            // flag.
            if (_needToSave)
            {
                SaveManager.Save();
                _needToSave = false;
            }
        }

        /// <summary>
        /// Takes the first queued event that matches, removes it so no other objective can count
        /// it, and adds one to Amount; a complete objective takes nothing.
        /// </summary>
        private void HandleObjective(QuestObjectivesData questObjective)
        {
            if (questObjective.IsComplete)
                return;

            QuestEvent questEvent = _collectedQuestEvents.Find(i => CompareQuestEvents(questObjective.TargetEvent, i));

            if (questEvent == null)
                return;
            
            _collectedQuestEvents.Remove(questEvent);
            questObjective.Amount++;

            if (questObjective.IsComplete)
            {
                _needToSave = true;
            }
        }

        /// <summary>
        /// An objective's event (first) matches a sent event (second) listing every non-blank ID it lists;
        /// blank IDs act as wildcards, and the location condition always holds as written.
        /// </summary>
        private bool CompareQuestEvents(QuestEvent targetEvent, QuestEvent sentEvent)
        {
            if (targetEvent.EventType == sentEvent.EventType)
            {
                // Except is a set difference, so each target ID counts once and the sent event may
                // list extra IDs. Example: target ["a", " "] against sent ["a", "b"] leaves
                // nothing, so they match; target ["a", "c"] leaves "c" and fails.
                if (targetEvent.EventID.Where(i => !string.IsNullOrWhiteSpace(i)).Except(sentEvent.EventID).ToList().Count == 0)
                {
                    if (targetEvent.Location == sentEvent.Location || (targetEvent.Location == null && sentEvent.Location == null) || (targetEvent.Location != null && sentEvent.Location == null) || (targetEvent.Location == null && sentEvent.Location != null))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Objectives are saved by their position in the quest's list along with the amount
        /// reached; an arc is saved as completed only when every quest in it is complete.
        /// </summary>
        public QuestsSaveSchema ToSaveSchema()
        {
            QuestsSaveSchema saveSchema = new QuestsSaveSchema();
            saveSchema.CompletedArcs.AddRange(DataManager.DataStorage.QuestArcs.Where(i => i.IsComplete).Select(i => i.ID).ToList());
            
            foreach (var collectedEvent in _collectedQuestEvents)
            {
                saveSchema.CollectedEvents.Add(new QuestEventSaveSchema(collectedEvent));
                
            }

            foreach (var activeQuest in _activeQuests)
            {
                var activeQuestSchema = new QuestsSaveSchema.ActiveQuestSchema();
                activeQuestSchema.ID = activeQuest.ID;
                activeQuestSchema.ArcID = GetArcByQuest(activeQuest).ID;

                foreach (var objective in activeQuest.Objectives)
                {
                    var activeQuestSchemaObjective = new QuestsSaveSchema.ActiveQuestSchema.ActiveQuestObjectiveSchema();
                    activeQuestSchemaObjective.ID = activeQuest.Objectives.IndexOf(objective);
                    activeQuestSchemaObjective.Amount = objective.Amount;
                    activeQuestSchema.Objectives.Add(activeQuestSchemaObjective);
                }
                
                saveSchema.ActiveQuests.Add(activeQuestSchema);
            }
            
            return saveSchema;
        }

        /// <summary>
        /// Rebuilds queued events and objective amounts from a save, then drops queued events that
        /// no remaining objective would match.
        /// </summary>
        public void ApplySave(QuestsSaveSchema saveSchema)
        {
            _collectedQuestEvents.Clear();
            
            foreach (var savedEvent in saveSchema.CollectedEvents)
            {
                // Each saved location ID is looked up again in the data storage.
                LocationData locationData = DataManager.DataStorage.GetConfig<LocationData>(savedEvent.LocationID);
                _collectedQuestEvents.Add(new QuestEvent(savedEvent.EventType, savedEvent.EventID, locationData));
            }

            List<QuestEvent> remainingObjectiveEvents = new List<QuestEvent>();
            
            var questArcs = DataManager.DataStorage.QuestArcs;
            foreach (var questsArc in questArcs)
            {
                // True from the start when the save has no active quest in this arc, otherwise
                // once the loop reaches the saved active one; quests before it are treated as done.
                bool activeQuestReached = !saveSchema.ActiveQuests.Any(i => i.ArcID == questsArc.ID);
                
                foreach (var quest in questsArc.QuestsList)
                {
                    // Every quest of a saved completed arc is marked complete.
                    if (saveSchema.CompletedArcs.Contains(questsArc.ID))
                    {
                        CompleteAllObjectives(quest);
                        continue;
                    }
                    
                    // Flagged last quests that this content cannot reach are marked complete, the
                    // same choice SwitchToNextQuest makes, so they do not count as incomplete.
                    if (quest.IsLastQuest && DataManager.DataStorage.AvailableContent == null)
                    {
                        CompleteAllObjectives(quest);
                    }
                    
                    if (quest.IsLastQuest && DataManager.DataStorage.AvailableContent != null && DataManager.DataStorage.AvailableContent.LastQuest != quest)
                    {
                        CompleteAllObjectives(quest);
                    }

                    var questSchema = saveSchema.ActiveQuests.Find(i => i.ID == quest.ID);

                    if (questSchema != null)
                    {
                        activeQuestReached = true;
                    }

                    // Example: arc [Q1, Q2, Q3] with Q2 saved as active: Q1 is marked complete, Q2
                    // gets its saved amounts, and Q3, after the active one, starts from 0.
                    if (questSchema == null && !activeQuestReached)
                    {
                        CompleteAllObjectives(quest); 
                        continue;
                    }
                    
                    
                    // Complete quests, including those just marked, keep their amounts and add no
                    // objective events.
                    if (quest.IsComplete)
                        continue;
                    
                    for (int i = 0; i < quest.Objectives.Count; i++)
                    {
                        // An objective that the save has no entry for (added to the asset since) starts at 0.
                        int actualValue = questSchema == null ? 0 : questSchema.Objectives.Find(x => x.ID == i)?.Amount ?? 0;
                        quest.Objectives[i].Amount = actualValue;
                        remainingObjectiveEvents.Add(quest.Objectives[i].TargetEvent);
                    }
                }
            }

            // Iterates a copy because events are removed in the loop; an event is kept only if it
            // matches an objective of a quest that is still incomplete.
            foreach (var collectedEvent in _collectedQuestEvents.ToList())
            {
                if (remainingObjectiveEvents.Any(i => CompareQuestEvents(i, collectedEvent)))
                    continue;
                
                _collectedQuestEvents.Remove(collectedEvent);
            }
        }

        /// <summary>
        /// Setting Amount to TargetAmount makes IsComplete true.
        /// </summary>
        private void CompleteAllObjectives(QuestDataSO quest)
        {
            foreach (var objective in quest.Objectives)
            {
                objective.Amount = objective.TargetAmount;
            }
        }

        /// <summary>
        /// The quest becomes incomplete again unless an objective's TargetAmount is 0 or below.
        /// </summary>
        private void ResetAllObjectives(QuestDataSO quest)
        {
            foreach (var objective in quest.Objectives)
            {
                objective.Amount = 0;
            }
        }
    }
}
