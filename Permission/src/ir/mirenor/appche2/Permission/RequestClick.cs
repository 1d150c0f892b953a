/*
 * Handles the dialog's Confirm button as a click. Releasing a touch asks AndroidManager for write
 * permission and passes onPermissionResult as the callback. When permission is granted, every page
 * is hidden and the Menu root page is shown.
 */
using Main.Managers.AppcheManager;
using Main.Managers.PlatformManager;
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Permission {
    public class RequestClick : TouchBehaviour {
        private void Start() {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint) {
            AndroidManager.requestWritePermission(onPermissionResult);
        }

        /// <summary>
        /// A denied request does nothing, so the dialog stays open and can be confirmed again.
        /// </summary>
        public void onPermissionResult(bool result) {
            if (result) {
                PagesManager.hideAll();
                PagesManager.showRootPage("ir.mirenor.appche2.Menu");
            }
        }
    }
}
