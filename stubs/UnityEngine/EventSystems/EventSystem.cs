// Stand-in for UnityEngine.EventSystems' EventSystem and UIBehaviour (engine, not rebuilt): UI raycasts computed from rect bounds.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected override void OnEnable()
        {
            // The last system enabled becomes current here, whereas in Unity the first enabled
            // EventSystem stays current while it is enabled.
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        // Screen space equals world space for UI here: a Graphic is hit when its RectTransform's world corners enclose the
        // position. Only enabled Graphics under a Canvas with raycastTarget count, none below a CanvasGroup that blocks raycasts.
        // Front-most first: higher Canvas sortingOrder, then later in hierarchy order (later sibling, deeper child).
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var corners = new Vector3[4];
            var hits = new List<Graphic>();
            foreach (var graphic in Graphic.ActiveGraphics)
            {
                if (graphic == null || !graphic.raycastTarget || graphic.rectTransform == null || !IsRaycastable(graphic))
                {
                    continue;
                }

                graphic.rectTransform.GetWorldCorners(corners);
                var position = eventData.position;
                var left = corners.Min(c => c.x);
                var right = corners.Max(c => c.x);
                var bottom = corners.Min(c => c.y);
                var top = corners.Max(c => c.y);
                if (position.x >= left && position.x <= right && position.y >= bottom && position.y <= top)
                {
                    hits.Add(graphic);
                }
            }

            foreach (var graphic in hits.OrderByDescending(HierarchyOrder, new OrderComparer()))
            {
                raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
            }
        }

        /// <summary>
        /// Only a Canvas ancestor is needed here. Unity also needs a raycaster such as
        /// GraphicRaycaster on the canvas, and it honours CanvasGroup.ignoreParentGroups, which is
        /// not checked here.
        /// </summary>
        private static bool IsRaycastable(Graphic graphic)
        {
            var hasCanvas = false;
            for (var t = graphic.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts)
                {
                    return false;
                }

                hasCanvas |= t.GetComponent<Canvas>() != null;
            }

            return hasCanvas;
        }

        private static List<int> HierarchyOrder(Graphic graphic)
        {
            var order = new List<int>();
            var sortingOrder = 0;
            for (var t = graphic.transform; t != null; t = t.parent)
            {
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null)
                {
                    // Sorting layers are not compared here, while Unity ranks hits by the canvas
                    // sorting layer before sortingOrder.
                    sortingOrder = canvas.sortingOrder;
                }

                if (t.parent != null)
                {
                    var index = 0;
                    foreach (Transform sibling in t.parent)
                    {
                        if (sibling == t)
                        {
                            break;
                        }

                        index++;
                    }

                    order.Insert(0, index);
                }
            }

            order.Insert(0, sortingOrder);
            return order;
        }

        private class OrderComparer : IComparer<List<int>>
        {
            public int Compare(List<int> a, List<int> b)
            {
                for (var i = 0; i < a.Count && i < b.Count; i++)
                {
                    if (a[i] != b[i])
                    {
                        return a[i].CompareTo(b[i]);
                    }
                }

                return a.Count.CompareTo(b.Count);
            }
        }
    }
}
