/*
 * Quest asset data for an achievement; on validation its ID becomes "achievements." plus the
 * lowercased asset name.
 */
using CALLENEX.Quests;
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "AchievementsData", menuName = "CALLENEX/Data/Achievements", order = 650)]
    public class AchievementsData : BaseDataSO
    {
        public override void OnValidate()
        {
            ID = "achievements." + name.ToLower();
        }
    }
}
