/*
 * A switcher entry inside a UIBuildMenuButton. Init stores the owner and construction and picks
 * the research sprite while the construction's unlock research is incomplete. OnClick makes the
 * owner switch to this construction. SelectSwitcher colours the entry with the construction's body
 * colour only when it is the selected one.
 */
using CALLENEX.Research;
using UnityEngine;
using UnityEngine.UI;
using static CALLENEX.Instance;

namespace CALLENEX.UI
{
    public class UIBuildMenuButtonSwitcherButton : MonoBehaviour
    {
        private UIBuildMenuButton _buildMenuButton;
        private ConstructionData _construction;

        [SerializeField] private Image _buttonImage;
        [Space]
        [SerializeField] private Sprite _normalSprite;
        [SerializeField] private Sprite _researchSprite;

        private ResearchManager _researchManager;

        public void Init(UIBuildMenuButton buildMenuButton, ConstructionData construction)
        {
            _buildMenuButton = buildMenuButton;
            _construction = construction;
            _researchManager = ServiceLocator.Current.Get<ResearchManager>();

            bool isHaveResearch = (construction.UnlockByResearch != null && !_researchManager.IsResearchComplete(construction.UnlockByResearch));
            _buttonImage.sprite = isHaveResearch ? _researchSprite : _normalSprite;
        }

        public void OnClick()
        {
            _buildMenuButton.OnSwitcherClick(_construction);
        }

        public void SelectSwitcher(ConstructionData construction)
        {
            bool isSelect = construction == _construction;
            // The check looks at the selected construction passed in, not at this entry's. When
            // the selected one's research is unavailable, every switcher gets the objective
            // colour.
            if (construction.UnlockByResearch != null && !_researchManager.IsResearchAvailable(construction.UnlockByResearch))
            {
                isSelect = false;
            }
            _buttonImage.color = isSelect ? _construction.BodyColor : ColorHelper.ObjectiveColor;
        }
    }
}
