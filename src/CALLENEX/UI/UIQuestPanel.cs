/*
 * Lists one quest tracker per incomplete quest arc, in arc order, built on Show and detached on
 * Hide.
 */
using System.Linq;
using CALLENEX.Quests;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIQuestPanel : UIBasePanel
    {
        private QuestManager _questManager;
        private UnityEngine.UI.VerticalLayoutGroup _verticalLayoutGroup;
        private System.Collections.Generic.List<UIQuestPanelQuest> _questPanels;

        public override void Show()
        {
            _questPanels = CollectionInstantiate.Update<QuestsArcDataSO, UIQuestPanelQuest>(transform, DataManager.DataStorage.QuestArcs.Where(i => !i.IsComplete).OrderBy(by => by.Order),
                (arc, view) =>
                {
                    // Init hides the tracker and hooks it to its arc's quest events; it appears
                    // when a quest starts.
                    view.Init(arc);
                }).ToList();
            base.Show();
        }

        public override void Hide()
        {
            // Dispose only unhooks and hides each tracker; the views stay under this transform.
            foreach (var panel in _questPanels)
            {
                panel.Dispose();
            }
            base.Hide();
        }
    }
}
