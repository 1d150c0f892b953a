// Stand-in for RTL TextMesh Pro's texts: with Farsi on, the text set is kept in OriginalText and
// shown shaped and ordered for display by RTLSupport.FixRTL.
using TMPro;

namespace RTLTMPro
{
    public class RTLTextMeshPro : TMP_Text
    {
        public bool Farsi = true;
        protected string originalText = string.Empty;
        public string OriginalText => originalText;

        public override string text {
            get => base.text;
            set { originalText = value ?? string.Empty; base.text = Farsi ? RTLSupport.Shared.FixRTL(originalText) : originalText; }
        }
    }

    public class RTLTextMeshPro3D : TextMeshPro
    {
        public bool Farsi = true;
        protected string originalText = string.Empty;
        public string OriginalText => originalText;

        public override string text {
            get => base.text;
            set { originalText = value ?? string.Empty; base.text = Farsi ? RTLSupport.Shared.FixRTL(originalText) : originalText; }
        }
    }
}
