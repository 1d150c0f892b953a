/*
 * Shows a dialog that downloads a plugin package, installs it under the external Plugins folder
 * and reports whether the install finished. Start caches the dialog parts and attaches
 * CancelClick. build then fits the layout and starts two ServerManager requests, one for the
 * screenshot and one for the archive. Progress resizes the bar, and the result unzips the archive
 * into Plugins/<package> and sets done. Cancel and back both go through onCancelClick, which
 * aborts any live request, destroys the dialog and hands done to Result.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
using TMPro;
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using System;

namespace ir.mirenor.appche2.Download
{
    public class Builder : AppcheBehaviour
    {
        /// <summary>
        /// Holds the most recently started dialog; CancelClick acts on whatever this points to.
        /// </summary>
        public static Builder downloadBuilder;

        private RectTransform bgRectTransform;
        private RectTransform downloadRectTransform;

        private RectTransform dialogRectTransform;

        private TextMeshPro titleTextMeshPro;

        private RectTransform barBgRectTransform;
        private RectTransform barValRectTransform;
        private SpriteRenderer barValSpriteRenderer;
        private TextMeshPro barDescTextMeshPro;

        private RectTransform cancelRectTransform;
        private TextMeshPro cancelTextMeshPro;

        private RectTransform shotRectTransform;
        private SpriteRenderer shotPicSpriteRenderer;

        public object Data;

        private JObject inputData;

        public System.Action<object> Result;

        private UnityWebRequest www;
        private UnityWebRequest shotWww;
        /// <summary>
        /// Stays false until onResult has finished every step. It is what Result receives, so the
        /// caller learns whether the plugin was installed.
        /// </summary>
        private bool done;

        void Start()
        {
            downloadBuilder = this;

            done = false;

            this.downloadRectTransform = GetComponent<RectTransform>();

            this.bgRectTransform = this.downloadRectTransform.Find("Bg").GetComponent<RectTransform>();

            this.dialogRectTransform = this.downloadRectTransform.Find("Dialog").GetComponent<RectTransform>();

            this.titleTextMeshPro = this.dialogRectTransform.Find("Header/Title").GetComponent<TextMeshPro>();

            this.barBgRectTransform = this.dialogRectTransform.Find("Body/Bg").GetComponent<RectTransform>();
            this.barValRectTransform = this.dialogRectTransform.Find("Body/Val").GetComponent<RectTransform>();
            this.barValSpriteRenderer = this.barValRectTransform.GetComponent<SpriteRenderer>();
            this.barDescTextMeshPro = this.dialogRectTransform.Find("Body/Desc").GetComponent<TextMeshPro>();

            this.cancelRectTransform = this.dialogRectTransform.Find("Footer/Cancel").GetComponent<RectTransform>();
            this.cancelTextMeshPro = this.cancelRectTransform.GetComponent<TextMeshPro>();

            this.shotRectTransform = this.dialogRectTransform.Find("Body/Shot").GetComponent<RectTransform>();
            this.shotPicSpriteRenderer = this.shotRectTransform.Find("Pic").GetComponent<SpriteRenderer>();

            this.shotPicSpriteRenderer.sprite = null;

            this.cancelRectTransform.gameObject.AddComponent<CancelClick>();

            this.build();
            this.showProgress();
        }
        public void build()
        {
            if (ScreenManager.pageScale > 1)
            {
                this.bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1f);
            }

            ScreenManager.changeAnchors(this.dialogRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            ScreenManager.changePivot(this.dialogRectTransform, ScreenManager.ReadyPoints.Center);

            this.dialogRectTransform.localScale = new Vector3(
                ScreenManager.pageScale, ScreenManager.pageScale, 1f);

            this.downloadRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);


            // Data must be a JObject. build reads its shot and download URLs, onResult reads
            // package, and the whole object is saved as info.publish.
            this.inputData = ((JObject)Data);

            // Starts the bar at zero width before any progress arrives.
            onProgress(0f);

            // The screenshot request keeps its handle only so cancel can abort it, and it passes
            // no progress callback.
            StreamingAsset.Unity.Main.Src.Managers.ServerManager.ServerManager._instance.requestFileHttp(this.inputData["shot"].Value<string>(), shot => this.shotWww = shot, onShotError, onShotResult, null);
                

                // onInit stores this request's handle for cancel, and onProgress drives the bar.
                StreamingAsset.Unity.Main.Src.Managers.ServerManager.ServerManager._instance.requestFileHttp(this.inputData["download"].Value<string>(), this.onInit, this.onError, this.onResult, this.onProgress);
        }

        public void onShotError(string errorCode, string errorMsg)
        {
            Debug.Log("errorCode : " + errorCode);
        }

        public void onShotResult(DownloadHandler downloadHandler)
        {
            Texture2D downloadedImage = new Texture2D(1, 1);
            // LoadImage resizes the 1×1 texture to the image's own size.
            downloadedImage.LoadImage(downloadHandler.data);
            Destroy(this.shotRectTransform.Find("PlaceHolder").gameObject);
            // With pivot (0.5, 1) the picture hangs from its top center. At one pixel per unit, a
            // 320×180 image is 320×180 units, matching the renderer size set next.
            Sprite sprite = Sprite.Create(downloadedImage, new Rect(new Vector2(0f, 0f), new Vector2(downloadedImage.width, downloadedImage.height)), new Vector2(0.5f, 1f), 1);
            this.shotPicSpriteRenderer.size = new Vector2(downloadedImage.width, downloadedImage.height);
            this.shotPicSpriteRenderer.sprite = sprite;
        }

        public void showProgress()
        {
            this.barBgRectTransform.gameObject.SetActive(true);
            this.barValRectTransform.gameObject.SetActive(true);
            this.barDescTextMeshPro.gameObject.SetActive(false);
            this.titleTextMeshPro.text = PersianManager.toPersian("دانلود قالب", false);
        }

        public override void onBackPress()
        {
            onCancelClick();
        }

        public void onInit(UnityWebRequest www)
        {
            this.www = www;
        }

        public void onCancelClick()
        {
            // A handle stays null until its request's init callback has run, so only started
            // requests are aborted.
            if (this.www != null)
            {
                this.www.Abort();
            }

            if (this.shotWww != null)
            {
                this.shotWww.Abort();
            }

            // Destroy takes effect at the end of the frame, so Result still runs; Result must be
            // set or this throws.
            Destroy(this.gameObject);

            this.Result(this.done);
        }

        public void onError(string errorCode, string errorMsg)
        {
            // Any exception while switching to the error state is written to the console rather
            // than passed back to the caller.
            try
            {
                this.barBgRectTransform.gameObject.SetActive(false);
                this.barValRectTransform.gameObject.SetActive(false);
                this.barDescTextMeshPro.gameObject.SetActive(true);
                this.barDescTextMeshPro.color = new Color(0.53f, 0.11f, 0.11f);
                this.barDescTextMeshPro.text = PersianManager.toPersian("خطای " + errorCode + " : " + errorMsg, false);
                this.titleTextMeshPro.text = PersianManager.toPersian("خطا در دریافت قالب", false);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        public void onResult(DownloadHandler downloadHandler)
        {
            string pluginsFolder = ResPaths.EXTERNAL_PATH() + "/Plugins";
            string pluginPath = pluginsFolder + "/" + this.inputData["package"].Value<string>();
            // Rejects a package value that resolves outside Plugins, such as "../x". The dialog
            // then stays as it is and done stays false.
            if (!isInsideFolder(pluginsFolder, pluginPath))
            {
                return;
            }

            // The cancel button's label changes once the archive has arrived.
            this.cancelTextMeshPro.text = PersianManager.toPersian("تاييـد", false);

            string zipPath = pluginPath + "/Plugin.zip";

            // The zip's folder is pluginPath itself. An existing one is deleted with all its
            // contents and then recreated, so files from an earlier install do not remain.
            if (!Directory.Exists(Path.GetDirectoryName(zipPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
            }
            else
            {
                Directory.Delete(pluginPath, true);
                Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
            }

            File.WriteAllBytes(zipPath, downloadHandler.data);

            FilesManager.unzip(zipPath, pluginPath);

            File.Delete(zipPath);

            string infoPath = pluginPath + "/Publish/info.publish";

            // Created when the archive brought no Publish folder, so the folder exists before
            // writeText.
            if (!Directory.Exists(Path.GetDirectoryName(infoPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(infoPath));
            }

            FilesManager.writeText(infoPath, this.inputData.ToString());

            this.barBgRectTransform.gameObject.SetActive(false);
            this.barValRectTransform.gameObject.SetActive(false);
            this.barDescTextMeshPro.gameObject.SetActive(true);
            this.barDescTextMeshPro.text = PersianManager.toPersian("این قالب با موفقیت به قالب\u200Cهای دانلود شده اضافه شد.", false);
            this.barDescTextMeshPro.color = new Color(0.15f, 0.46f, 0.08f);
            // Set last, so an exception in any earlier step leaves done false.
            this.done = true;
        }

        private static bool isInsideFolder(string baseFolder, string path)
        {
            // One trailing separator is forced, so a base of /a/Plugins becomes /a/Plugins/. Then
            // /a/Plugins2/x fails, and so does /a/Plugins itself, as with an empty package.
            // /a/Plugins/../x also fails, because GetFullPath turns it into /a/x.
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }

        public void onProgress(float progress)
        {
            // Width is progress times the background width, floored at 0: 0.25 on a 400-wide
            // background gives 100. Height follows the background.
            barValRectTransform.sizeDelta = new Vector2(System.Math.Max(0f, progress * barBgRectTransform.sizeDelta.x), barBgRectTransform.sizeDelta.y);
            this.barValSpriteRenderer.size = this.barValRectTransform.sizeDelta;
        }
    }

    public class CancelClick : TouchBehaviour
    {
        void Start()
        {
            this.touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            // Cancels the most recently started dialog through the static field, not necessarily
            // the one that owns this button.
            Builder.downloadBuilder.onCancelClick();
        }
    }
}
