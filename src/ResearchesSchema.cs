/*
 * Saved research state: the research in progress, null until one is set, and the IDs of completed
 * researches.
 */
using System.Collections.Generic;

public class ResearchesSchema : BaseGraphSaveSchema
{
    public ActiveResearchSchema ActiveResearch;
    public List<string> CompleteResearches = new List<string>();

    public class ActiveResearchSchema
    {
        public string ID;
        public float Progress;
        
        /// <summary>
        /// As the only constructor, Json.NET builds the object through it, matching id and progress
        /// to the JSON properties.
        /// </summary>
        public ActiveResearchSchema(string id, float progress)
        {
            ID = id;
            Progress = progress;
        }
    }
}
