/*
 * Requests the home data from the server and drives the progress panel shown while it loads or
 * fails. loadHomeData hides the list through Builder.homeBuilder, shows the loading view and posts
 * an empty form. ServerManager then calls back onError or onResult. A success status hands the
 * home object to ShowItems, and anything else shows the error view. In that view, the Circle
 * retries the request and the Downloaded element opens the downloaded plugins.
 */
using Main.Managers.AppcheManager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using StreamingAsset.Unity.Main.Src.Managers.ServerManager;
using UnityEngine;
using UnityEngine.Networking;

namespace ir.mirenor.appche2.Home
{
    public class HomeOnliner
    {
        public RectTransform progressRectTransform;
        private RectTransform progressLoading;
        private RectTransform progressError;
        private TextMeshPro errorDesc;
        private RectTransform errorCircle;
        private RectTransform downloadedDesc;

        /// <summary>
        /// Progress must be a direct child of the home root.
        /// </summary>
        public HomeOnliner(RectTransform homeRectTransform)
        {

            // If a child is missing, Find returns null and the chained GetComponent call throws
            // here.
            progressRectTransform = homeRectTransform.Find("Progress").GetComponent<RectTransform>();
            progressLoading = progressRectTransform.Find("Loading").GetComponent<RectTransform>();
            progressError = progressRectTransform.Find("Error").GetComponent<RectTransform>();
            errorDesc = progressError.Find("Desc").GetComponent<TextMeshPro>();
            downloadedDesc = progressError.Find("Downloaded").GetComponent<RectTransform>();
            errorCircle = progressError.Find("Circle").GetComponent<RectTransform>();
            errorCircle.gameObject.AddComponent<RefreshClick>();
            downloadedDesc.gameObject.AddComponent<ErrorDownloadedClick>();
        }

        public void loadHomeData()
        {
            // This relies on Builder.Init having already set homeBuilder and created showItems.
            Builder.homeBuilder.showProgress();
            showLoading();
            WWWForm form = new WWWForm();
            ServerManager._instance.requestApiHttp("/Components/Home/HomeData.php", form, null, onError, onResult);

        }

        public void showLoading()
        {
            progressLoading.gameObject.SetActive(true);
            progressError.gameObject.SetActive(false);
        }

        public void showError(string errorCode, string errorMsg)
        {
            progressLoading.gameObject.SetActive(false);
            progressError.gameObject.SetActive(true);
            errorDesc.text = PersianManager.toPersian("خطای " + errorCode + " : " + errorMsg, false);
        }


        public void onError(string errorCode, string errorMsg)
        {
            showError(errorCode, errorMsg);
        }

        public void onResult(string result)
        {
            JObject resultJObject = JObject.Parse(result);

            // The response must contain status, plus home on success or an error object with code
            // and msg otherwise. A missing key makes the lookup null and the call on it throws.
            if (resultJObject["status"].Value<string>().Equals("success"))
            {
                // showHome runs first, so the list is visible and the progress panel hidden before
                // the items are filled.
                Builder.homeBuilder.showHome();
                Builder.homeBuilder.showItems.show(resultJObject["home"].Value<JObject>());
            }
            else
            {
                JObject errorJObject = resultJObject["error"].Value<JObject>();
                onError(errorJObject["code"].Value<string>(), errorJObject["msg"].Value<string>());
            }
        }

    }
}
