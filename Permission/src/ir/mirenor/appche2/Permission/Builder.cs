/*
 * Sets up a permission dialog page. On start it stores itself in the static permissionBuilder,
 * finds the background, the dialog and the dialog's Cancel and Confirm buttons by child path, and
 * attaches CancelClick and RequestClick to those buttons. It then sizes the page to
 * ScreenManager's page dimensions and scales the centred dialog by pageScale. Pressing back
 * destroys the whole page object.
 */
using Main.Managers.AppcheManager;
using Main.Managers.PlatformManager;
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Permission {
    public class Builder : AppcheBehaviour {
        public static Builder permissionBuilder;
        private RectTransform permissionRectTransform;
        private RectTransform bgRectTransform;
        private RectTransform dialogRectTransform;
        private RectTransform cancelRectTransform;
        private RectTransform requestRectTransform;

        private void Start() {
            permissionBuilder = this;
            permissionRectTransform = GetComponent<RectTransform>();
            // The children Bg, Dialog, Footer/Cancel and Footer/Confirm must exist; Transform.Find
            // returns null otherwise, and the GetComponent call then fails.
            bgRectTransform = permissionRectTransform.Find("Bg").GetComponent<RectTransform>();
            dialogRectTransform = permissionRectTransform.Find("Dialog").GetComponent<RectTransform>();
            cancelRectTransform = dialogRectTransform.Find("Footer/Cancel").GetComponent<RectTransform>();
            requestRectTransform = dialogRectTransform.Find("Footer/Confirm").GetComponent<RectTransform>();

            cancelRectTransform.gameObject.AddComponent<CancelClick>();
            requestRectTransform.gameObject.AddComponent<RequestClick>();

            // The background is only ever enlarged: at pageScale 1.5 it becomes 1.5x, while at 0.8
            // it keeps its size even though the dialog shrinks to 0.8x.
            if (ScreenManager.pageScale > 1)
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            // Centring the anchors and pivot first makes the later scale grow or shrink the dialog
            // about the screen centre rather than a corner.
            ScreenManager.changeAnchors(dialogRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            ScreenManager.changePivot(dialogRectTransform, ScreenManager.ReadyPoints.Center);
            dialogRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            permissionRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
        }

        public override void onBackPress() { 
            destroy();
        }

        public void destroy() {
            // permissionRectTransform is this object's own RectTransform, so this also removes the
            // Builder component itself.
            Destroy(permissionRectTransform.gameObject);
         }
    }
}
