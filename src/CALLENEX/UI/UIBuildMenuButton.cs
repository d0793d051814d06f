/*
 * Represents one build option that can cover several constructions, the first one being current.
 * Init drops constructions whose unlock research is unavailable and creates a switcher button per
 * remaining construction so the player can change the current one. The button's colours, sprite
 * and interactability follow two checks on the current construction: whether the location's global
 * storage covers its cost, and whether its research is complete. These are re-checked whenever a
 * storage value is replaced. A click closes the build menu and asks GraphManager to spawn the
 * current construction.
 */
using CALLENEX.Data;
using CALLENEX.Research;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Tokyo;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using static CALLENEX.Instance;

namespace CALLENEX.UI
{
    public class UIBuildMenuButton : MonoBehaviour
    {
        [SerializeField] private GraphData _graphData;
        [SerializeField] private UIBuildMenuButtonDetailsHover _detailsHover;
        [Space]
        [SerializeField] private Button _button;
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private I2.Loc.Localize _localize;
        [Header("Switcher")]
        [SerializeField] private Transform _switcherParent;
        [Header("Visual")]
        [SerializeField] private GameObject _visualRoot;
        [SerializeField] private Image _bodyImage;
        [Header("Visual: Images")]
        [SerializeField] private Sprite _normalBodySprite;
        [SerializeField] private Sprite _needResearchBodySprite;

        public ConstructionData CurrentConstruction { get; private set; }
        private List<ConstructionData> _constructions = new();
        private CompositeDisposable _globalStuffChangeObsrv = new();

        private UIManager _uiManager;
        private ResearchManager _researchManager;

        private UIBuildMenu _uiBuildMenu;
        private List<UIBuildMenuButtonSwitcherButton> _switcherButtons;

        /// <summary>
        /// Returns this when set up. For a null or empty list it hides the button and returns null.
        /// </summary>
        public UIBuildMenuButton Init(UIBuildMenu uiBuildMenu, List<ConstructionData> constructionsList)
        {
            if (constructionsList == null || constructionsList.Count == 0)
            {
                HideButton(true);
                return null;
            }

            _uiManager = ServiceLocator.Current.Get<UIManager>();
            _researchManager = ServiceLocator.Current.Get<ResearchManager>();

            _uiBuildMenu = uiBuildMenu;
            _constructions = constructionsList;

            HideButton(false);

            CurrentConstruction = constructionsList.First();
            _detailsHover.Init(_uiBuildMenu, CurrentConstruction);

            // Research filtering only runs when there are several constructions; a lone
            // construction is kept even if it is locked.
            if (_constructions.Count > 1)
            {
                // Iterates over a copy so that removing from _constructions does not break the
                // enumeration.
                foreach (var el in _constructions.ToList())
                {
                    if (el.UnlockByResearch != null && !_researchManager.IsResearchAvailable(el.UnlockByResearch))
                    {
                        _constructions.Remove(el);
                    }
                }
            }

            // A lone construction without unlock research gets no switcher. Example: [A] with no
            // research empties the list, so no switcher is built. [A] locked by research keeps one
            // switcher, drawn with the research sprite.
            if (_constructions.Count == 1 && CurrentConstruction.UnlockByResearch == null)
            {
                _constructions.Remove(CurrentConstruction);
            }

            UpdateButton();
            // The subscription lives in _globalStuffChangeObsrv, which OnDisable clears.
            _graphData.GlobalStuffStorage[_graphData.CurrentLocation.ID].ObserveReplace().Subscribe(x =>
            {
                UpdateButton();
            }).AddTo(_globalStuffChangeObsrv);

            _switcherButtons = CollectionInstantiate.Update<ConstructionData, UIBuildMenuButtonSwitcherButton>(_switcherParent, _constructions, (model, view) => view.Init(this, model)).ToList();

            // This also rebinds the details hover to CurrentConstruction.
            UpdateSwitcherColors();

            return this;
        }

        private void OnDisable()
        {
            _globalStuffChangeObsrv?.Clear();
        }

        private void HideButton(bool isHide)
        {
            _button.interactable = !isHide;
            _visualRoot.SetActive(!isHide);
        }

        /// <summary>
        /// Called by a switcher button. It makes that construction current and refreshes the
        /// switchers, hover and button.
        /// </summary>
        public void OnSwitcherClick(ConstructionData construction)
        {
            CurrentConstruction = construction;
            UpdateSwitcherColors();
            UpdateButton();
        }

        private void UpdateSwitcherColors()
        {
            foreach (var el in _switcherButtons)
            {
                el.SelectSwitcher(CurrentConstruction);
            }
            _detailsHover.Init(_uiBuildMenu, CurrentConstruction);
        }

        public void OnClick()
        {
            // Closes the build menu window first, then spawns the node.
            _uiManager.CloseWindow(WindowType.BuildMenu);
            MBSingleton<GraphManager>.Instance().SpawnNode(CurrentConstruction);
        }

        private void UpdateButton()
        {
            _localize.Term = CurrentConstruction.LocTerm();
            // True while unlock research exists and is not complete. This uses IsResearchComplete,
            // whereas Init's filter uses IsResearchAvailable.
            bool isHaveResearch = CurrentConstruction.UnlockByResearch != null && !_researchManager.IsResearchComplete(CurrentConstruction.UnlockByResearch);

            // All returns true for an empty cost list. Example: every cost is covered but research
            // is incomplete, so isEnough is false; the button turns objective-coloured, uses the
            // research sprite and cannot be pressed.
            bool isEnough = CurrentConstruction.CostList.All((cost) => _graphData.IsGlobalStuffEnough(_graphData.CurrentLocation, cost)) && !isHaveResearch;
            _titleText.color = isEnough ? ColorHelper.LightUIColor : ColorHelper.ObjectiveColor;
            _bodyImage.sprite = isEnough ? _normalBodySprite : _needResearchBodySprite;
            _bodyImage.color = isEnough ? CurrentConstruction.BodyColor : ColorHelper.ObjectiveColor;
            _button.interactable = isEnough;
        }
    }
}
