/*
 * Lays out a confirmation dialog to fit the screen and closes it when Confirm is tapped. Start
 * stores the instance in a static field, finds the Bg and Dialog children, and attaches
 * ConfirmClick, whose touch-up handler reaches the dialog through that field.
 */
using Main.Managers.UiManager;
using System;
using UnityEngine;

namespace ir.mirenor.appche2.Guarantee
{
    /// <summary>
    /// Shown by SubscribeProcess after a payment is confirmed; Confirm reports to Result and closes.
    /// </summary>
    public class Builder : MonoBehaviour
    {
        public static Builder guaranteeBuilder;

        private RectTransform guaranteeRectTransform;

        private RectTransform bgRectTransform;

        private RectTransform dialogRectTransform;

        public Action<object> Result;

        private void Start()
        {
            // Set before ConfirmClick is attached, since the handler finds the dialog only through
            // this field; the most recently started dialog receives every confirm.
            guaranteeBuilder = this;
            guaranteeRectTransform = GetComponent<RectTransform>();
            bgRectTransform = guaranteeRectTransform.Find("Bg").GetComponent<RectTransform>();
            dialogRectTransform = guaranteeRectTransform.Find("Dialog").GetComponent<RectTransform>();
            dialogRectTransform.Find("Footer/Confirm").gameObject.AddComponent<ConfirmClick>();

            build();
        }

        public void build()
        {
            // The background only grows: at pageScale 1.5 it is drawn 1.5 times larger, while at
            // 0.8 it keeps its authored size.
            if (ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }

            ScreenManager.changeAnchors(dialogRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            ScreenManager.changePivot(dialogRectTransform, ScreenManager.ReadyPoints.Center);
            dialogRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            guaranteeRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
        }

        public void onConfirmClick()
        {
            // Result must be assigned before a tap, since it is called without a null check; it
            // always receives null.
            Result(null);
            Destroy(gameObject);
        }
    }

    public class ConfirmClick : TouchBehaviour
    {
        private void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            Builder.guaranteeBuilder.onConfirmClick();
        }
    }
}
