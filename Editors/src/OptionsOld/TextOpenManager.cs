/*
 * Binds a multiline input field in the text options panel to a selected 3D text object and its
 * JSON record. init must run first to find the field and subscribe to its edits; updateTextMeshPro
 * then selects the target and fills the field with its stored original text. Each edit is
 * converted with PersianManager.toPersianNum and written to both the displayed text and the
 * record's text.text entry.
 */
using Main.Managers.AppcheManager;
using Main.Managers.PlatformManager;
using Main.Managers.ProjectsManager.Converter;
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using RTLTMPro;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.OptionsOld
{
    public class TextOpenManager : MonoBehaviour
    {
        public RTLTextMeshPro3D textMeshPro;

        private RectTransform textOpenRectTransform;
        private TMP_InputField tmpInputField;

        private JObject itemJObject;

        public void init()
        {
            textOpenRectTransform = (RectTransform) transform;
            tmpInputField = textOpenRectTransform
                .Find("Field/Field/Field_~/InputCanvas/InputField").GetComponent<TMP_InputField>();
            tmpInputField.lineType = TMP_InputField.LineType.MultiLineNewline;
            // The listener ignores its argument and reads the field's current text instead.
            tmpInputField.onValueChanged.AddListener(delegate(string _) { UpdateTextVal(tmpInputField.text); });
        }

        public void updateTextMeshPro(TextMeshPro textMeshPro)
        {
            // The cast throws if the passed object is not an RTLTextMeshPro3D.
            this.textMeshPro = (RTLTextMeshPro3D) textMeshPro;
            itemJObject = Builder.editorsBuilder.project
                .Pages[0].ObjectToJsonMap[textMeshPro.gameObject.transform.parent.parent.gameObject];
            UpdateTextField(this.textMeshPro.OriginalText);
        }

        public void UpdateTextField(string textVal)
        {
            tmpInputField.text = textVal;
        }

        public void UpdateTextVal(string textVal)
        {
            textMeshPro.text = PersianManager.toPersianNum(textVal);
            itemJObject["text"]["text"] = PersianManager.toPersianNum(textVal);
        }

        public void onTextOpenClick(TextClickType textClickType)
        {
        }

        public enum TextClickType
        {
            BOLD,
            ITALIC,
            UNDERLINE,
            WRAP,
            JUSTIFY_RIGHT,
            RIGHT,
            CENTER,
            LEFT,
            JUSTIFY_LEFT,
            FONT,
            SIZE
        }
    }
}
