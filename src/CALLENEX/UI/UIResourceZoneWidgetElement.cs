/*
 * Labels a construction's resource-zone entry with the zone's localized term and tints its
 * background with the zone's InfluenceDiameterColor; UINodeStorageWidget calls Init only when
 * SourceResourceZone is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIResourceZoneWidgetElement : MonoBehaviour
    {
        [SerializeField] private I2.Loc.Localize _titleTerm;
        [SerializeField] private Image _backgroundImage;
        
        public void Init(BaseConstruction baseConstruction)
        {
            _titleTerm.Term = baseConstruction.Config.SourceResourceZone.LocTerm();
            
            var resourceZone = baseConstruction.Config.SourceResourceZone;
            if (resourceZone != null) _backgroundImage.color = resourceZone.InfluenceDiameterColor;
        }
    }
}
