/*
 * Builds the log dialog. On Start it stores itself in the static logBuilder and finds the Bg,
 * Dialog and footer buttons by child path. It then attaches CancelClick and ReportClick and fits
 * the parts to ScreenManager's page metrics. The static field is how the click handlers reach this
 * instance to close it. Closing by back press or by Cancel destroys the whole log object.
 */
using Main.Managers.AppcheManager;
using Main.Managers.PlatformManager;
using UnityEngine;

namespace ir.mirenor.appche2.Log {
    public class Builder : AppcheBehaviour {
        /// <summary>
        /// Holds only the most recently started instance, because each Start overwrites it.
        /// </summary>
        public static Builder logBuilder;
        RectTransform logRectTransform;
        RectTransform bgRectTransform;
        RectTransform dialogRectTransform;
        RectTransform cancelRectTransform;
        RectTransform reportRectTransform;

        void Start() {
            logBuilder = this;
            logRectTransform = GetComponent<RectTransform>();
            bgRectTransform = logRectTransform.Find("Bg").GetComponent<RectTransform>();
            dialogRectTransform = logRectTransform.Find("Dialog").GetComponent<RectTransform>();
            // These paths are relative to Dialog, and the Confirm button serves as the report
            // button.
            cancelRectTransform = dialogRectTransform.Find("Footer/Cancel").GetComponent<RectTransform>();
            reportRectTransform = dialogRectTransform.Find("Footer/Confirm").GetComponent<RectTransform>();
            cancelRectTransform.gameObject.AddComponent<CancelClick>();
            reportRectTransform.gameObject.AddComponent<ReportClick>();

            // The background is enlarged only when pageScale exceeds 1, whereas the dialog below
            // is always scaled.
            if(Main.Managers.UiManager.ScreenManager.pageScale > 1){
                bgRectTransform.localScale = new Vector3(Main.Managers.UiManager.ScreenManager.pageScale, Main.Managers.UiManager.ScreenManager.pageScale, 1);
            }

            // Centring the anchors and pivot first makes the later localScale grow the dialog
            // around its centre.
            Main.Managers.UiManager.ScreenManager.changeAnchors(dialogRectTransform, Main.Managers.UiManager.ScreenManager.ReadyPoints.Center, Main.Managers.UiManager.ScreenManager.ReadyPoints.Center);
            Main.Managers.UiManager.ScreenManager.changePivot(dialogRectTransform, Main.Managers.UiManager.ScreenManager.ReadyPoints.Center);
            dialogRectTransform.localScale = new Vector3(Main.Managers.UiManager.ScreenManager.pageScale, Main.Managers.UiManager.ScreenManager.pageScale, 1);

            // Sizes the root to the full page so that the background can cover the screen.
            logRectTransform.sizeDelta = new Vector2(Main.Managers.UiManager.ScreenManager.pageWidth, Main.Managers.UiManager.ScreenManager.pageHeight);
        }

        public override void onBackPress() {
            destroy();
        }

        public void destroy() {
            Destroy(logRectTransform.gameObject);
        }
    }
}
