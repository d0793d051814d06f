/*
 * One research entry in the research menu: it shows name, description and a progress slider, and
 * colours itself by whether the research is complete. Hovering asks the owning menu to show or
 * hide its details, and pressing starts the research through the manager. Init must run before any
 * pointer event or disable, since those use the stored manager and menu.
 */
using System.Collections.Generic;
using CALLENEX.Research;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;

namespace CALLENEX.UI
{
    public class UIResearchMenuItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        [Header("View")]
        [SerializeField] Localize _titleLoc = null;
        [SerializeField] Localize _descriptionLoc = null;
        [SerializeField] Slider _progressSlider = null;
        [SerializeField] Image _bodyImage;
        [SerializeField] List<TextMeshProUGUI> _textsList = new List<TextMeshProUGUI>();

        ResearchConfigSO _config;
        ResearchManager _researchManager;
        UIResearchMenu _researchMenu;

        public void Init(ResearchConfigSO config, ResearchManager researchManager, UIResearchMenu researchMenu)
        {
            _config = config;
            _researchMenu = researchMenu;
            _researchManager = researchManager;

            // Starts at zero; only later progress events move the slider.
            _progressSlider.value = 0;
            
            UpdateVisualState();
            _titleLoc.Term = _config.NameTerm;
            _descriptionLoc.Term = _config.DescriptionTerm;

            // Only unfinished research listens for progress and completion; the manager raises
            // these for every research, so the handlers ignore other configs.
            if (!_researchManager.IsResearchComplete(_config))
            {
                _researchManager.OnResearchProgressChange += ResearchProgressChange;
                _researchManager.OnResearchComplete += ResearchComplete;
            }
        }



        void OnDisable()
        {
            // Removing handlers that were never added is harmless, so this also covers items built
            // for completed research.
            _researchManager.OnResearchProgressChange -= ResearchProgressChange;
            _researchManager.OnResearchComplete -= ResearchComplete;
        }

        void ResearchProgressChange(ResearchConfigSO config, float progress)
        {
            if (config != _config)
            {
                return;
            }
            _progressSlider.value = progress;
        }

        void ResearchComplete(ResearchConfigSO config)
        {
            if (config != _config)
            {
                return;
            }
            UpdateVisualState();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _researchMenu.ShowDetails(_config);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _researchMenu.HideDetails();
        }

        void UpdateVisualState()
        {
            var isResearchComplete = _researchManager.IsResearchComplete(_config);
            // Complete research inverts the colours: light body with dark texts, otherwise dark
            // body with light texts.
            _bodyImage.color = isResearchComplete ? ColorHelper.LightUIColor : ColorHelper.DarkSecondUIColor;
            foreach (var text in _textsList)
            {
                text.color = isResearchComplete ? ColorHelper.DarkSecondUIColor : ColorHelper.LightUIColor;
            }

            if (isResearchComplete)
            {
                // A finished item shows an empty slider, also when completion arrives
                // mid-progress.
                _progressSlider.value = 0;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _researchManager.ResearchStart(_config);
        }
    }
}
