/*
 * Sets up the home screen and switches it between its item list and its progress panel. Init must
 * run first. It stores this instance in the static homeBuilder, which HomeOnliner and the click
 * handlers use to reach the screen. It then builds ShowItems and HomeOnliner from the Bg, Scroll
 * and Progress children, starts the data request, and applies screen scaling through response.
 * HomeOnliner calls showProgress while loading and showHome once the data arrives.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ir.mirenor.appche2.Home;

namespace ir.mirenor.appche2.Home
{
    [ExecuteInEditMode]
    public class Builder : MonoBehaviour
    {
        public static Builder homeBuilder;
        private RectTransform homeparentRectTransform;
        private RectTransform homeRectTransform;
        private RectTransform bgRectTransform;
        private RectTransform scrollRectTransform;
        private JObject homeJObject;
        public ShowItems showItems;
        public HomeOnliner homeOnliner;

        public void Init()
        {
            // This is set before HomeOnliner is created because loadHomeData, called below,
            // reaches showProgress through this static.
            homeBuilder = this;
            homeparentRectTransform = (RectTransform)transform.parent;
            homeRectTransform = GetComponent<RectTransform>();
            bgRectTransform = transform.Find("Bg").GetComponent<RectTransform>();
            scrollRectTransform = transform.Find("Scroll").GetComponent<RectTransform>();
            showItems = new ShowItems(scrollRectTransform);
            homeOnliner = new HomeOnliner(homeRectTransform);

            homeOnliner.loadHomeData();

            response();
        }

        public void showHome()
        {
            showItems.scrollView.gameObject.SetActive(true);
            homeOnliner.progressRectTransform.gameObject.SetActive(false);
            // The content warning page appears once per install, because the key is written right
            // after it is shown and later calls skip it.
            if (!PlayerPrefs.HasKey("ContentWarning"))
            {
                PagesManager.showRootPage("ir.mirenor.appche2.ContentWarning");
                PlayerPrefs.SetInt("ContentWarning", 1);
                PlayerPrefs.Save();
            }
        }

        public void showProgress()
        {
            showItems.scrollView.gameObject.SetActive(false);
            homeOnliner.progressRectTransform.gameObject.SetActive(true);
        }

        public void response()
        {
            // The background only grows, so a scale at or below 1 leaves it as it is. The scroll
            // content and progress panel below take any scale, for example 0.8.
            if (Main.Managers.UiManager.ScreenManager.pageScale > 1)
                bgRectTransform.localScale = new Vector3(Main.Managers.UiManager.ScreenManager.pageScale, Main.Managers.UiManager.ScreenManager.pageScale, 1);

            showItems.scrollContent.localScale = new Vector3(Main.Managers.UiManager.ScreenManager.pageScale, Main.Managers.UiManager.ScreenManager.pageScale, 1);

            ScreenManager.changeAnchors(homeOnliner.progressRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            ScreenManager.changePivot(homeOnliner.progressRectTransform, ScreenManager.ReadyPoints.Center);
            homeOnliner.progressRectTransform.localScale = new Vector3(Main.Managers.UiManager.ScreenManager.pageScale, Main.Managers.UiManager.ScreenManager.pageScale, 1);

            // Home takes its parent's size and the scroll takes home's size, by copying sizeDelta
            // rather than through anchors.
            homeRectTransform.sizeDelta = homeparentRectTransform.sizeDelta;
            scrollRectTransform.sizeDelta = homeRectTransform.sizeDelta;


        }

        void OnDestroy()
        {
            Destroy(showItems.samplePluginItem.gameObject);
            Destroy(showItems.sampleSlideShow.gameObject);
            Destroy(showItems.sampleSlideShowItem.gameObject);
            Destroy(showItems.samplePluginRow.gameObject);
            Destroy(showItems.indicHandler.sampleActiveIndic.gameObject);
            Destroy(showItems.indicHandler.sampleDeactiveIndic.gameObject);
        }

    }
}
