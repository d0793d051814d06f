/*
 * Saved state of one placed node: its config ID, position, build progress and a nested
 * construction record with storages, active recipe, pause, maintenance, renovation and mining
 * state. Construction starts non-null, while its storage dictionaries and ActiveRecipe stay null
 * until assigned.
 */
using System.Collections.Generic;

public class NodeSaveSchema : BaseGraphSaveSchema
{
    public string ConfigID;
    public Vector2SaveSchema Position;
    public float BuildProgress;
    public ConstructionSchema Construction = new ConstructionSchema();

    public class ConstructionSchema
    {
        public string Location;
        public Dictionary<string, int> IncomeStorage;
        public Dictionary<string, int> OutcomeStorage;
        public ActiveRecipeSchema ActiveRecipe;
        public bool IsPaused;
        public float MaintenanceTimeLeft;

        public float ProductionUptime;
        public string OutcomeMirrorConstruction;
        public bool IsEnableRenovation;
        public bool IsEnableMining;
        /// <summary>
        /// Harvests left before the current resource tile is removed.
        /// </summary>
        public int CutProductionsLess;

        public class ActiveRecipeSchema
        {
            public List<string> OutStuffIDs;
            public float Progress;
        }
    }
}
