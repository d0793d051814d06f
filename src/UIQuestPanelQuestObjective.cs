/*
 * Displays one quest objective: a localized description and an amount/target counter. Both turn
 * the complete color once the objective is done, and the default color otherwise.
 */
using I2.Loc;
using CALLENEX.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIQuestPanelQuestObjective : MonoBehaviour
{
    [SerializeField] private Localize                _descriptionLoc;
    [SerializeField] private LocalizationParamsManager _descriptionLocParamsManager;
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private TextMeshProUGUI _count;

    [SerializeField] private Color _defaultColor;
    [SerializeField] private Color _completeColor;

    public void UpdateObjective(QuestObjectivesData objective)
    {
        UpdateStyle(objective.IsComplete);

        // The description term is produced by the objective's target event, which is handed the
        // params manager used by this description.
        _descriptionLoc.Term = objective.TargetEvent.LocTerm(_descriptionLocParamsManager);
        // For example, 3 of 5 done shows 3/5.
        _count.text = $"{objective.Amount}/{objective.TargetAmount}";
    }

    private void UpdateStyle(bool isComplete)
    {
        _description.color          = isComplete ? _completeColor : _defaultColor;
        // Overriding color tags lets the complete color win over colors set in the text markup;
        // the tags apply again while the objective is incomplete.
        _description.overrideColorTags = isComplete;
        _count.color      = isComplete ? _completeColor : _defaultColor;
    }
}
