/*
 * Handles the dialog's Cancel button as a click; releasing a touch on it quits the whole
 * application rather than just closing the dialog.
 */
using Main.Managers.PlatformManager;
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Permission {
    public class CancelClick : TouchBehaviour {
        private void Start() {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint) {
            UnityEngine.Application.Quit();
        }
    }
}
