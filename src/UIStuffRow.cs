/*
 * A Unity UI row for one stuff type that shows its localized label, its amount (written as
 * amount/limit when a limit is set), a slider filled to amount over limit, and a balance
 * indicator. Either Init overload sets the type, term, amount and limit and resets the indicator.
 * UpdateCount then refreshes only the count and slider. SetBalanceStatus shows an icon chosen by
 * the size of a delta, flips it by sign and tints it and the label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class UIStuffRow : MonoBehaviour {
    /// <summary>
    /// A delta magnitude above 3, 12 or 28 picks the level 1, 2 or 3 sprite, and 3 or less hides
    /// the indicator.
    /// </summary>
    private const int GLOBAL_STAT_UPDATE_THRESHOLD_1 = 3;
    private const int GLOBAL_STAT_UPDATE_THRESHOLD_2 = 12;
    private const int GLOBAL_STAT_UPDATE_THRESHOLD_3 = 28;

    [SerializeField]
    private TextMeshProUGUI _stuffText;

    [SerializeField]
    private Localize _stuffTextLocalized;

    [SerializeField]
    private TextMeshProUGUI _stuffCountText;

    [SerializeField]
    private Slider _capacitySlider;

    [Header("Stat")]
    [SerializeField] private GameObject _statParentObject;
    [SerializeField] private Image _statIcon;
    [SerializeField] private Sprite _statImageLevel1;
    [SerializeField] private Sprite _statImageLevel2;
    [SerializeField] private Sprite _statImageLevel3;

    private string _textTerm;
    private int _amount;
    /// <summary>
    /// Zero means no limit, so the text shows the bare amount and the slider stays at 0.
    /// </summary>
    private int _limit;
    private int _prevBalance;

    public StuffType SType { get; private set; }

    public void Init(CostElement costElement, int limit = 0) {
        SType = costElement.Stuff;
        _textTerm = SType.LocTerm();
        _amount = costElement.Amount;
        _limit = limit;
        ResetBalanceStatus();

        UpdateText(_textTerm);
        UpdateSlider(_amount);
    }

    public void Init(StuffType stuff, int amount, int limit = 0) {
        SType = stuff;
        _textTerm = SType.LocTerm();
        _amount = amount;
        _limit = limit;
        ResetBalanceStatus();

        UpdateText(_textTerm);
        UpdateSlider(_amount);
    }

    private void UpdateText(string term) {
        // For example, amount 5 with limit 20 shows "5/20".
        _stuffCountText.text = _limit == 0 ? _amount.ToString() : _amount.ToString() + "/" + _limit.ToString();
        _stuffTextLocalized.Term = term;
    }

    private void UpdateSlider(int amount) {
        if (_capacitySlider != null) {
            // The float cast avoids integer division, so 5/20 gives 0.25. The limit check also
            // prevents dividing by zero.
            _capacitySlider.value = _limit > 0 ? (float)amount / _limit : 0;
        }
    }

    public void UpdateCount(int amount) {
        _amount = amount;
        UpdateText(_textTerm);
        UpdateSlider(_amount);
    }

    public void SetColor(Color color) {
        _stuffText.color = color;
        if (_stuffCountText != null) {
            _stuffCountText.color = color;
        }
    }

    /// <summary>
    /// Both Init overloads call this, so a reused row starts hidden with the neutral label color.
    /// </summary>
    private void ResetBalanceStatus() {
        _stuffText.color = ColorHelper.LightUIColor;
        _statParentObject.SetActive(false);
    }

    public void SetBalanceStatus(int delta) {
        // For delta -15, the magnitude 15 shows the indicator, gives the negative color and the
        // level 2 sprite, and a y scale of -1.
        _statParentObject.SetActive(Mathf.Abs(delta) > GLOBAL_STAT_UPDATE_THRESHOLD_1);
        var color = delta > GLOBAL_STAT_UPDATE_THRESHOLD_1 ? ColorHelper.PositiveUIColor
            : delta < -GLOBAL_STAT_UPDATE_THRESHOLD_1 ? ColorHelper.NegativeUIColor
            : ColorHelper.LightUIColor;
        _statIcon.sprite = Mathf.Abs(delta) switch {
            > GLOBAL_STAT_UPDATE_THRESHOLD_3 => _statImageLevel3,
            > GLOBAL_STAT_UPDATE_THRESHOLD_2 => _statImageLevel2,
            > GLOBAL_STAT_UPDATE_THRESHOLD_1 => _statImageLevel1,
            _ => null
        };
        var scale = _statIcon.transform.localScale;
        // A delta of zero yields -1, but the indicator is hidden then.
        scale.y = delta > 0 ? 1 : -1;
        _statIcon.transform.localScale = scale;
        _statIcon.color = color;
        _stuffText.color = color;
    }
}
