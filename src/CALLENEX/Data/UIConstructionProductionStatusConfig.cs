/*
 * Adds a production status message type and an icon to a term. GetConfig looks these up in
 * DataStorage.Terms, a list of UITerm assets.
 */
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "ProductionStatusConfig", menuName = "CALLENEX/Data/ProductionStatusConfig", order = 100)]
    public class UIConstructionProductionStatusConfig : UITerm
    {
        [field: SerializeField] public ProductionStatusMessageType ProductionStatusMessage { get; private set; }
        [field: SerializeField] public Sprite Icon { get; private set; }
    }
}
