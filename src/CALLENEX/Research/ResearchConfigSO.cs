/*
 * Asset describing one research entry: its time, value, cost list, category, and the quest that
 * unlocks it. OnValidate rebuilds the ID from the asset name, and the name and description
 * localisation terms are derived from that ID.
 */
using System.Collections.Generic;
using CALLENEX.Graph;
using CALLENEX.Quests;
using UnityEngine;

namespace CALLENEX.Research
{
    [CreateAssetMenu(fileName = "ResearchConfig_", menuName = "BPT/Research Config Data", order = 0)]
    public class ResearchConfigSO : BaseDataSO
    {
        public float Time = 0;
        public float Value = 0;
        public List<CostElement> Cost = new();
        [field: SerializeField] public BaseDataSO Category { get; private set; }
        [field: SerializeField] public QuestDataSO UnlockByQuest { get; private set; } = default;

        public string NameTerm
        {
            get { return "Research/" + ID; }
        }

        public string DescriptionTerm
        {
            get { return "Research/" + ID + "_desc"; }
        }

        public override void OnValidate()
        {
            // An asset named "Steel" gets the ID "research.steel", the name term
            // "Research/research.steel" and the description term "Research/research.steel_desc".
            ID = "research." + name.ToLower();
        }

        public override string LocTerm()
        {
            return NameTerm;
        }
    }
}
