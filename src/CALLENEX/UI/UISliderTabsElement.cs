/*
 * One tab of UISliderTabs: shows an icon for game speed data or localized text for any other data,
 * and forwards clicks to its owner.
 */
using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UISliderTabsElement : MonoBehaviour
    {
        private UISliderTabs _sliderTabs;
        [SerializeField] private Localize _localize;
        [SerializeField] private Image Icon;

        public BaseDataSO BaseData { get; private set; }

        public void Init(UISliderTabs sliderTabs, BaseDataSO baseData, Func<BaseDataSO, string> localizationCallback = null)
        {
            _sliderTabs = sliderTabs;
            BaseData = baseData;

            var data = baseData as GameSpeedStatusType;
            if (data != null)
            {
                Icon.sprite = data.Icon;
            }
            else
            {
                // A given callback picks the localization term; otherwise the data's own term is
                // used.
                _localize.Term = localizationCallback == null ? BaseData.LocTerm() : localizationCallback.Invoke(BaseData);
            }

            // Only one of icon and text is shown, matching the branch above.
            Icon.gameObject.SetActive(data != null);
            _localize.gameObject.SetActive(data == null);
        }

        public void OnClick()
        {
            // Before Init there is no owner and the click is ignored.
            _sliderTabs?.ClickElement(gameObject, BaseData);
        }
    }
}
