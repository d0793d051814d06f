/*
 * Scales a button down while the pointer is over it and back to full size when it leaves, using an
 * eased lerp. Each pointer event stops the running lerp and starts a new one from the current
 * scale, so leaving mid-animation reverses from where it is.
 */
using CALLENEX.Audio;
using Tokyo;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CALLENEX.UI
{
    public class UIButtonHoverAnimation : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private float _targetScale = 0.97f;
        [SerializeField] private float _time = 0.35f;
        private TokyoLerp _animationLerp;
        private RectTransform _rect;

        /// <summary>
        /// Resets the scale on each enable, since OnDisable stops a lerp that may have left it
        /// part-way.
        /// </summary>
        private void OnEnable()
        {
            _rect = GetComponent<RectTransform>();
            if (_rect == null)
            {
                return;
            }

            _rect.localScale = Vector3.one;
        }

        private void OnDisable()
        {
            _animationLerp?.Stop();
            _animationLerp = null;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            PlayButtonAnimation(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            PlayButtonAnimation(false);
        }

        private void PlayButtonAnimation(bool isHover)
        {
            if (_rect == null)
            {
                return;
            }
            
            // Example: entering sets 1 toward 0.97; leaving at 0.985 then lerps 0.985 back to 1
            // over the same time.
            _animationLerp?.Stop();
            var toScale = isHover ? _targetScale : 1f;
            _animationLerp = new TokyoLerp(_rect.localScale.x, toScale, _time, Tokyo.Math.EaseType.SmoothStep);
            // Only x and y follow the lerp; z stays 1.
            _animationLerp.OnLerpUpdate += lrp => { _rect.localScale = new Vector3(lrp.Value, lrp.Value, 1); };
        }
    }
}
