/*
 * A term whose ID comes from its asset name: an asset named Menu.Play gives ID term.menu.play and
 * localization term Terms/term.menu.play.
 */
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "UITerm", menuName = "CALLENEX/Data/UITerm", order = 600)]
    public class UITerm : BaseDataSO
    {
        public override void OnValidate()
        {
            ID = "term." + name.ToLower();
        }

        public override string LocTerm()
        {
            return $"Terms/{ID}";
        }
    }
}
