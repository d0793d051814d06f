/*
 * Pooled label that plays one sound-word animation for a building. Init binds the animation copy
 * and the building, tints the text and sets its localisation term. It then lets the animation
 * prepare itself on this text, replaces any running sequence and starts the new one. DisposeItem
 * terminates the sequence, and it is called when the item is reused, returned to the pool or
 * destroyed.
 */
using I2.Loc;
using CALLENEX.Quests;
using Tokyo.Command;
using TMPro;
using UnityEngine;
using UnityEngine.TextCore.LowLevel;
using UnityEngine.UI;

namespace CALLENEX.SoundText
{
    public class SoundTextItem : MonoBehaviour
    {
        [SerializeField] private TextMeshPro _text = default;
        [SerializeField] private Localize _localize = default;

        private BaseSoundTextAnimation _animation = default;
        private QueueCommand _sequence = default;

        public BaseConstruction Construction { get; private set; }

        public void Init(BaseSoundTextAnimation baseSoundTextAnimation, BaseConstruction baseConstruction)
        {
            _animation = baseSoundTextAnimation;
            Construction = baseConstruction;

            _text.color = baseConstruction.Config.BodyColor;
            // Multiplying a Color by 0.65 scales alpha along with RGB, so the text is both darker
            // and 65% as opaque.
            _text.color *= 0.65f;

            gameObject.SetActive(true);
            _localize.Term = baseSoundTextAnimation.LocTerm();

            baseSoundTextAnimation.Init(baseConstruction, _text);
            // The object is named after the label text, which is read only after the animation's
            // Init.
            name = _animation.Label.text;


            // Ends any sequence left over from an earlier use before the new one starts.
            DisposeItem();
            _sequence = baseSoundTextAnimation.GetSequence();
            _sequence.Execute();
        }

        private void OnDestroy()
        {
            DisposeItem();
        }

        public void DisposeItem()
        {
            _sequence?.TerminateCommand();
            _sequence = null;
        }
    }
}
