/*
 * Offers screen resolutions as setting values. GetValues lists them in Screen.resolutions order,
 * so a stored value is an index into that array.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "SettingsWindowResolution", menuName = "CALLENEX/Data/SettingsWindowResolution", order = 702)]
    public class SettingWindowResolution : Setting
    {
        protected override int GetDefaultValue()
        {
            if (_defaultValue >= 0) { return _defaultValue; }

            var currentResolution = Screen.resolutions.FirstOrDefault(i => i.width == Screen.width && i.height == Screen.height);
            // No match leaves a default Resolution with width 0, so the middle index is used: 5
            // when there are 10 resolutions.
            if (currentResolution.width == 0)
            {
                return Screen.resolutions.Length / 2;
            }

            return System.Array.IndexOf(Screen.resolutions, currentResolution);
        }

        public override List<string> GetValues()
        {
            return Screen.resolutions.Select(i => i.ToString()).ToList();
        }
    }
}
