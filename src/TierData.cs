/*
 * Tier asset listing its constructions and the quest that unlocks it, read by DataManager for
 * unlocking, tier lookup and availability.
 */
using System.Collections.Generic;
using CALLENEX.Quests;
using UnityEngine;

[CreateAssetMenu(
    fileName = "Tier",
    menuName = "CALLENEX/Data/TierData",
    order = 5)]
public class TierData : BaseDataSO
{
    [field: SerializeField] public QuestDataSO UnlockedByQuest { get; private set; }

    [SerializeField]
    public List<ConstructionData> Constructions = new List<ConstructionData>();
    public override void OnValidate()
    {
        ID = $"tier.{name.ToLower()}";
    }

    public override string LocTerm() => $"Tiers/{ID}";
    /// <summary>
    /// An ID of "tier.t1" gives "Tiers/tier.t1_short".
    /// </summary>
    public string LocTermShort() => $"Tiers/{ID}_short";
}
