/*
 * A non-negative configured default is returned as is. Otherwise the default is the system
 * language's index among I2 Localization's languages, or 0 when that language is not listed.
 */
using I2.Loc;
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "SettingsLanguage", menuName = "CALLENEX/Data/SettingsLanguage", order = 701)]
    public class SettingLanguage : Setting
    {
        protected override int GetDefaultValue()
        {
            if (_defaultValue >= 0) { return _defaultValue; }

            var allSupportedLanguages = I2.Loc.LocalizationManager.GetAllLanguages(true);
            var systemLanguage = Application.systemLanguage.ToString();
            if (allSupportedLanguages.Contains(systemLanguage))
            {
                return allSupportedLanguages.IndexOf(systemLanguage);
            }

            return 0;
        }
    }
}
