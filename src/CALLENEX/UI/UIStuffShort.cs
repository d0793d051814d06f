/*
 * Shows one localized stuff or resource-zone label with an optional amount suffix and a background
 * colour. A cost element sets the stuff type, its term, its amount and the dark UI colour. A
 * resource zone sets the zone's term, an amount of 0 and the zone's influence colour. Both paths
 * go through UpdateText, so the suffix always reflects the amount just stored.
 */
using CALLENEX.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIStuffShort : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _stuffText;
        [SerializeField] private I2.Loc.Localize _stuffTextLocalized;
        [SerializeField] private Image _backgroundImage;
        public StuffType SType { get; private set; }

        private string _textTerm;
        private int _amount;

        public void Init(CostElement costElement)
        {
            SType = costElement.Stuff;
            _textTerm = SType.LocTerm();
            _amount = costElement.Amount;
            UpdateText(_textTerm);
            SetBackgroundColor(ColorHelper.DarkMainUIColor);
        }
        /// <summary>
        /// This overload leaves SType unchanged, so it keeps whatever an earlier call set.
        /// </summary>
        public void Init(ResourceZoneDataSO resourceZoneData)
        {
            _textTerm = resourceZoneData.LocTerm();
            _amount = 0;
            UpdateText(_textTerm);
            SetBackgroundColor(resourceZoneData.InfluenceDiameterColor);
        }

        private void UpdateText(string term)
        {
            // The suffix appears only for positive amounts: 3 gives " x3", while 0 or a negative
            // amount gives an empty suffix.
            _stuffTextLocalized.TermSuffix = _amount > 0 ? $" x{_amount}" : string.Empty;
            _stuffTextLocalized.Term = term;
        }
        private void SetBackgroundColor(Color color)
        {
            // The background image is optional; without one, only the text is set.
            if (_backgroundImage == null) { return; }
            _backgroundImage.color = color;
        }
        public void SetColor(Color color)
        {
            _stuffText.color = color;
        }
    }
}
