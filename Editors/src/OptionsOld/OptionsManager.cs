using System.Collections.Generic;
using ir.mirenor.appche2.Editors.OptionsOld.Image;
using Main.Managers.UiManager;
using RTLTMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.OptionsOld
{
    /// <summary>
    /// Holds the text and image panels of the Options view and opens the one that fits the
    /// selected item.
    /// </summary>
    public class OptionsManager : MonoBehaviour
    {
        public enum OptionType
        {
            TEXT,
            IMAGE
        }

        public RectTransform sceneView;
        public TextOpenManager textOpenManager;
        public ImageOpenManager imageOpenManager;

        private void Awake()
        {
            textOpenManager = addPanel("Text", OptionType.TEXT).AddComponent<TextOpenManager>();
            textOpenManager.init();
            imageOpenManager = addPanel("Image", OptionType.IMAGE).AddComponent<ImageOpenManager>();
            imageOpenManager.init();
            ComponentsListener.broadcastReceivers[ComponentsListener.ListenerType.SELECT].Add(onSelect);
        }

        private GameObject addPanel(string name, OptionType optionType)
        {
            var panel = transform.Find(name);
            panel.Find("Close").gameObject.AddComponent<CloseItemClick>().optionType = optionType;
            // Taps on the panel stop there and do not reach the page items behind it.
            panel.gameObject.AddComponent<BgBlocker>();
            panel.gameObject.SetActive(false);
            return panel.gameObject;
        }

        private void onSelect(object[] list)
        {
            var item = ((List<GameObject>)list[0])[0];
            var type = Builder.editorsBuilder.project.Pages[0].ObjectToJsonMap[item]["type"].ToString();
            textOpenManager.gameObject.SetActive(type == "text");
            imageOpenManager.gameObject.SetActive(type == "image");
            if (type == "text")
            {
                textOpenManager.updateTextMeshPro(item.transform.GetChild(0).GetChild(0).GetComponent<RTLTextMeshPro3D>());
            }
            if (type == "image")
            {
                imageOpenManager.updateSpriteRenderer(item.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>());
            }
        }

        public void closeItemClick(OptionType optionType)
        {
            (optionType == OptionType.TEXT ? textOpenManager.gameObject : imageOpenManager.gameObject).SetActive(false);
        }

        /// <summary>
        /// Leaving the editor hides its frame; the panels go with the page they served.
        /// </summary>
        private void OnDisable()
        {
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            ComponentsListener.broadcastReceivers[ComponentsListener.ListenerType.SELECT].Remove(onSelect);
        }
    }
}
