/*
 * Builds a row of tabs from data objects and slides a selector over the selected one, tweened or
 * instantly. Init rebuilds the elements, picks the given selection or the first tab, raises
 * OnTabChange for it and, a frame later, sizes the selector to the first element and snaps it
 * there. Clicks raise OnTabChange and move the selector; the public SetSelectorTo moves it without
 * raising the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UISliderTabs : MonoBehaviour
    {
        public Action<BaseDataSO> OnTabChange;
        
        [SerializeField] private RectTransform _selector;
        [SerializeField] private Transform _elementsContainer;

        /// <summary>
        /// Tab data currently selected; clicks on it again are ignored.
        /// </summary>
        private BaseDataSO _selectedElement;
        private List<UISliderTabsElement> _elements = new List<UISliderTabsElement>();

        public void Init(List<BaseDataSO> tabs, BaseDataSO selectedBaseData = null, Func<BaseDataSO, string> localizationCallback = null)
        {
            // An empty list leaves the previous elements and selection in place.
            if (tabs.Count == 0)
            {
                return;
            }

            _selectedElement = null;
            _elements = CollectionInstantiate.Update<BaseDataSO, UISliderTabsElement>(_elementsContainer, tabs, (model, view) =>
            {
                view.Init(this, model, localizationCallback);
            }).ToList();

            // A selection not among the tabs falls back to the first element's data.
            var defaultElement = selectedBaseData != null && tabs.Contains(selectedBaseData)
                ? selectedBaseData
                : _elements.First().BaseData;

            _selectedElement = defaultElement;
            OnTabChange?.Invoke(defaultElement);
            // Started on the UI manager, which lets Init run while this object is still inactive,
            // as UIGameSpeedBar calls it before showing.
            ServiceLocator.Current.Get<UIManager>()?.StartCoroutine(ResizeSelectorAndSetSelector(defaultElement));
        }

        private IEnumerator ResizeSelectorAndSetSelector(BaseDataSO selectedBaseData)
        {
            // Waiting to the end of the frame reads the elements' size and position after that
            // frame's layout.
            yield return new WaitForEndOfFrame();
            // The selector takes the first element's size for every tab.
            _selector.sizeDelta = _elements[0].gameObject.GetComponent<RectTransform>().sizeDelta;
            SetSelectorTo(selectedBaseData, true);
        }

        public void ClickElement(GameObject go, BaseDataSO baseData, bool isInstant = false)
        {
            if (_selectedElement == baseData)
            {
                return;
            }
            
            OnTabChange?.Invoke(baseData);
            SetSelectorTo(go, isInstant);
            _selectedElement = baseData;
        }

        public void SetSelectorTo(BaseDataSO elem, bool isInstant = false)
        {
            // Updates the selection for outside changes without raising OnTabChange.
            SetSelectorTo(_elements.Find(i => i.BaseData == elem).gameObject, isInstant);
            _selectedElement = elem;
        }

        private void SetSelectorTo(GameObject go, bool isInstant = false)
        {
            if (isInstant)
            {
                _selector.position = go.transform.position;
                return;
            }
            // SetUpdate(true) runs the tween on unscaled time, so it moves even when
            // Time.timeScale is zero or slowed.
            _selector.DOMove(go.transform.position, 0.35f).SetEase(Ease.OutExpo).SetUpdate(true);
        }
    }
}
