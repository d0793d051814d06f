/*
 * Base for a settings row: each time it is enabled, its label's localization term is taken from
 * the assigned Setting.
 */
using I2.Loc;
using CALLENEX.Data;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIBaseSettingRow : MonoBehaviour
    {
        [field: SerializeField] public Setting Setting { get; private set; }
        [field: SerializeField] public Localize TextLocalize { get; protected set; }

        protected virtual void OnEnable()
        {
            TextLocalize.Term = Setting.LocTerm();
        }
    }
}
