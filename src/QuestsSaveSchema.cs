/*
 * Saved quest progress: active quests with per-objective amounts, collected events and completed
 * arc IDs, each list starting empty.
 */
using System.Collections.Generic;
using CALLENEX.Quests;
using Newtonsoft.Json;

public class QuestsSaveSchema : BaseGraphSaveSchema
{
    public List<ActiveQuestSchema> ActiveQuests = new List<ActiveQuestSchema>();
    public List<QuestEventSaveSchema> CollectedEvents = new List<QuestEventSaveSchema>();
    public List<string> CompletedArcs = new List<string>();

    public class ActiveQuestSchema
    {
        public string ID;
        public string ArcID;
        public List<ActiveQuestObjectiveSchema> Objectives = new List<ActiveQuestObjectiveSchema>();

        public class ActiveQuestObjectiveSchema
        {
            /// <summary>
            /// With Populate, an objective whose JSON lacks an ID gets the int default, 0.
            /// </summary>
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
            public int ID;
            public int Amount;
        }
    }
}
