/*
 * Handles clicks on the log dialog's Cancel button by closing the dialog through
 * Builder.logBuilder.
 */
using UnityEngine;

namespace ir.mirenor.appche2.Log {
    public class CancelClick : Main.Managers.UiManager.TouchBehaviour {

        void Start() {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint) {
            Builder.logBuilder.destroy();
        }
    }
}
