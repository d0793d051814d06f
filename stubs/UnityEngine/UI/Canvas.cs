// Stand-in for UnityEngine's Canvas and CanvasGroup (engine UI module, not rebuilt): sorting and group state that UI raycasts and clicks read.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingLayerID;
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
