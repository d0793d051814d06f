/*
 * A chain button in the build menu. Its target construction and schema depth (default 3) are set
 * in the inspector. Click raises OnButtonClick for UIBuildMenu, SetToggleStatus swaps its selected
 * and unselected colours, and EnableByCategory sets its label and visibility for a tab.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIBuildMenuChainButton : MonoBehaviour
    {
        [field: SerializeField] public ConstructionData TargetConfig { get; private set; }
        [field: SerializeField] public int TreeDepth { get; private set; } = 3;

        /// <summary>
        /// Read through TargetConfig, so TargetConfig must be assigned.
        /// </summary>
        public TierData Tier => TargetConfig.Tier;

        [SerializeField] private Button _btn;
        [SerializeField] private TextMeshProUGUI _label;
        [SerializeField] private I2.Loc.Localize _localize;

        /// <summary>
        /// A public delegate field; UIBuildMenu adds its handler on Open and removes it on disable.
        /// </summary>
        public Action<UIBuildMenuChainButton> OnButtonClick;

        public void Click()
        {
            OnButtonClick?.Invoke(this);
        }

        public void SetToggleStatus(bool isSelect)
        {
            _btn.targetGraphic.color = isSelect ? ColorHelper.LightUIColor : ColorHelper.DarkSecondUIColor;
            _label.color = isSelect ? ColorHelper.DarkMainUIColor : ColorHelper.LightUIColor;
        }

        public void EnableByCategory(BaseDataSO enabledTier)
        {
            // Storages and constructions without output pins are labelled with their own term. Any
            // other construction is labelled with the stuff type of its first output pin.
            _localize.Term = DataManager.Constructions.Storages.Contains(TargetConfig) || TargetConfig.PinsOut.Count == 0 ?
                TargetConfig.LocTerm() : TargetConfig.PinsOut.First().StuffType.LocTerm();
            // Visible only when the content is available and the construction's tier equals the
            // selected tab's tier.
            gameObject.SetActive(DataManager.IsAvailableContent(TargetConfig) && enabledTier == Tier);
        }
    }
}
