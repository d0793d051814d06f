/*
 * Quest UI event marker asset with the ID "questuieventtype." plus the lowercased name, localised
 * under "Quests/".
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = nameof(QuestUIEventType),
    menuName = "CALLENEX/Data/QuestUIEventType",
    order = 4)]
public class QuestUIEventType : BaseDataSO
{
    public override void OnValidate()
    {
        ID = $"questuieventtype.{name.ToLower()}";
    }

    public override string LocTerm() => $"Quests/{ID}";
}
