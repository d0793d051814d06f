/*
 * Root save record for one level, grouping system info, global stuff storage, unlocked tiers,
 * missions, nodes, links, quests, researches, statistics and renovated resource zones. Each member
 * starts as an empty instance, so a new level serializes with no null sections;
 * DataManager.LoadLevelConfig keys loaded schemas by ID.
 */
using System.Collections.Generic;

public class LevelSaveSchema : BaseGraphSaveSchema
{
    public SystemSaveSchema System = new SystemSaveSchema();
    public Dictionary<string, Dictionary<string, int>> GlobalStuffStorage = new Dictionary<string, Dictionary<string, int>>();

    public List<string> UnlockedTiers = new List<string>();
    public MissionsSchema Missions = new MissionsSchema();
    public List<NodeSaveSchema> Nodes = new List<NodeSaveSchema>();
    public List<LinkSaveSchema> Links = new List<LinkSaveSchema>();
    public QuestsSaveSchema Quests = new QuestsSaveSchema();
    public ResearchesSchema Researches = new ResearchesSchema();

    public PlayerStatisticSaveSchema PlayerStatistic = new PlayerStatisticSaveSchema();
    public List<ResourceZoneSaveSchema> RenovationResourceZones = new List<ResourceZoneSaveSchema>();
}
