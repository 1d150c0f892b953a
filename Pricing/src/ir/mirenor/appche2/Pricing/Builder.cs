/*
 * Runs a modal pricing dialog. Start caches the dialog's child transforms by path, attaches click
 * components to the Cancel, Cash and Credit buttons, then calls build to scale and center the
 * dialog and show the price. The caller supplies the amount through Data and a callback through
 * Result. Cancel, pay and back press each send "CANCEL", "CASH" or "CREDIT" to Result and then
 * destroy the dialog. The click components reach the dialog through the static pricingBuilder.
 */
using UnityEngine;
using Main.Managers.UiManager;
using Main.Managers.AppcheManager;
using System;
using TMPro;

namespace ir.mirenor.appche2.Pricing
{
    public class Builder : AppcheBehaviour
    {
        //Instance To Object
        public static Builder pricingBuilder;
        private RectTransform pricingRectTransform;
        private RectTransform bgRectTransform;
        private RectTransform dialogRectTransform;
        private RectTransform priceRectTransform;
        private TextMeshPro priceValTextMeshPro;
        private RectTransform tikRectTransform;
        private RectTransform cashButtonRectTransform;
        private RectTransform creditButtonRectTransform;
        private RectTransform cancelRectTransform;
        
        //PassedParameters
        public object Data;
        /// <summary>
        /// Must be assigned before any button or back press, because it is invoked without a null
        /// check.
        /// </summary>
        public Action<object> Result;


        void Start()
        {
            pricingBuilder = this;
            pricingRectTransform = GetComponent<RectTransform>();
            bgRectTransform = pricingRectTransform.Find("Hover").GetComponent<RectTransform>();
            dialogRectTransform = pricingRectTransform.Find("Dialog").GetComponent<RectTransform>();
            priceRectTransform = dialogRectTransform.Find("Body/List/Designer/Price").GetComponent<RectTransform>();
            priceValTextMeshPro = priceRectTransform.Find("Val").GetComponent<TextMeshPro>();
            tikRectTransform = dialogRectTransform.Find("Body/List/Designer/Tik").GetComponent<RectTransform>();
            cashButtonRectTransform = dialogRectTransform.Find("Footer/Cash").GetComponent<RectTransform>();
            creditButtonRectTransform = dialogRectTransform.Find("Footer/Credit").GetComponent<RectTransform>() ;
            cancelRectTransform = dialogRectTransform.Find("Footer/Cancel").GetComponent<RectTransform>() ;

            // The two PayClick components differ only in the method string they later pass to
            // payClick.
            cancelRectTransform.gameObject.AddComponent<CancelClick>();
            cashButtonRectTransform.gameObject.AddComponent<PayClick>().method = "CASH";
            creditButtonRectTransform.gameObject.AddComponent<PayClick>().method = "CREDIT";

            build();
        }

        public void build()
        {
            // The background is only enlarged and never shrunk. The dialog below takes pageScale
            // even when it is under 1.
            if (ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }

            ScreenManager.changeAnchors(
               dialogRectTransform,
               ScreenManager.ReadyPoints.Center,
               ScreenManager.ReadyPoints.Center
           );

            ScreenManager.changePivot(
                dialogRectTransform,
                ScreenManager.ReadyPoints.Center
            );

            dialogRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);

            pricingRectTransform.sizeDelta =
                new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);


            // Integer division truncates. For example, Data 1234567 gives price 123456, which
            // "{0:#,#}" formats with the culture's group separator as "123,456" before Persian
            // conversion. A price of 0 (Data from 0 to 9) formats as an empty string.
            int data = (int)Data;
            int price = data / 10;
            string priceStr = string.Format("{0:#,#}", price);
            string priceVal = PersianManager.toPersian(priceStr, true);

            priceValTextMeshPro.text = priceVal + string.Empty;

        }

        public void cancelClick()
        {
            // Result runs before Destroy. Unity defers Destroy to the end of the frame, so the
            // callback still sees a live object.
            Result("CANCEL");
            Destroy(gameObject);
        }

        public void payClick(string method)
        {
            Result(method);
            Destroy(gameObject);
        }

        public override void onBackPress(){
            // Base handling runs first, then back press reports CANCEL the same way the cancel
            // button does.
            base.onBackPress();
            Result("CANCEL");
            Destroy(gameObject);
        }

    }

    //The Cancel Click Event For Stop
    public class CancelClick : TouchBehaviour
    {
        void Start()
        {
            // Click mode is set before base.Start so that base setup sees it.
            touchMode = TouchMode.Click;
            base.Start();
        }

        /// <summary>
        /// The touch point is ignored. Any release cancels whichever dialog pricingBuilder holds.
        /// </summary>
        public override void onTouchUp(Vector2 touchPoint)
        {
            Builder.pricingBuilder.cancelClick();
        }
    }

    public class PayClick : TouchBehaviour
    {
        /// <summary>
        /// Assigned by Builder.Start right after AddComponent, before this component's own Start
        /// runs.
        /// </summary>
        public string method;
        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        /// <summary>
        /// Sends the stored method string, so a button whose method was never assigned would report
        /// null.
        /// </summary>
        public override void onTouchUp(Vector2 touchPoint)
        {
            Builder.pricingBuilder.payClick(method);
        }
    }
}
