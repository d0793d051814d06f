// Stand-in for DOTween's Transform shortcuts (library, rebuilt): DOMove and DOScale.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Unlike DOTween's, this DOMove has no optional snapping argument.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.position, value => target.position = value, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => target.localScale, value => target.localScale = value,
                new Vector3(endValue, endValue, endValue), duration);
        }
    }
}
