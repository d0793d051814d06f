/*
 * Holds the pin under the pointer, shared through this asset; NonSerialized keeps it out of saved
 * asset data.
 */
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "MouseOverPinData", menuName = "CALLENEX/Data/MouseOverPinData", order = 10)]
    public class MouseOverPinData : ScriptableObject
    {
        [System.NonSerialized] public BasePin Pin = null;

        public void SetHoveredPin(BasePin pin)
        {
            Pin = pin;
        }
    }
}
