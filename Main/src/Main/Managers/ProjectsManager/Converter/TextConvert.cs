/*
 * Configures a GameObject to show one text element described by JSON, either as a TextMeshPro
 * label or, when "input" is true, as an input field cloned from the InputCanvas prefab. convert
 * first picks the components to write to: childTmp, plus a placeholder for inputs. It then applies
 * text, rich text, size, font, alignment, wrapping, overflow, color and line spacing to both. init
 * must run before any input is converted, because convert instantiates the prefab that init loads.
 * Apart from input, wrap and spacing, the JSON keys read here have no null checks and must be
 * present.
 */
using Main.Managers.AppcheManager;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;

namespace Main.Managers.ProjectsManager.Converter
{
public class TextConvert {
        public static RectTransform sampleCanvasInput;
        public static void init() {
            sampleCanvasInput = Resources.Load<RectTransform>("Prefabs/InputCanvas");
        }
        public static void convert(string basePath,GameObject childGameObject, JObject apchTextJson, string rootPath, bool isEditor,float opacity) {
            TMP_Text childTmp = null;
            TMP_Text childPlaceHolder = null;
            // A missing "input" key counts as false.
            bool isInput = apchTextJson["input"] != null && apchTextJson["input"].Value<bool>();

            if (isInput) {
                RectTransform rectTransform = (RectTransform)childGameObject.transform;

                RectTransform inputCanvas = GameObject.Instantiate(sampleCanvasInput);
                inputCanvas.name = "InputCanvas";
                
                // Size, world position, pivot and anchors are copied from the element so the input
                // canvas covers the same area.
                inputCanvas.sizeDelta = rectTransform.sizeDelta;
                inputCanvas.transform.position = rectTransform.transform.position;
                inputCanvas.pivot = rectTransform.pivot;
                inputCanvas.anchorMax = rectTransform.anchorMax;
                inputCanvas.anchorMin = rectTransform.anchorMin;

                RectTransform inputFieldRect = (RectTransform)inputCanvas.transform.Find("InputField");
                inputFieldRect.sizeDelta = inputCanvas.sizeDelta;
              
                TMP_InputField inputField= inputFieldRect.transform.GetComponent<TMP_InputField>();
                
                RectTransform textArea = (RectTransform)inputFieldRect.transform.Find("TextArea");
                // The prefab must contain InputField/TextArea with PlaceHolder and Text children
                // that carry RTLTextMeshPro components.
                childPlaceHolder = textArea.transform.Find("PlaceHolder").GetComponent<RTLTMPro.RTLTextMeshPro>();
                childTmp = textArea.transform.Find("Text").GetComponent<RTLTMPro.RTLTextMeshPro>();
                
                // SetParent without a second argument keeps the world position copied above.
                inputCanvas.gameObject.transform.SetParent(childGameObject.transform);
                }
            else {
                if (isEditor) {
                    // In editor mode the element must already hold an RTLTextMeshPro3D on its
                    // first child's first child. Its text is set here through toPersianNum, and
                    // the later text step is skipped in editor mode.
                    RectTransform textTransform = (RectTransform)childGameObject.transform.GetChild(0).GetChild(0);
                    childTmp = textTransform.GetComponent<RTLTMPro.RTLTextMeshPro3D>();
                    RTLTMPro.RTLTextMeshPro3D rtlText = (RTLTMPro.RTLTextMeshPro3D)childTmp;
                    rtlText.Farsi = true;
                    rtlText.text=PersianManager.toPersianNum(apchTextJson["text"].Value<string>());
                }
                else {
                    childTmp = childGameObject.AddComponent<TextMeshPro>();
                }
            }

            string innerText = apchTextJson["text"].Value<string>();
            string persianInnerText = PersianManager.toPersian(innerText, true);
            // Outside editor mode, an input shows the raw text as its placeholder and leaves the
            // Text child for typing, while a label gets the toPersian result. An input in editor
            // mode gets no text at all.
            if (!isEditor) {
                if (isInput) {
                    childPlaceHolder.text = innerText;}
                else {
                    childTmp.text = persianInnerText;}
            }

            bool isRich = apchTextJson["isRich"].Value<bool>();
            childTmp.richText = isRich;
            
            if (isInput) {
                childPlaceHolder.richText = isRich;
            }

            float fontSize = apchTextJson["size"].Value<float>();
            // A negative size turns on auto sizing; zero or more is a fixed size.
            if (fontSize < 0) {
                childTmp.enableAutoSizing = true;
                if (isInput) {
                    childPlaceHolder.enableAutoSizing = true;
                }}
            else {
                childTmp.enableAutoSizing = false;
                if (isInput) {
                    // Input text is scaled by a tenth, so size 40 gives 4 for both the text and
                    // the placeholder, while a label uses 40 as is.
                    float childSize = fontSize/10;
                    childTmp.fontSize = childSize;
                    childPlaceHolder.enableAutoSizing =false;
                    childPlaceHolder.fontSize = childSize;
                }
                else {
                    childTmp.fontSize = fontSize;
                }
            }

            string fileName;

            string fontPath = apchTextJson["font"].Value<string>();
            TMP_FontAsset font;
            // A leading "@" names an asset held by BundlesManager; the whole string, "@" included,
            // is passed as the key.
            if (fontPath.StartsWith("@")) {
                font = (TMP_FontAsset)BundlesManager.getAsset(fontPath);
            }
            else {
                int last = fontPath.LastIndexOf("/",System.StringComparison.Ordinal);
                // The asset name is the last path segment: "Fonts/Title" gives last = 5 and
                // Substring(6, 5) = "Title". With no slash, last is -1 and the whole string is
                // used. The bundle file is basePath + rootPath + the platform bundle path of the
                // full fontPath.
                fileName = fontPath.Substring(last + 1, fontPath.Length - last - 1);
                font = FilesManager.readFont(basePath+rootPath+ FilesManager.
                    addPlatformToBundleRelative(fontPath), fileName);
            }
            
            
            childTmp.font = font;
            if (isInput) {
                childPlaceHolder.font = font;
            }
            
            string horAlign= apchTextJson["align"]["hor"].Value<string>();
            // An unrecognized "hor" value keeps the component's current alignment; every listed
            // value centers the text vertically.
            TextAlignmentOptions align = childTmp.alignment;
            if (horAlign.Equals("RIGHT")) align = TextAlignmentOptions.MidlineRight;
            if (horAlign.Equals("CENTER")) align = TextAlignmentOptions.Midline;
            if (horAlign.Equals("LEFT")) align = TextAlignmentOptions.MidlineLeft;
            childTmp.alignment = align;
            if (isInput) {
                childPlaceHolder.alignment = align;
            }
            
            bool wrap;
            // A missing "wrap" key turns wrapping off.
            wrap = apchTextJson["wrap"] != null && apchTextJson["wrap"].Value<bool>();
            childTmp.enableWordWrapping = wrap;
            if (isInput) {
                childPlaceHolder.enableWordWrapping = wrap;
            }
            
            // Text beyond the box is always clipped, whatever the JSON says.
            TextOverflowModes overFlowMode = TextOverflowModes.Masking;
            childTmp.overflowMode = overFlowMode;
            if (isInput) {
                childPlaceHolder.overflowMode = overFlowMode;
            }
            
            string colorType = apchTextJson["color"]["type"].Value<string>();
            if (colorType == "SOLID") {
                Color color;
                ColorUtility.TryParseHtmlString(apchTextJson["color"]["color"].Value<string>(),out color);
                // The parsed alpha is replaced by opacity, and the placeholder uses half of it, so
                // 0.8 gives 0.4.
                childTmp.color = new Color(color.r,color.g,color.b,opacity);
                if (isInput) {
                    childPlaceHolder.color = new Color(color.r,color.g,color.b,(opacity/2));
                }
            }else if (colorType == "GRADIENT") {
                Color xtl;
                ColorUtility.TryParseHtmlString(apchTextJson["color"]["TL"].Value<string>(),out xtl);
                Color xtr;
                ColorUtility.TryParseHtmlString(apchTextJson["color"]["TR"].Value<string>(),out xtr);
                Color xbl;
                ColorUtility.TryParseHtmlString(apchTextJson["color"]["BL"].Value<string>(),out xbl);
                Color xbr;
                ColorUtility.TryParseHtmlString(apchTextJson["color"]["BR"].Value<string>(),out xbr);
                // Gradient corners keep the alpha from their own color strings, and opacity is not
                // applied. Any type other than SOLID or GRADIENT leaves the color unchanged.
                VertexGradient vertexGradient = new VertexGradient(xtl,xtr,xbl,xbr);
                childTmp.enableVertexGradient = true;
                childTmp.colorGradient = vertexGradient;
                if (isInput) {
                    childPlaceHolder.enableVertexGradient = true;
                    childPlaceHolder.colorGradient = vertexGradient;
                }
            }
            
            // Spacing is optional, but when present it must contain "line"; only childTmp receives
            // it.
            if (apchTextJson["spacing"]!=null) {
                childTmp.lineSpacing = apchTextJson["spacing"]["line"].Value<float>();
            }
        }

        public static void UpdateTextBox(TMP_InputField textbox, TMP_Text textmesh) {
            textbox.text = PersianManager.toPersian(textbox.text, true);
        }
    }
}
