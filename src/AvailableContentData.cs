/*
 * Marks which constructions, tiers and researches a build of the game makes available, along with
 * a few presentation switches. DataManager.IsAvailableContent hands its checks to
 * IsAvailableContent when DataStorage holds such an asset, and treats all content as available
 * when it holds none.
 */
using System.Collections.Generic;
using CALLENEX.Quests;
using CALLENEX.Research;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(
    fileName = "AvailableContent",
    menuName = "CALLENEX/Data/AvailableContent",
    order = 120)]
public class AvailableContentData : BaseDataSO
{
    [SerializeField] public string ShowedPrefix = string.Empty;
    
    [field: SerializeField] public QuestDataSO LastQuest { get; private set; }

    [field: SerializeField] public bool IsHideSocialIcons { get; private set; } = false;
    [field: SerializeField] public bool IsHideDemoEndWindow { get; private set; } = false;

    [field: SerializeField] public List<ConstructionData> Constructions { get; private set; } = new List<ConstructionData>();
    [field: SerializeField] public List<TierData> Tiers { get; private set; } = new List<TierData>();
    [field: SerializeField] public List<ResearchConfigSO> Researches { get; private set; } = new List<ResearchConfigSO>();

    /// <summary>
    /// Tries each of the three content types in turn and returns true only when the object is that
    /// type and its matching list holds that same asset; null, or any other type such as a
    /// StuffType, yields false.
    /// </summary>
    public bool IsAvailableContent(BaseDataSO baseData)
    {
        var construction = baseData as ConstructionData;
        if (construction != null)
        {
            if (Constructions.Contains(construction))
            {
                return true;
            }
        }
        
        var tier = baseData as TierData;
        if (tier != null)
        {
            if (Tiers.Contains(tier))
            {
                return true;
            }
        }
        
        var research = baseData as ResearchConfigSO;
        if (research != null)
        {
            if (Researches.Contains(research))
            {
                return true;
            }
        }

        return false;
    }
}
