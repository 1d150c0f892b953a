/*
 * Builds a page that lists plugins for one category. Start caches the page's child transforms and
 * reads "categoryId" and "title" from Data. It then calls build, which sizes and scales the layout
 * to ScreenManager's page dimensions. For the "DOWNLOAD" category, build shows the plugins found
 * on disk; for any other category it asks MoreOnliner for the first page from the server. The
 * static morePluginsBuilder is how the click handlers and helper classes reach the page. OnDestroy
 * reports through Result whether anything was downloaded or deleted.
 */
using System;
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.MorePlugins {
    public class Builder : AppcheBehaviour {
        /// <summary>
        /// Set in Start to the most recently started Builder; CancelClick and the classes in the
        /// other files use only this field, so they act on whichever page started last.
        /// </summary>
        public static Builder morePluginsBuilder;
        private RectTransform moreRectTransform;
        private RectTransform scrollRectTransform;
        private RectTransform headerRectTransform;
        private RectTransform headerBgRectTransform;
        private RectTransform headerShadowRectTransform;
        private RectTransform bgRectTransform;
        private TextMeshPro titleTextMeshPro;
        private RectTransform returnRectTransform;
        internal RectTransform emptyRectTransform;
        /// <summary>
        /// Must be set before Start runs; it is cast to JObject and must hold "categoryId" and
        /// "title".
        /// </summary>
        public object Data;
        /// <summary>
        /// Called at most once, from OnDestroy, with a bool that is true when a plugin was
        /// downloaded or deleted while the page was open.
        /// </summary>
        public Action<object> Result;
        private JObject inputData;
        public MoreOnliner moreOnliner;
        public ShowItems showItems;
        public string categoryId;
        /// <summary>
        /// True when categoryId is "DOWNLOAD"; the list then comes from the plugins folder on disk
        /// and is not paged from the server.
        /// </summary>
        public bool isDownloaded;
        public bool isDeleteDownloaded;
        public bool hasDownload;

        void Start() {
            isDeleteDownloaded = false;
            // Assigned before build runs, because build and the ShowItems callbacks reach this
            // page through the static field.
            morePluginsBuilder = this;
            moreRectTransform = GetComponent<RectTransform>();
            bgRectTransform = moreRectTransform.Find("Bg").GetComponent<RectTransform>();
            scrollRectTransform = moreRectTransform.Find("Scroll").GetComponent<RectTransform>();
            headerRectTransform = moreRectTransform.Find("Header").GetComponent<RectTransform>();
            headerBgRectTransform = headerRectTransform.Find("BgPlace").GetComponent<RectTransform>();
            headerShadowRectTransform = headerRectTransform.Find("Shadow").GetComponent<RectTransform>();
            titleTextMeshPro = headerRectTransform.Find("Title").GetComponent<TextMeshPro>();
            returnRectTransform = headerRectTransform.Find("Return").GetComponent<RectTransform>();
            emptyRectTransform = moreRectTransform.Find("Empty").GetComponent<RectTransform>();
            // Only the header's z changes, to -70, which is the same depth ShowItems gives the
            // More placeholder.
            var headerPosition = headerRectTransform.transform.localPosition;
            headerPosition = new Vector3(headerPosition.x, headerPosition.y, -70);
            headerRectTransform.transform.localPosition = headerPosition;
            moreOnliner = new MoreOnliner(moreRectTransform);
            inputData = (JObject) Data;
            categoryId = inputData["categoryId"].Value<string>();
            isDownloaded = categoryId.Equals("DOWNLOAD");
            // ShowItems detaches the item template and adds the scroller, so it must exist before
            // build lays out and fills the list.
            showItems = new ShowItems(scrollRectTransform, isDownloaded);
            build();
        }

        /// <summary>
        /// Leaves the Empty panel as it is; ShowItems.show decides whether that panel is visible.
        /// </summary>
        public void showMore() {
            showItems.scrollContent.gameObject.SetActive(true);
            moreOnliner.progressRectTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the Empty panel as well, so only the progress panel shows while the first page
        /// loads.
        /// </summary>
        public void showProgress() {
            emptyRectTransform.gameObject.SetActive(false);
            showItems.scrollContent.gameObject.SetActive(false);
            moreOnliner.progressRectTransform.gameObject.SetActive(true);
        }

        public void build() {
            // The backgrounds are enlarged only when pageScale is above 1 and never shrunk, while
            // the scroll content is scaled by pageScale at any value.
            if(ScreenManager.pageScale > 1) {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
                headerShadowRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }
            ScreenManager.changeAnchors(
                titleTextMeshPro.gameObject.GetComponent<RectTransform>(),
                ScreenManager.ReadyPoints.Center,
                ScreenManager.ReadyPoints.Center
            );
            //header
            if(ScreenManager.pageScale > 1) {
                // The pivot is moved to top-left first, so that scaling grows the header
                // background from that corner.
                ScreenManager.changePivot(headerBgRectTransform, ScreenManager.ReadyPoints.TopLeft);
                headerBgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }
            headerRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, headerRectTransform.sizeDelta.y);
            //scroll
            showItems.scrollContent.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            //progress
            ScreenManager.changeAnchors(
                moreOnliner.progressRectTransform,
                ScreenManager.ReadyPoints.BottomLeft,
                ScreenManager.ReadyPoints.BottomLeft
            );
            // The progress and Empty panels are anchored and pivoted bottom-left before scaling,
            // so each grows from its bottom-left corner.
            ScreenManager.changePivot(moreOnliner.progressRectTransform, ScreenManager.ReadyPoints.BottomLeft);
            moreOnliner.progressRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            ScreenManager.changeAnchors(
                emptyRectTransform,
                ScreenManager.ReadyPoints.BottomLeft,
                ScreenManager.ReadyPoints.BottomLeft
            );
            ScreenManager.changePivot(emptyRectTransform, ScreenManager.ReadyPoints.BottomLeft);
            emptyRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            // The scroll view fills the page below the header; for example, a page height of 1920
            // with a 200 high header gives a scroll height of 1720.
            scrollRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight - headerRectTransform.sizeDelta.y);
            moreRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
            titleTextMeshPro.text = PersianManager.toPersian(inputData["title"].Value<string>(), true);
            // build adds a new CancelClick on every call, so it is called once, from Start.
            returnRectTransform.gameObject.AddComponent<CancelClick>();
            if(isDownloaded) {
                morePluginsBuilder.showMore();
                morePluginsBuilder.showItems.show(showItems.getAllDownload());
            } else {
                // Index 0 is the first page; loadMoreData then shows the full progress overlay.
                moreOnliner.loadMoreData(categoryId, 0);
            }
        }

        public override void onBackPress() {
            finish();
        }

        public void finish() {
            GameObject.Destroy(gameObject);
        }

        /// <summary>
        /// Result receives true if any plugin was deleted or downloaded during the page's life.
        /// </summary>
        void OnDestroy() {
            if(Result != null) {
                Result(isDeleteDownloaded || hasDownload);
            }
            // The template was detached from the page by ShowItems, so it is not destroyed along
            // with the page and has to be destroyed here.
            GameObject.Destroy(showItems.samplePluginItem.gameObject);
        }
    }

    /// <summary>
    /// The Return button's handler; a click closes the page through the static field, just as
    /// onBackPress does.
    /// </summary>
    public class CancelClick : TouchBehaviour {
        void Start() {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint) {
            Builder.morePluginsBuilder.finish();
        }
    }
}
