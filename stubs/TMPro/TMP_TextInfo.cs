// Stand-in for TextMeshPro's text info and link lookup (library, not rebuilt): computed from the text with a fixed-width layout.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public char character;
        public bool isVisible;
        public int vertexIndex;
        /// <summary>
        /// Never set here, so every character has 0, which indexes the single meshInfo entry;
        /// TextMeshPro gives each character the index of its font material.
        /// </summary>
        public int materialReferenceIndex;
        public float baseLine;
        public Vector3 bottomLeft;
        public Vector3 topRight;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string _linkId;

        public string GetLinkID()
        {
            return _linkId;
        }
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo;
        public TMP_MeshInfo[] meshInfo;
        public int linkCount;
        public TMP_LinkInfo[] linkInfo;

        // Rich-text tags <...> are stripped; <link="id">...</link> spans become links. Characters run left to right from the rect's
        // left edge, each fontSize * 0.5 wide and fontSize high, a new line per '\n': deterministic, good enough without fonts.
        internal TMP_TextInfo(string text, Color32 color, float fontSize, float left, float bottom)
        {
            var plain = new StringBuilder();
            var links = new List<TMP_LinkInfo>();
            var openLink = -1;
            string openLinkId = null;
            for (var i = 0; i < text.Length; i++)
            {
                var close = text[i] == '<' ? text.IndexOf('>', i) : -1;
                if (close < 0)
                {
                    plain.Append(text[i]);
                    continue;
                }

                // Any text between '<' and the next '>' is dropped here, known tag or not, while
                // TextMeshPro leaves a tag it does not recognise in the text.
                var tag = text.Substring(i + 1, close - i - 1);
                if (tag.StartsWith("link="))
                {
                    openLink = plain.Length;
                    openLinkId = tag.Substring(5).Trim('"', '\'');
                }
                else if (tag == "/link" && openLink >= 0)
                {
                    links.Add(new TMP_LinkInfo
                    {
                        linkTextfirstCharacterIndex = openLink,
                        linkTextLength = plain.Length - openLink,
                        _linkId = openLinkId
                    });
                    openLink = -1;
                }

                i = close;
            }

            characterCount = plain.Length;
            characterInfo = new TMP_CharacterInfo[characterCount];
            var vertices = new Vector3[characterCount * 4];
            var colors = new Color32[characterCount * 4];
            var width = fontSize * 0.5f;
            var x = left;
            for (var i = 0; i < characterCount; i++)
            {
                var c = plain[i];
                var bottomLeft = new Vector3(x, bottom);
                var topRight = new Vector3(x + width, bottom + fontSize);
                characterInfo[i] = new TMP_CharacterInfo
                {
                    character = c,
                    isVisible = !char.IsWhiteSpace(c),
                    vertexIndex = i * 4,
                    baseLine = bottom,
                    bottomLeft = bottomLeft,
                    topRight = topRight
                };
                vertices[i * 4] = bottomLeft;
                vertices[i * 4 + 1] = new Vector3(x, topRight.y);
                vertices[i * 4 + 2] = topRight;
                vertices[i * 4 + 3] = new Vector3(topRight.x, bottom);
                for (var v = 0; v < 4; v++)
                {
                    colors[i * 4 + v] = color;
                }

                if (c == '\n')
                {
                    x = left;
                    bottom -= fontSize;
                }
                else
                {
                    x += width;
                }
            }

            meshInfo = new[] { new TMP_MeshInfo { vertices = vertices, colors32 = colors } };
            linkCount = links.Count;
            linkInfo = links.ToArray();
        }
    }

    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (camera != null)
            {
                // With a camera, the screen point is taken into the world at the depth held in
                // position.z; TextMeshPro instead finds where the camera's ray meets the plane of
                // the text.
                position = camera.ScreenToWorldPoint(position);
            }

            var local = text.transform.InverseTransformPoint(position);
            var info = text.textInfo;
            for (var link = 0; link < info.linkCount; link++)
            {
                var first = info.linkInfo[link].linkTextfirstCharacterIndex;
                for (var i = first; i < first + info.linkInfo[link].linkTextLength; i++)
                {
                    var character = info.characterInfo[i];
                    if (local.x >= character.bottomLeft.x && local.x <= character.topRight.x &&
                        local.y >= character.bottomLeft.y && local.y <= character.topRight.y)
                    {
                        return link;
                    }
                }
            }

            return -1;
        }
    }
}
