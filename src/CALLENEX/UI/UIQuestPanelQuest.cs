/*
 * Tracks one quest arc as a panel showing a single active quest at a time. Started quests join a
 * queue; a hidden panel activates and shows the head at once, while later ones wait. When the
 * shown quest completes, the hide animation's callback shows the next queued quest, or disposes
 * the panel once the whole arc is complete. Updates redraw objectives only for the quest on
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using CALLENEX.Quests;
using UnityEngine;
using Tokyo.Command;

namespace CALLENEX.UI
{
    public class UIQuestPanelQuest : MonoBehaviour
    {
        [SerializeField] private UIAnimation _anim;
        [SerializeField] private Localize _questNameLoc;
        [SerializeField] private Localize _descriptionTextLoc;
        [SerializeField] private Transform _questObjectivesContainer;

        [Space]
        [SerializeField] private GameObject _locationObj;
        [SerializeField] private Localize _locationLocalize;
        
        /// <summary>
        /// Views for the active quest's visible objectives in objective order; rebuilt by
        /// ShowQuestPanel.
        /// </summary>
        private List<UIQuestPanelQuestObjective> _questPanelObjectives = new List<UIQuestPanelQuestObjective>();
        
        /// <summary>
        /// Quests started but not yet shown; ShowQuestPanel dequeues the head into _activeQuest.
        /// </summary>
        private Queue<QuestDataSO> _questsQueue = new Queue<QuestDataSO>();
        private QuestsArcDataSO _questsArc;
        /// <summary>
        /// Quest on screen; updates for any other quest are ignored.
        /// </summary>
        private QuestDataSO _activeQuest;

        public void Init(QuestsArcDataSO questsArc)
        {
            _questsArc = questsArc;
            // Named after the arc until a quest is shown, then after that quest's ID.
            gameObject.name = _questsArc.ID;
            
            // Starts hidden; the first started quest activates it.
            gameObject.SetActive(false);
            _questsArc.OnQuestStarted += OnQuestStarted;
            _questsArc.OnQuestUpdated += OnQuestUpdated;
            _questsArc.OnQuestComplete += OnQuestComplete;
        }

        /// <summary>
        /// Undoes Init's subscriptions and hides; also run after the last quest of a complete arc
        /// hides.
        /// </summary>
        public void Dispose()
        {
            gameObject.SetActive(false);
            _questsArc.OnQuestStarted -= OnQuestStarted;
            _questsArc.OnQuestUpdated -= OnQuestUpdated;
            _questsArc.OnQuestComplete -= OnQuestComplete;
        }

        private void OnQuestStarted(QuestDataSO quest)
        {
            _questsQueue.Enqueue(quest);
            
            // A hidden tracker shows the quest at once; otherwise it waits in the queue until the
            // shown quest completes and its hide shows the next.
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);   
                ShowQuestPanel();
            }
        }

        private void OnQuestUpdated(QuestDataSO quest)
        {
            if (_activeQuest != quest)
            {
                return;
            }
            
            // Only visible objectives have views, so they are paired with the visible objectives by
            // index, as ShowQuestPanel built them.
            var visibleObjectives = quest.Objectives.Where(i => i.TargetEvent.EventType != QuestEventType.HiddenObjective).ToList();
            // Example: objectives A, hidden B and C give views [A, C]; i = 1 updates the second
            // view with C, and the count check skips indexes beyond the views built.
            for (var i = 0; i < visibleObjectives.Count; i++)
            {
                if (_questPanelObjectives.Count > i)
                {
                    _questPanelObjectives[i].UpdateObjective(visibleObjectives[i]);
                }
            }
        }

        private void OnQuestComplete(QuestDataSO quest)
        {
            // A completed quest still waiting is dropped by rebuilding the queue without it, and
            // the shown quest stays.
            if (_questsQueue.Contains(quest))
            {
                _questsQueue = new Queue<QuestDataSO>(_questsQueue.Where(x => x != quest));
                return;
            }
            
            // Otherwise the panel hides and the hide's callback shows the next queued quest; with
            // an empty queue nothing new is shown.
            if (!_questsArc.IsComplete)
            {
                _anim.Hide(false, _ => { ShowQuestPanel(); });
                return;
            }
            // With the arc complete, the panel unhooks itself after the hide.
            _anim.Hide(false, _ =>
            {
                Dispose();
            });
        }

        private void ShowQuestPanel()
        {
            // With nothing queued the previous content stays as it was.
            if (_questsQueue.Count == 0)
            {
                return;
            }
            _activeQuest = _questsQueue.Dequeue();

            gameObject.name = _activeQuest.ID;
            _questNameLoc.Term = _activeQuest.NameTerm;
            _descriptionTextLoc.Term = _activeQuest.DescriptionTerm;
            SetLocationSection();

            // Rebuilds the objective views for the new quest and fills each from its objective.
            _questPanelObjectives = CollectionInstantiate.Update<QuestObjectivesData, UIQuestPanelQuestObjective>(_questObjectivesContainer, _activeQuest.Objectives.Where(i => i.TargetEvent.EventType != QuestEventType.HiddenObjective), (model, view) =>
            {
                view.UpdateObjective(model);
            }).ToList();
            
            // The animation waits until the end of the frame, after the new content is set.
            StartCoroutine(DelayedShowAnimation());
        }
        
        private IEnumerator DelayedShowAnimation()
        {
            yield return new WaitForEndOfFrame();
            // A quest that completed in the meantime is already hiding; showing it would stop that
            // hide, whose end shows the next quest.
            if (!_activeQuest.IsComplete)
            {
                _anim.Show();
            }
        }

        /// <summary>
        /// Shows the location row with the first objective that names a location, or hides it if
        /// none does; e.g. objectives without, with L1, with L2 give L1's term.
        /// </summary>
        private void SetLocationSection()
        {
            var isSet = false;
            foreach (var objective in _activeQuest.Objectives.Where(objective => objective.TargetEvent.Location != null))
            {
                isSet = true;
                _locationLocalize.Term = objective.TargetEvent.Location.LocTerm();
                break;
            }

            _locationObj.SetActive(isSet);
        }
    }
}
