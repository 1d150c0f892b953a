/*
 * Runs a subscription purchase as a chain of server requests and pages. It fetches the price,
 * shows pricing, optionally shows a credit guide, creates an invoice and shows it, then pays. A
 * cash payment opens a link and checks the payment when the app resumes, and it ends on a
 * guarantee page. Each server callback parses a JSON reply and, if status is not "success", passes
 * the error's code and message to onError, which shows an error page. The method and invoiceId
 * fields carry the user's choices between steps, and Result receives false on cancellation or true
 * after the guarantee page.
 */
using System;
using System.Collections.Generic;
using Main.Managers.AppcheManager;
using Main.Managers.PlatformManager;
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using static Main.Managers.UiManager.ScreenManager;
using static Main.Managers.AppcheManager.PersianManager;
using static StreamingAsset.Unity.Main.Src.Managers.ServerManager.ServerManager;

namespace ir.mirenor.appche2.SubscribeProcess
{
    public class Builder : MonoBehaviour
    {
        /// <summary>
        /// Points at the most recently started instance, since each Start overwrites it.
        /// </summary>
        public static Builder subscribeProcessBuilder;

        private RectTransform subscribeProcessRectTransform;
        private RectTransform bgRectTransform;

        private RectTransform progressRectTransform;
        private TextMeshPro titleTextMeshPro;

        public object Data;
        /// <summary>
        /// Receives a boxed bool, and it must be assigned before any cancel or completion path
        /// runs, or invoking it throws a NullReferenceException.
        /// </summary>
        public Action<object> Result;

        /// <summary>
        /// Holds the payment action chosen on the pricing page, which onPurchaseResult later
        /// compares against "CREDIT" and "CASH".
        /// </summary>
        private string method;
        private string invoiceId;

        void Start()
        {
            subscribeProcessBuilder = this;

            // The children named "Bg", "Progress" and "Title" must exist directly under this
            // object, because build and Update use them.
            subscribeProcessRectTransform = GetComponent<RectTransform>();
            bgRectTransform = subscribeProcessRectTransform.Find("Bg").GetComponent<RectTransform>();

            progressRectTransform = subscribeProcessRectTransform.Find("Progress").GetComponent<RectTransform>();
            titleTextMeshPro = subscribeProcessRectTransform.Find("Title").GetComponent<TextMeshPro>();

            build();
        }

        public void build()
        {
            // The background is only enlarged, so a pageScale of 1 or below leaves its scale
            // untouched.
            if (pageScale > 1.0f)
                bgRectTransform.localScale = new Vector3(pageScale, pageScale, 1f);

            // The spinner is anchored and pivoted at the bottom-left, so scaling it by pageScale
            // keeps that corner fixed.
            changeAnchors(progressRectTransform, ReadyPoints.BottomLeft, ReadyPoints.BottomLeft);
            changePivot(progressRectTransform, ReadyPoints.BottomLeft);
            progressRectTransform.localScale = new Vector3(pageScale, pageScale, 1f);

            subscribeProcessRectTransform.sizeDelta = new Vector2(pageWidth, pageHeight);

            prepareShop();
        }

        public void prepareShop()
        {
            titleTextMeshPro.text = toPersian("دریافت طرح های اشتراکی ...", false);

            WWWForm form = new WWWForm();
            // onError and onShopResult are passed as the error and result callbacks, so the flow
            // continues from whichever one the request calls.
            _instance.requestApiHttp("/Main/Managers/UserManager/SubscribePrice.php", form, null, onError, onShopResult);
        }

        public void onError(string errorCode, string errorMsg)
        {
            List<string> output = new List<string>();
            // The error page receives a two-item list, the message followed by the code line, and
            // returns its choice to onErrorCancel.
            output.Add(errorMsg);
            output.Add("کد خطا : " + errorCode);

            PagesManager.showRootPage("ir.mirenor.appche2.Error", output, onErrorCancel);
        }

        public void onShopResult(string result)
        {
            // A successful reply carries an integer "price", and a failed one carries an "error"
            // object with "code" and "msg".
            JObject o = JObject.Parse(result);
            string status = o["status"].Value<string>();

            if (status.Equals("success"))
            {
                int price = o["price"].Value<int>();
                PagesManager.showRootPage("ir.mirenor.appche2.Pricing", price, onPriceResult);
            }
            else
            {
                JObject error = o["error"].Value<JObject>();
                onError(error["code"].Value<string>(), error["msg"].Value<string>());
            }
        }

        public void onPriceResult(object result)
        {
            // The pricing page returns a string, either "CANCEL" or the chosen payment method.
            string typeAction = (string)result;

            if (typeAction.Equals("CANCEL"))
            {
                // Destroy only takes effect at the end of the frame, so Result still runs on this
                // live component afterwards.
                GameObject.Destroy(gameObject);
                Result((bool)false);
                return;
            }

            method = typeAction;

            // The credit guide appears only while the "CreditGuide" preference key is absent, which
            // it is until the guide is confirmed; its result is ignored and credit is used after it.
            if (typeAction.Equals("CREDIT") && !PlayerPrefs.HasKey("CreditGuide"))
            {
                PagesManager.showRootPage("ir.mirenor.appche2.CreditGuide", null, onCreditResult);
                return;
            }

            prepareInvoice(typeAction);
        }

        public void onCreditResult(object result)
        {
            // The key is saved here so that onPriceResult skips the guide on later credit
            // purchases.
            PlayerPrefs.SetInt("CreditGuide", 1);
            PlayerPrefs.Save();
            prepareInvoice("CREDIT");
        }

        public void prepareInvoice(string action)
        {
            titleTextMeshPro.text = toPersian("ثبت صورت حساب ...", false);

            WWWForm form = new WWWForm();
            form.AddField("method", action);

            _instance.requestApiHttp("/Main/Managers/PaymentManager/NewInvoice.php", form, null, onError, onInvoiceResult);
        }

        public void onInvoiceResult(string result)
        {
            JObject o = JObject.Parse(result);
            string status = o["status"].Value<string>();

            if (status.Equals("success"))
            {
                JObject invoice = o["invoice"].Value<JObject>();
                PagesManager.showRootPage("ir.mirenor.appche2.Invoice", invoice, onPayResult);
            }
            else
            {
                JObject error = o["error"].Value<JObject>();
                onError(error["code"].Value<string>(), error["msg"].Value<string>());
            }
        }

        public void onPayResult(object result)
        {
            // The invoice page returns the invoice id as a string, and null means the user backed
            // out.
            invoiceId = (string)result;

            if (invoiceId == null)
            {
                GameObject.Destroy(gameObject);
                Result((bool)false);
                return;
            }

            titleTextMeshPro.text = toPersian("پرداخت صورت حساب ...", false);

            WWWForm form = new WWWForm();
            form.AddField("invoiceId", invoiceId);

            _instance.requestApiHttp("/Main/Managers/PaymentManager/PayInvoice.php", form, null, onError, onPurchaseResult);
        }

        public void onPurchaseResult(string result)
        {
            JObject o = JObject.Parse(result);
            string status = o["status"].Value<string>();

            if (status.Equals("success"))
            {
                if (method == "CREDIT")
                {
                    PagesManager.showRootPage("ir.mirenor.appche2.Guarantee", null, onGuaranteeResult);
                }

                if (method == "CASH")
                {
                    // The resume callback is registered before the link opens, so returning from
                    // the payment page triggers the payment check; OnDestroy clears it again.
                    AndroidManager.requestOnResume(onResume);
                    AndroidManager.openLink(o["link"].Value<string>());
                }
            }
            else
            {
                JObject error = o["error"].Value<JObject>();
                onError(error["code"].Value<string>(), error["msg"].Value<string>());
            }
        }

        public void onResume()
        {
            titleTextMeshPro.text = toPersian("بررسی خرید ...", false);

            WWWForm form = new WWWForm();
            form.AddField("invoiceId", invoiceId);
            _instance.requestApiHttp("/Main/Managers/PaymentManager/CheckPayment.php", form, null, onError, onCheckResult);
        }

        public void onCheckResult(string result)
        {
            JObject o = JObject.Parse(result);
            string status = o["status"].Value<string>();

            if (status.Equals("success"))
            {
                PagesManager.showRootPage("ir.mirenor.appche2.Guarantee", null, onGuaranteeResult);
            }
            else
            {
                JObject error = o["error"].Value<JObject>();
                onError(error["code"].Value<string>(), error["msg"].Value<string>());
            }
        }

        public void onGuaranteeResult(object result)
        {
            // Success is reported before the object is destroyed, matching the cancel paths, which
            // also call Result in the same frame.
            Result((bool)true);
            GameObject.Destroy(gameObject);
        }

        public void onErrorCancel(object result)
        {
            string typeAction = (string)result;

            // Any result other than "CANCEL" leaves the builder alive and reports nothing.
            if (typeAction.Equals("CANCEL"))
            {
                GameObject.Destroy(gameObject);
                Result((bool)false);
            }
        }

        private void OnDestroy()
        {
            // Clears the resume callback so that a later app resume does not call into a destroyed
            // builder.
            AndroidManager.requestOnResume(null);
        }

        void Update()
        {
            // Rotates the spinner about its z axis at 500 degrees per second, and scaling by
            // deltaTime keeps that speed independent of frame rate.
            progressRectTransform.transform.Rotate(Vector3.forward, 500f * Time.deltaTime);
        }
    }
}
