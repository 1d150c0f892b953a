/*
 * Lays out a full-page credit guide dialog and reports when its confirm button is pressed. Start
 * records the instance in a static field, finds the Bg, Dialog and Footer/Confirm children, and
 * attaches a click handler to Confirm. It then calls build to size and scale them from
 * ScreenManager values. Confirming invokes Result and destroys the dialog.
 */
using Main.Managers.UiManager;
using System;
using UnityEngine;

namespace ir.mirenor.appche2.CreditGuide
{
    public class Builder : MonoBehaviour
    {
        /// <summary>
        /// Holds whichever instance ran Start most recently, and ConfimClick reaches the dialog
        /// only through it.
        /// </summary>
        public static Builder creditGuideBuilder;

        private RectTransform creditGuideRectTransform;

        private RectTransform bgRectTransform;

        private RectTransform dialogRectTransform;

        private RectTransform confirmRectTransform;

        public Action<object> Result;

        private void Start()
        {
            creditGuideBuilder = this;
            creditGuideRectTransform = GetComponent<RectTransform>();
            bgRectTransform = creditGuideRectTransform.Find("Bg").GetComponent<RectTransform>();
            dialogRectTransform = creditGuideRectTransform.Find("Dialog").GetComponent<RectTransform>();
            confirmRectTransform = dialogRectTransform.Find("Footer/Confirm").GetComponent<RectTransform>();

            confirmRectTransform.gameObject.AddComponent<ConfimClick>();

            build();
        }

        public void build()
        {
            // The background grows only when pageScale exceeds 1 and never shrinks, while the
            // dialog below is scaled either way.
            if (ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }

            ScreenManager.changeAnchors(dialogRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            ScreenManager.changePivot(dialogRectTransform, ScreenManager.ReadyPoints.Center);

            dialogRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            creditGuideRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
        }

        public void onConfirmClick()
        {
            // Result must be assigned before confirming, and it receives null.
            Result(null);
            Destroy(gameObject);
        }

    }
}
