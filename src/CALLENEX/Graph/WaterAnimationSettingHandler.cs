/*
 * Switches the wave effect of the listed tilemap renderers from a setting, with waves on only when
 * the setting's value is 0. On enable it applies the current value and subscribes to changes. On
 * disable it unsubscribes, so a change made while disabled is picked up at the next enable.
 */
using System.Collections.Generic;
using CALLENEX.Data;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace CALLENEX.Graph
{
    public class WaterAnimationSettingHandler : MonoBehaviour
    {
        [SerializeField] private Setting _setting = default;
        [Space]
        [SerializeField] private List<TilemapRenderer> _renderers = default;

        private void OnEnable()
        {
            SetWaterActive(_setting.Value == 0);
            _setting.OnValueUpdate += OnSettingValueUpdated;
        }

        private void OnDisable()
        {
            _setting.OnValueUpdate -= OnSettingValueUpdated;
        }

        private void OnSettingValueUpdated(Setting setting, int newValue)
        {
            SetWaterActive(newValue == 0);
        }

        private void SetWaterActive(bool isActive)
        {
            foreach (var item in _renderers)
            {
                // The shader flag is a float, 1 for on and 0 for off, set on each renderer's
                // material.
                item.material.SetFloat("_EnableWaves", isActive ? 1 : 0);
            }
        }
    }
}
