// Stand-in for TextMesh Pro's text components, font asset, enums and VertexGradient: data holders
// that keep what is set; preferredWidth is worked out from the characters and the font size.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, MidlineLeft, Midline, MidlineRight }

    public enum TextOverflowModes { Overflow, Masking }

    public struct VertexGradient
    {
        public Color topLeft, topRight, bottomLeft, bottomRight;

        public VertexGradient(Color topLeft, Color topRight, Color bottomLeft, Color bottomRight) {
            this.topLeft = topLeft; this.topRight = topRight; this.bottomLeft = bottomLeft; this.bottomRight = bottomRight;
        }
    }

    public class TMP_FontAsset : Object { }

    public class TMP_Text : MonoBehaviour
    {
        protected string shownText = string.Empty;
        public bool richText = true;
        public float fontSize = 36;
        public bool enableAutoSizing;
        public TMP_FontAsset font;
        public TextAlignmentOptions alignment;
        public bool enableWordWrapping = true;
        public TextOverflowModes overflowMode;
        public Color color = Color.white;
        public bool enableVertexGradient;
        public VertexGradient colorGradient;
        public float lineSpacing;

        public virtual string text { get => shownText; set => shownText = value ?? string.Empty; }

        // Widest line: 0.55 of the font size per letter, less for spaces and punctuation; a 3D
        // TextMeshPro measures in world units, a tenth of its font size.
        public float preferredWidth {
            get {
                float widest = 0;
                foreach (string line in shownText.Split('\n')) {
                    float w = 0;
                    foreach (char c in line) w += c == ' ' ? 0.25f : char.IsPunctuation(c) ? 0.3f : 0.55f;
                    if (w > widest) widest = w;
                }
                return widest * fontSize * (this is TextMeshPro ? 0.1f : 1f);
            }
        }
    }

    public class TextMeshPro : TMP_Text { }
}
