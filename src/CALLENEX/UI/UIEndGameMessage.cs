/*
 * Shows an end-game message: the player statistic for the step's ID, wrapped in a size-48
 * rich-text tag, is set as the VALUE parameter before the localized term is assigned.
 */
using CALLENEX.Configs;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIEndGameMessage : MonoBehaviour
    {
        [SerializeField] private I2.Loc.Localize _localize;
        [SerializeField] private I2.Loc.LocalizationParamsManager _localizationParamsManager;

        public void SetText(EndGameMessageStepData config)
        {
            var statText = "<size=48>" + ServiceLocator.Current.Get<PlayerStatisticManager>().GetAsText(config.ID) + "</size>";
            _localizationParamsManager.SetParameterValue("VALUE", statText, true);
            _localize.Term = config.LocTerm();
        }
    }
}
