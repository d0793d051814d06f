// Stand-in for TextMeshPro's text components (library, not rebuilt): text state and a computed character layout, no rendering.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Left,
        Center,
        Right
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";
        [SerializeField] private float _fontSize = 36f;

        public TMP_FontAsset font;
        public TextAlignmentOptions alignment;
        public bool overrideColorTags;

        private TMP_TextInfo _textInfo;
        private string _builtText;
        private float _builtFontSize;

        public string text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public float fontSize
        {
            get => _fontSize;
            set => _fontSize = value;
        }

        public float alpha
        {
            get => color.a;
            set
            {
                var c = color;
                c.a = value;
                color = c;
            }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                // Rebuilt on read after a text or size change, while TextMeshPro refreshes it only
                // when it regenerates the mesh.
                if (_textInfo == null || _builtText != _text || _builtFontSize != _fontSize)
                {
                    ForceMeshUpdate();
                }

                return _textInfo;
            }
        }

        public Bounds bounds
        {
            get
            {
                var info = textInfo;
                var found = false;
                Vector3 min = Vector3.zero, max = Vector3.zero;
                for (var i = 0; i < info.characterCount; i++)
                {
                    var character = info.characterInfo[i];
                    if (!character.isVisible)
                    {
                        continue;
                    }

                    min = found ? new Vector3(Mathf.Min(min.x, character.bottomLeft.x), Mathf.Min(min.y, character.bottomLeft.y)) : character.bottomLeft;
                    max = found ? new Vector3(Mathf.Max(max.x, character.topRight.x), Mathf.Max(max.y, character.topRight.y)) : character.topRight;
                    found = true;
                }

                return new Bounds((min + max) / 2f, max - min);
            }
        }

        /// <summary>
        /// Fills only character info from text, colour, size and the rect; unlike TextMeshPro, no
        /// mesh is generated.
        /// </summary>
        public void ForceMeshUpdate()
        {
            var left = 0f;
            var middle = 0f;
            if (rectTransform != null)
            {
                var rect = rectTransform.rect;
                left = -rectTransform.pivot.x * rect.width;
                middle = (0.5f - rectTransform.pivot.y) * rect.height;
            }

            _textInfo = new TMP_TextInfo(_text, (Color32)color, _fontSize, left, middle - _fontSize / 2f);
            _builtText = _text;
            _builtFontSize = _fontSize;
        }

        /// <summary>
        /// Empty here; TextMeshPro pushes edited vertex data to the mesh.
        /// </summary>
        public void UpdateVertexData()
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
        public int sortingLayerID;
    }
}
