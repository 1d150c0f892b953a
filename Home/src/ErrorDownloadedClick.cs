/*
 * Tapping the Downloaded element on the error panel opens the MorePlugins page with a row object
 * whose categoryId is DOWNLOAD. MoreClick opens this same page for a server row.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Home
{
    public class ErrorDownloadedClick : TouchBehaviour
    {
        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }
        public override void onTouchUp(Vector2 touchPoint)
        {
            Newtonsoft.Json.Linq.JObject rowJObject = new Newtonsoft.Json.Linq.JObject();
            rowJObject["title"] = "قالب‌های دانلود شده";
            rowJObject["categoryId"] = "DOWNLOAD";
            PagesManager.showRootPage("ir.mirenor.appche2.MorePlugins", rowJObject);
        }
    }
}
