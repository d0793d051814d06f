// Stand-in for UnityEngine.UI's layout components (engine, not rebuilt): settings are held, no layout pass runs.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public int constraintCount = 2;
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
