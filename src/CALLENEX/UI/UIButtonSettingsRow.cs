/*
 * Settings row with a button whose caption term is the setting's term plus "_btn", set before the
 * base label.
 */
using I2.Loc;
using CALLENEX.Data;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIButtonSettingsRow : UIBaseSettingRow
    {
        [SerializeField] Localize _btnText;
        
        protected override void OnEnable()
        {
            _btnText.Term = Setting.LocTerm() + "_btn";
            base.OnEnable();
        }
    }
}
