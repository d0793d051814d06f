/*
 * Describes one kind of buildable node: its size, timings, costs, input and output pins, recipes
 * and unlock conditions. Its ID and localisation term come from the asset name, and its tier is
 * looked up through DataManager rather than stored.
 */
using System.Collections.Generic;
using CALLENEX.Quests;
using CALLENEX.Research;
using CALLENEX.SoundText;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(
    fileName = nameof(ConstructionData) + "_",
    menuName = "CALLENEX/Data/Construction Data",
    order = 1)]
public class ConstructionData : BaseDataSO
{
    public ConstructionBehaviourGroupType ConstructionBehaviourGroup;

    public ResourceZoneDataSO SourceResourceZone;

    public LocationData goToMissionLocation;
    public bool IsGameplayNode = false;
    public bool IsHideInactiveRecipes;

    public ResearchConfigSO UnlockByResearch;
    public QuestDataSO UnlockByQuest;

    public Vector2 NodeSize;

    /// <summary>
    /// Offset of the node's middle from its corner, with y negated: a NodeSize of (200, 100) gives
    /// (100, -50).
    /// </summary>
    public Vector2 Center => new Vector2(NodeSize.x / 2, -NodeSize.y / 2);

    public float BaseConstructionTime;
    public float BaseProductionTime;
    public float InfluenceDiameter;
    /// <summary>
    /// A diameter of 10 gives a radius of 5.
    /// </summary>
    public float InfluenceRadius => InfluenceDiameter / 2;

    public Color HeaderColor;
    public Color BodyColor = new Color(0.19607843f, 0.2901961f, 0.5019608f, 1);

    public BaseSoundTextAnimation SoundTextAnimation;

    //
    // Settings
    //
    public List<CostElement> CostList = new List<CostElement>();

    public List<PinConfig> PinsIn = new List<PinConfig>();

    public List<PinConfig> PinsOut = new List<PinConfig>();
    public List<ProductionRecipe> Recipes = new List<ProductionRecipe>();

    public List<CostElement> MaintenanceCost = new List<CostElement>();

    public List<ResearchConfigSO> ResearchesProductionSpeedUp = new List<ResearchConfigSO>();

    /// <summary>
    /// Needs DataManager.SetDataStorages to have run first; null when no tier lists this
    /// construction.
    /// </summary>
    public TierData Tier => DataManager.GetTier(this);

    public override void OnValidate()
    {
        // With an underscore only the second part is kept, so "ConstructionData_Sawmill" becomes
        // "construction.sawmill"; a name without one, "Sawmill", gives the same ID.
        var parse = name.ToLower().Split('_');
        ID = parse.Length == 1 ? $"construction.{name.ToLower()}" : $"construction.{parse[1]}";
    }

    public override string LocTerm() => $"Construction/{ID}";
}
