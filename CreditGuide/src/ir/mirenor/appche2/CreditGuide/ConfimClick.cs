/*
 * Handles the confirm button: it sets click mode and forwards each touch-up to the dialog stored
 * in Builder.creditGuideBuilder.
 */
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.CreditGuide
{
    public class ConfimClick : TouchBehaviour
    {
        private void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            Builder.creditGuideBuilder.onConfirmClick();
        }
    }
}
