/*
 * Shows an invoice dialog built from a JSON object and reports the user's choice through a
 * callback. The caller sets Data (a JObject) and Result before Start runs. Start caches child UI
 * elements by hierarchy path, then build scales and centres the dialog, fills the texts through
 * initInvoice and attaches PayButtonClick to the button. Tapping pay passes the invoice id to
 * Result and back passes null; both then destroy the dialog. The static invoiceBuilder lets the
 * button reach the most recently started instance.
 */
using Newtonsoft.Json.Linq;
using System;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Invoice
{
    public class Builder : Main.Managers.AppcheManager.AppcheBehaviour
    {
        /// <summary>
        /// Set in Start; with more than one dialog alive it points at whichever started last, and
        /// PayButtonClick always calls that one.
        /// </summary>
        public static Builder invoiceBuilder;

        private RectTransform invoiceRectTransform;
        private RectTransform bgRectTransform;
        private RectTransform dialogRectTransform;
        /*Subs*/
        private TextMeshPro priceBoxTextMeshPro;
        /*Setting*/
        private TextMeshPro factorNumTextMeshPro;
        private TextMeshPro statusTextTextMeshPro;
        /*Bill*/
        private TextMeshPro unitPriceTextMeshPro;
        private TextMeshPro totalPriceTextMeshPro;
        private TextMeshPro descTextMeshPro;
        /*Button*/
        private TextMeshPro buttonTextTextMeshPro;
        private RectTransform buttonRectTransform;


        /*Data*/
        /*JObject*/
        public object Data;
        /// <summary>
        /// Invoked once, with the invoice id on pay or null on back, so it must be assigned before
        /// either can happen.
        /// </summary>
        public Action<object> Result;
        private string invoiceId;

        private void Start()
        {
            invoiceBuilder = this;
            invoiceRectTransform = GetComponent<RectTransform>();
            // Find paths must match the prefab hierarchy; a missing child returns null and the
            // GetComponent call on it throws.
            bgRectTransform = invoiceRectTransform.Find("Bg").GetComponent<RectTransform>();
            dialogRectTransform = invoiceRectTransform.Find("Dialog").GetComponent<RectTransform>();
            /*Subs*/
            priceBoxTextMeshPro = dialogRectTransform.Find("Subs/Table/Box/Val").GetComponent<TextMeshPro>();
            /*Setting*/
            factorNumTextMeshPro = dialogRectTransform.Find("Setting/FactorNum/Val").GetComponent<TextMeshPro>();
            statusTextTextMeshPro = dialogRectTransform.Find("Setting/Status/Val").GetComponent<TextMeshPro>();
            /*Bill*/
            unitPriceTextMeshPro = dialogRectTransform.Find("Bill/Single/Val").GetComponent<TextMeshPro>();
            totalPriceTextMeshPro = dialogRectTransform.Find("Bill/Total/Val").GetComponent<TextMeshPro>();
            descTextMeshPro = dialogRectTransform.Find("Bill/Notif/Desc").GetComponent<TextMeshPro>();
            /*Button*/
            buttonTextTextMeshPro = dialogRectTransform.Find("Button/Title").GetComponent<TextMeshPro>();
            buttonRectTransform = dialogRectTransform.Find("Button").GetComponent<RectTransform>();
            build();
        }

        /* Start building unity objects */
        public void build()
        {
            /* Changing bgTouch scale */
            if (Main.Managers.UiManager.ScreenManager.pageScale > 1)
                bgRectTransform.localScale = new Vector3(Main.Managers.UiManager.ScreenManager.pageScale, Main.Managers.UiManager.ScreenManager.pageScale, 1);

            /* Changing panel anchors */
            Main.Managers.UiManager.ScreenManager.changeAnchors(dialogRectTransform, Main.Managers.UiManager.ScreenManager.ReadyPoints.Center, Main.Managers.UiManager.ScreenManager.ReadyPoints.Center);
            Main.Managers.UiManager.ScreenManager.changePivot(dialogRectTransform, Main.Managers.UiManager.ScreenManager.ReadyPoints.Center);
            // The dialog is scaled by pageScale in every case, while the background is only
            // enlarged when pageScale exceeds 1, e.g. 1.5 grows it and 0.8 leaves it at its own
            // scale.
            dialogRectTransform.localScale = new Vector3(Main.Managers.UiManager.ScreenManager.pageScale, Main.Managers.UiManager.ScreenManager.pageScale, 1);


            invoiceRectTransform.sizeDelta = new Vector2(Main.Managers.UiManager.ScreenManager.pageWidth, Main.Managers.UiManager.ScreenManager.pageHeight);

            initInvoice();

            buttonRectTransform.gameObject.AddComponent<PayButtonClick>();
        }

        public void payButtonClick()
        {
            Result.Invoke(invoiceId);
            Destroy(gameObject);
        }

        public void initInvoice()
        {
            JObject invoice = (JObject)Data;
            /*Subs*/
            invoiceId = invoice["id"].Value<string>();
            // The amount is integer-divided by 10 before formatting with thousands separators,
            // e.g. 1234560 becomes 123456 and then "123,456"; a result of zero formats as an empty
            // string because the "#,#" pattern prints no digits for zero. The text is converted
            // here and again when assigned below.
            string price = Main.Managers.AppcheManager.PersianManager.toPersian(String.Format("{0:#,#}", invoice["amount"].Value<int>()/10), true);
            priceBoxTextMeshPro.text = Main.Managers.AppcheManager.PersianManager.toPersian(price);
            /*Setting*/
            factorNumTextMeshPro.text = Main.Managers.AppcheManager.PersianManager.toPersian(invoice["num"].Value<string>());
            statusTextTextMeshPro.text = Main.Managers.AppcheManager.PersianManager.toPersian(invoice["status"].Value<string>());
            /*Bill*/
            unitPriceTextMeshPro.text = Main.Managers.AppcheManager.PersianManager.toPersian(price);
            totalPriceTextMeshPro.text = Main.Managers.AppcheManager.PersianManager.toPersian(price);
            descTextMeshPro.text = Main.Managers.AppcheManager.PersianManager.toPersian(invoice["description"].Value<string>());
            /* payment button text */
            string method = invoice["method"].Value<string>();
            // Any method other than CASH or CREDIT leaves the button title as it is in the prefab.
            if (method.Equals("CASH"))
                buttonTextTextMeshPro.text = Main.Managers.AppcheManager.PersianManager.toPersian("پرداخت نقدی");
            if (method.Equals("CREDIT"))
                buttonTextTextMeshPro.text = Main.Managers.AppcheManager.PersianManager.toPersian("اعمال پرداخت نسیه");
        }

        public override void onBackPress()
        {
            base.onBackPress();
            // Back cancels: the callback gets null instead of an id.
            Result.Invoke(null);
            Destroy(gameObject);
        }
    }

    public class PayButtonClick : Main.Managers.UiManager.TouchBehaviour
    {
        public string link;

        private void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            // Routes through the static instance rather than a reference to the dialog that added
            // this component.
            Builder.invoiceBuilder.payButtonClick();
        }
    }
}
