// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image and RawImage (engine, not rebuilt): colour and raycast state, no rendering.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static readonly List<Graphic> _activeGraphics = new List<Graphic>();

        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _raycastTarget = true;

        internal static Graphic[] ActiveGraphics => _activeGraphics.ToArray();

        public virtual Color color
        {
            get => _color;
            set => _color = value;
        }

        public bool raycastTarget
        {
            get => _raycastTarget;
            set => _raycastTarget = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        protected override void OnEnable()
        {
            // One list holds all enabled graphics here; Unity registers each with its Canvas in
            // GraphicRegistry.
            _activeGraphics.Add(this);
        }

        protected override void OnDisable()
        {
            _activeGraphics.Remove(this);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic
    {
    }
}
