/*
 * Loads plugin list pages from the server and lays them out as a two-column grid inside a vertical
 * scroller. MoreOnliner sends each request and switches the progress panel between loading and
 * error. ShowItems adds each page below the earlier ones, and the index it sends is the number of
 * items already shown. When the scroller reaches the end, onEndListener asks for the next page,
 * and the visible More placeholder marks a request as pending. For the downloaded category, items
 * come from getAllDownload, which reads each plugin folder's info.publish file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Main.Managers.UiManager;
using Main.Managers.AppcheManager;
using Newtonsoft.Json.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;
using StreamingAsset.Unity.Main.Src.Managers.ServerManager;

namespace ir.mirenor.appche2.MorePlugins {
    public class MoreOnliner {
        public RectTransform progressRectTransform;
        private RectTransform progressLoading;
        private RectTransform progressError;
        private TextMeshPro errorDesc;
        private RectTransform errorCircle;

        public MoreOnliner(RectTransform moreRectTransform) {
            //progress
            progressRectTransform = moreRectTransform.Find("Progress").GetComponent<RectTransform>();
            progressLoading = progressRectTransform.Find("Loading").GetComponent<RectTransform>();
            progressError = progressRectTransform.Find("Error").GetComponent<RectTransform>();
            errorDesc = progressError.Find("Desc").GetComponent<TextMeshPro>();
            errorCircle = progressError.Find("Circle").GetComponent<RectTransform>();
            // The Circle inside the error panel works as a retry button through RefreshClick.
            errorCircle.gameObject.AddComponent<RefreshClick>();
        }

        /// <summary>
        /// Index 0 covers the whole list with the progress panel; later pages show only the More
        /// placeholder that onEndListener turned on. The index counts items, not pages, so after 10
        /// items are shown the next request sends 10.
        /// </summary>
        public void loadMoreData(string categoryId, int index) {
            if(index == 0) {
                Builder.morePluginsBuilder.showProgress();
                showLoading();
            }
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("categoryId", categoryId);
            wwwForm.AddField("index", index);
            ServerManager._instance.requestApiHttp("/Components/MorePlugins/MoreData.php", wwwForm, null, onError, onResult);
        }

        public void showLoading() {
            progressLoading.gameObject.SetActive(true);
            progressError.gameObject.SetActive(false);
        }

        /// <summary>
        /// The scroll content and the More placeholder are both hidden, so a failed later page also
        /// replaces the list with the error panel until RefreshClick reloads from the start.
        /// </summary>
        public void showError(string errorCode, string errorMsg) {
            Builder.morePluginsBuilder.showItems.scrollContent.gameObject.SetActive(false);
            Builder.morePluginsBuilder.showItems.morePlace.gameObject.SetActive(false);
            progressRectTransform.gameObject.SetActive(true);
            progressLoading.gameObject.SetActive(false);
            progressError.gameObject.SetActive(true);
            errorDesc.text = PersianManager.toPersian("خطای " + errorCode + " : " + errorMsg, false);
        }

        public void onError(string errorCode, string errorMsg) {
            showError(errorCode, errorMsg);
        }

        /// <summary>
        /// A reply such as {"status":"success","morePlugins":[...]} is shown; any other status must
        /// carry "error" with "code" and "msg", which go to the error panel.
        /// </summary>
        public void onResult(string result) {
            JObject jObject = JObject.Parse(result);
            if(jObject["status"].Value<string>().Equals("success")) {
                Builder.morePluginsBuilder.showMore();
                Builder.morePluginsBuilder.showItems.show(jObject["morePlugins"].Value<JArray>());
            } else {
                JObject error = jObject["error"].Value<JObject>();
                onError(
                    error["code"].Value<string>(),
                    error["msg"].Value<string>()
                );
            }
        }
    }

    public class RefreshClick : TouchBehaviour {
        void Start() {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint) {
            // The retry starts the list again from its first page, so the pages already shown go.
            Builder.morePluginsBuilder.showItems.clearHome();
            Builder.morePluginsBuilder.moreOnliner.loadMoreData(Builder.morePluginsBuilder.categoryId, 0);
        }
    }

    public class ShowItems {
        private readonly RectTransform scrollView;
        public RectTransform scrollContent;
        public RectTransform morePlace;
        public RectTransform endLoading;
        public RectTransform samplePluginItem;
        private VerticallScroller verticallScroller;
        private bool isDownloaded;
        private BoxCollider2D scrollContentBoxCollider2D;
        /// <summary>
        /// Vertical gap between rows and above the first row, in content units before the page
        /// scale applies.
        /// </summary>
        private float rowGap = 24f;
        /// <summary>
        /// Running height of all rows placed so far; it grows over successive show calls and
        /// returns to zero only in clearHome.
        /// </summary>
        private float contentHeight;
        /// <summary>
        /// Number of items placed so far; it sets each new item's column and row and is sent as the
        /// server index for the next page.
        /// </summary>
        private int count;

        public ShowItems(RectTransform scrollView, bool isDownloaded) {
            this.scrollView = scrollView;
            this.isDownloaded = isDownloaded;
            scrollContent = scrollView.Find("Content").GetComponent<RectTransform>();
            scrollContent.sizeDelta = scrollView.sizeDelta;
            morePlace = scrollView.Find("More").GetComponent<RectTransform>();
            morePlace.gameObject.SetActive(false);
            var morePosition = morePlace.transform.localPosition;
            morePosition = new Vector3(morePosition.x, morePosition.y, -70);
            morePlace.transform.localPosition = morePosition;
            verticallScroller = scrollContent.gameObject.AddComponent<VerticallScroller>();
            verticallScroller.init(scrollView);
            // The template is taken out of the content and hidden, so that clearHome does not
            // destroy it and clones start inactive; Builder.OnDestroy destroys it.
            samplePluginItem = scrollContent.Find("Item").GetComponent<RectTransform>();
            samplePluginItem.SetParent(null);
            samplePluginItem.gameObject.SetActive(false);
            verticallScroller.onEndListener = onEndListener;
        }

        /// <summary>
        /// The More placeholder works as a guard: while it is active, reaching the end again sends
        /// no second request, and show or showError turns it off. Downloaded lists are read whole
        /// and never ask for more.
        /// </summary>
        public void onEndListener() {
            if(!Builder.morePluginsBuilder.isDownloaded && !morePlace.gameObject.active) {
                morePlace.gameObject.SetActive(true);
                Builder.morePluginsBuilder.moreOnliner.loadMoreData(Builder.morePluginsBuilder.categoryId, count);
            }
        }

        /// <summary>
        /// An empty page shows the Empty panel only when nothing has been placed yet; otherwise it
        /// just marks the end of the list and the existing items stay visible.
        /// </summary>
        public void show(JArray moreData) {
            morePlace.gameObject.SetActive(false);
            if(moreData.Count > 0) {
                scrollView.gameObject.SetActive(true);
                Builder.morePluginsBuilder.emptyRectTransform.gameObject.SetActive(false);
            } else {
                if(count == 0) {
                    scrollView.gameObject.SetActive(false);
                    Builder.morePluginsBuilder.emptyRectTransform.gameObject.SetActive(true);
                } else {
                    scrollView.gameObject.SetActive(true);
                    Builder.morePluginsBuilder.emptyRectTransform.gameObject.SetActive(false);
                }
                return;
            }
            for(var i = 0; i < moreData.Count; i++) {
                var pluginItem = getPluginItem(moreData[i].Value<JObject>(), isDownloaded);
                pluginItem.SetParent(scrollContent);
                pluginItem.gameObject.SetActive(true);
                pluginItem.localScale = new Vector3(1, 1, 1);
                // Item positions continue from count, so a page that ends on an odd position is
                // continued in the next column; even positions go to x 370 and odd positions to x
                // 22.
                if((i + count) % 2 == 0) {
                    ScreenManager.changeX(pluginItem, 370);
                } else {
                    ScreenManager.changeX(pluginItem, 22);
                }
                // Row r is position / 2 and y is -((r + 1) * rowGap + r * height); for example,
                // position 5 with a height of 300 is row 2, giving -(3 * 24 + 2 * 300) = -672.
                ScreenManager.changeY(pluginItem, -((((i + count) / 2) + 1) * rowGap + ((i + count) / 2) * pluginItem.sizeDelta.y));
                // Height grows once per row, when its first item is placed; three items from count
                // 0 with a height of 300 add 2 * (24 + 300) = 648.
                if((i + count) % 2 == 0) {
                    contentHeight += rowGap + pluginItem.sizeDelta.y;
                }
            }
            count += moreData.Count;
            // One rowGap is added below the last row on each call, so the example above ends at
            // 672.
            contentHeight += rowGap;
            scrollContent.sizeDelta = new Vector2(scrollContent.sizeDelta.x, contentHeight);
            try {
                // The collider is resized to the content height and offset down by half of it, so
                // it covers the content below its top; a height of 672 gives a y offset of -336.
                // Any exception is written to the console and the layout set above stays.
                scrollContentBoxCollider2D = scrollContent.GetComponent<BoxCollider2D>();
                scrollContentBoxCollider2D.size = new Vector2(scrollContent.sizeDelta.x, contentHeight);
                scrollContentBoxCollider2D.offset = new Vector2(scrollContentBoxCollider2D.offset.x, -contentHeight / 2);
            } catch(Exception e) {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Subfolders of the Plugins folder are read newest-created first. Each info.publish is
        /// parsed from its first "{", so any text before the JSON is skipped. A folder whose file
        /// is missing or fails to parse is logged and left out.
        /// </summary>
        public JArray getAllDownload() {
            JArray downloadedPlugins = new JArray();
            List<DirectoryInfo> directoryInfos = new DirectoryInfo(ResPaths.EXTERNAL_PATH() + "/Plugins")
                .GetDirectories().OrderByDescending((f) => f.CreationTime).ToList();
            for(int i = 0; i < directoryInfos.Count; i++) {
                try {
                    DirectoryInfo directoryInfo = directoryInfos[i];
                    string infoString = FilesManager.readText(directoryInfo.FullName + "/Publish/info.publish");
                    JObject infoJObject = JObject.Parse(infoString.Substring(infoString.IndexOf("{", StringComparison.Ordinal)));
                    //添加真实 本地路径
                    infoJObject["pluginPath"] = directoryInfo.FullName;
                    downloadedPlugins.Add(infoJObject);
                } catch(Exception e) {
                    Console.WriteLine(e);
                }
            }
            return downloadedPlugins;
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so childCount stays the same during the
        /// loop and every child is visited. Resetting count and contentHeight makes the next page
        /// start again at row 0.
        /// </summary>
        public void clearHome() {
            for(var i = 0; i < scrollContent.childCount; i++) {
                GameObject.Destroy(scrollContent.GetChild(i).gameObject);
            }
            count = 0;
            contentHeight = 0;
        }

        /// <summary>
        /// The item's data object is kept by its click handlers, so any key read there, such as
        /// "package" or "pluginPath", must be present in it.
        /// </summary>
        public RectTransform getPluginItem(JObject pluginItemData, bool isDownloaded) {
            RectTransform pluginItem = GameObject.Instantiate(samplePluginItem);
            SpriteRenderer picSpriteRenderer = pluginItem.Find("Pic").GetComponent<SpriteRenderer>();
            TextMeshPro titleTextMeshPro = pluginItem.Find("Title").GetComponent<TextMeshPro>();
            TextMeshPro priceCountTextMeshPro = pluginItem.Find("PriceCount").GetComponent<TextMeshPro>();
            TextMeshPro priceTypeTextMeshPro = pluginItem.Find("PriceType").GetComponent<TextMeshPro>();
            titleTextMeshPro.text = PersianManager.toPersian(pluginItemData["title"].Value<string>(), true);
            int priceCount = pluginItemData["price"].Value<int>();
            string priceCountString = null;
            // A price of 0 shows the Persian word for free at font size 210 with no currency
            // label; other prices use thousands grouping, so 25000 becomes 25,000 under a culture
            // that uses commas.
            if(priceCount == 0) {
                priceCountString = PersianManager.toPersian("رایگان", false);
                priceCountTextMeshPro.fontSize = 210;
            } else {
                priceCountString = PersianManager.toPersian(String.Format("{0:#,#}", priceCount), true);
            }
            priceCountTextMeshPro.text = priceCountString;
            string priceTypeString = null;
            int rightMargin = 8;
            if(priceCount == 0) {
                priceTypeString = string.Empty;
                rightMargin = 0;
            } else {
                priceTypeString = PersianManager.toPersian("تومان", false);
            }
            priceTypeTextMeshPro.text = priceTypeString;
            // For downloaded plugins, the placeholder is removed and Thumb.png is read from the
            // plugin folder as a sprite with a top-left pivot at 1 pixel per unit. Online
            // thumbnails are requested by URL, and ServerSpriteLoader fills the sprite when the
            // file arrives.
            if(isDownloaded) {
                UnityEngine.Object.Destroy(pluginItem.Find("PlaceHolder").gameObject);
                var thumbImage = FilesManager.readImage(pluginItemData["pluginPath"].Value<string>() + "/Publish/Thumb.png");
                Sprite thumbSprite = Sprite.Create(thumbImage,
                    new Rect(new Vector2(0, 0), new Vector2(thumbImage.width, thumbImage.height)), new Vector2(0, 1), 1f);
                picSpriteRenderer.sprite = thumbSprite;
            } else {
                ServerSpriteLoader serverSpriteLoader = new ServerSpriteLoader(pluginItem, picSpriteRenderer);
                ServerManager._instance.requestFileHttp(pluginItemData["thumb"].Value<string>(), null,
                    serverSpriteLoader.onSlideShowLoadImageError, serverSpriteLoader.onSlideShowLoadImageResult, null);
            }
            PluginItemClick pluginItemClick = pluginItem.gameObject.AddComponent<PluginItemClick>();
            pluginItemClick.pluginDownloadJObject = pluginItemData;
            pluginItemClick.isDownloaded = isDownloaded;
            // Only downloaded items get the long press that deletes them; every item gets the
            // click handler.
            if(isDownloaded) {
                DownloadItemLongClick downloadItemLongClick = pluginItem.gameObject.AddComponent<DownloadItemLongClick>();
                downloadItemLongClick.pluginDownloadJObject = pluginItemData;
            }
            return pluginItem;
        }
    }
}
