/*
 * Runs a three-step publish dialog that renders the current page to a PNG and offers ways to share
 * it. Start finds the child UI elements, wires the Next and Prev touch handlers, lays the dialog
 * out in build, creates the subscription check on the intro panel and calls goNext to show step 0.
 * Tapping Next at step 0 moves to step 1, which starts a coroutine. The coroutine captures the
 * page with an off-screen camera, writes the image to the export folder, attaches share handlers
 * and then advances to step 2, the share panel. Prev and back both destroy the dialog.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Publish
{

    public class Builder : AppcheBehaviour
    {
        /// <summary>
        /// Static handle the touch handlers below use to reach the dialog; it points at the Builder
        /// whose Start ran most recently.
        /// </summary>
        public static Builder publishBuilder;

        RectTransform publishRectTransform;
        RectTransform bgRectTransform;

        RectTransform dialogRectTransform;

        TextMeshPro titleTextMeshPro;

        RectTransform introRectTransform;
        RectTransform progressRectTransform;

        RectTransform shareRectTransform;
        RectTransform shareBgRectTransform;
        RectTransform instagramBgRectTransform;
        RectTransform telegramBgRectTransform;

        RectTransform nextRectTransform;
        TextMeshPro nextTextMeshPro;

        RectTransform prevRectTransform;
        TextMeshPro prevTextMeshPro;

        /// <summary>
        /// Must be set before Start runs: build casts it to a List&lt;object&gt; whose item 0 is
        /// the capture Camera and item 1 is the page GameObject.
        /// </summary>
        public object Data;

        /// <summary>
        /// Starts at -1 so that the goNext call at the end of Start moves to step 0.
        /// </summary>
        int index = -1;

        NextClick nextClick;

        Camera captureCamera;

        GameObject pageView;

        string projectPath;

        RectTransform copyRightPlace;
        RectTransform copyRightPic;

        public SubscribeCheck subscribeCheck;

        void Start()
        {
            publishBuilder = this;

            publishRectTransform = GetComponent<RectTransform>();
            bgRectTransform = publishRectTransform.Find("Hover").GetComponent<RectTransform>();

            dialogRectTransform = publishRectTransform.Find("Dialog").GetComponent<RectTransform>();

            titleTextMeshPro = dialogRectTransform.Find("Title").GetComponent<TextMeshPro>();

            introRectTransform = dialogRectTransform.Find("Intro").GetComponent<RectTransform>();
            progressRectTransform = dialogRectTransform.Find("Progress").GetComponent<RectTransform>();

            shareRectTransform = dialogRectTransform.Find("Share").GetComponent<RectTransform>();
            shareBgRectTransform = shareRectTransform.Find("ShareBg").GetComponent<RectTransform>();
            instagramBgRectTransform = shareRectTransform.Find("InstagramBg").GetComponent<RectTransform>();
            telegramBgRectTransform = shareRectTransform.Find("TelegramBg").GetComponent<RectTransform>();

            nextRectTransform = dialogRectTransform.Find("Footer/Next").GetComponent<RectTransform>();
            nextTextMeshPro = nextRectTransform.GetComponent<TextMeshPro>();

            prevRectTransform = dialogRectTransform.Find("Footer/Prev").GetComponent<RectTransform>();
            prevTextMeshPro = prevRectTransform.GetComponent<TextMeshPro>();

            nextClick = nextRectTransform.gameObject.AddComponent<NextClick>();
            nextClick.isActive = true;

            prevRectTransform.gameObject.AddComponent<PrevClick>();

            build();

            subscribeCheck = new SubscribeCheck(introRectTransform);

            goNext();
        }



        public void build()
        {
            // The background is only ever enlarged: a pageScale of 1.5 scales it by 1.5, while 0.8
            // leaves it at its authored size.
            if (ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }

            ScreenManager.changeAnchors(dialogRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            ScreenManager.changePivot(dialogRectTransform, ScreenManager.ReadyPoints.Center);
            dialogRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1f);

            publishRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);

            List <object> list=(List<object>)Data;
            captureCamera = (Camera)list[0];
            pageView = (GameObject)list[1];

            copyRightPlace = (RectTransform)captureCamera.gameObject.transform.Find("CopyRight");
            copyRightPic = (RectTransform)copyRightPlace.Find("Pic");

            hideAll();
            introRectTransform.gameObject.SetActive(true);
        }

        public void goNext()
        {
            index++;

            hideAll();
            // Each step turns on only its own panel after hideAll, so any index above 2 leaves all
            // three panels hidden.
            if (index == 0)
            {
                nextTextMeshPro.color = new Color(0.15f, 0.46f, 0.69f);
                nextTextMeshPro.text = PersianManager.toPersian("ساخت");
                introRectTransform.gameObject.SetActive(true);
            }
            if (index == 1)
            {
                nextTextMeshPro.color = new Color(0.57f, 0.57f, 0.57f);
                nextTextMeshPro.text = PersianManager.toPersian("انتشار");
                progressRectTransform.gameObject.SetActive(true);
                // Next is disabled while the capture runs, so a second tap cannot advance the step
                // before captureThread does.
                nextClick.isActive = false;
                StartCoroutine(captureThread());
            }
            if (index == 2)
            {
                // On the last step Next is hidden outright and only the share panel and Prev
                // remain.
                nextRectTransform.gameObject.SetActive(false);
                shareRectTransform.gameObject.SetActive(true);
            }

        }

        /// <summary>
        /// The capture itself is synchronous; the progress panel then stays up for one second
        /// before goNext moves to the share step.
        /// </summary>
        IEnumerator captureThread()
        {
            captureView(pageView);
            yield return new WaitForSeconds(1f);
            goNext();
        }

        public override void onBackPress()
        {
            Destroy(gameObject);
        }
        public void goPrev()
        {
            Destroy(gameObject);
        }

        public void captureView(GameObject pageGameObject)
        {
            // Only the page's first child is duplicated, so the live page is neither moved nor
            // rescaled by the capture.
            GameObject container = pageGameObject.transform.GetChild(0).gameObject;

            GameObject captureContenGameObject = Instantiate(container);
            captureContenGameObject.transform.SetParent(null);

            RectTransform captureContenTransform = (RectTransform)captureContenGameObject.transform;

            if (subscribeCheck.isPurchased)
            {
                copyRightPlace.gameObject.SetActive(false);
            }
            else
            {
                copyRightPlace.gameObject.SetActive(true);
                copyRightPlace.sizeDelta= captureContenTransform.sizeDelta;
                float copyRightReverseScale = (captureContenTransform.sizeDelta.x / 720f);
                copyRightPic.localScale = new Vector3(copyRightReverseScale, copyRightReverseScale, 1);
            }

            // The copy is given a top-left pivot, a unit scale and a fixed world position before
            // the camera renders it.
            ScreenManager.changePivot(captureContenTransform, ScreenManager.ReadyPoints.TopLeft);

            captureContenGameObject.transform.localScale = new Vector3(1, 1, 1);
            captureContenGameObject.transform.position = new Vector3(5000, 0, 5000);

            captureCamera.gameObject.SetActive(true);
            // Orthographic size is half the visible height, so the camera frames exactly the
            // content height: 1280 tall gives 640.
            captureCamera.orthographicSize = captureContenTransform.sizeDelta.y / 2;

            Texture2D Image = RTImage(captureCamera, captureContenTransform);

            captureCamera.gameObject.SetActive(false);

            // The duplicate is destroyed once its pixels have been read, and the texture is
            // destroyed after PNG encoding.
            Destroy(captureContenGameObject);

            byte[] dataToSave = Image.EncodeToPNG();
            Destroy(Image);

            string dir = ResPaths.EXTERNAL_PATH() + "/Export/Pic";
            string dataFile = dir + "/Page.png";
            // Creating a directory that already exists does nothing, so repeated publishes reuse
            // the same folder.
            new System.IO.DirectoryInfo(dir).Create();

            // Every capture overwrites the same Page.png file.
            System.IO.File.WriteAllBytes(dataFile, dataToSave);

            // Each capture adds fresh ShareClick components to the three buttons, all pointing at
            // the same file URL.
            ShareClick shareClick=shareBgRectTransform.gameObject.AddComponent<ShareClick>();
            shareClick.shareMode = ShareClick.ShareMode.TOTAL;
            shareClick.sharePath = "file://"+dataFile;

            ShareClick instagramClick = instagramBgRectTransform.gameObject.AddComponent<ShareClick>();
            instagramClick.shareMode = ShareClick.ShareMode.INSTAGRAM;
            instagramClick.sharePath = "file://" + dataFile;

            ShareClick telegramClick = telegramBgRectTransform.gameObject.AddComponent<ShareClick>();
            telegramClick.shareMode = ShareClick.ShareMode.TELEGRAM;
            telegramClick.sharePath = "file://" + dataFile;
        }

        private Texture2D RTImage(Camera camera, RectTransform captureContenTransform)
        {
            Vector2 captureSize = captureContenTransform.sizeDelta;

            // Both textures use the content size truncated to whole pixels, so the read region
            // below covers the full render.
            Texture2D Image = new Texture2D(
                (int)captureSize.x,
                (int)captureSize.y,
                TextureFormat.ARGB32,
                false
            );

            RenderTexture renderTexture = new RenderTexture(
                (int)captureSize.x,
                (int)captureSize.y,
                24,
                RenderTextureFormat.ARGB32
            );

            // ReadPixels copies from the active render texture, so the texture must be active and
            // rendered into before reading.
            RenderTexture.active = renderTexture;
            camera.targetTexture = renderTexture;
            camera.Render();

            Rect regionToReadFrom = new Rect(0, 0, captureSize.x, captureSize.y);

            Image.ReadPixels(regionToReadFrom, 0, 0);
            Image.Apply();

            RenderTexture.active = null;
            // The render texture is detached, then destroyed once the pixels are read.
            camera.targetTexture = null;
            Destroy(renderTexture);

            return Image;
        }

        public void hideAll()
        {
            introRectTransform.gameObject.SetActive(false);
            progressRectTransform.gameObject.SetActive(false);
            shareRectTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Advances the dialog on each tap, but only while isActive; Builder clears this flag during
    /// the capture.
    /// </summary>
    public class NextClick : TouchBehaviour
    {
        public bool isActive;
        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            if (isActive) Builder.publishBuilder.goNext();
        }
    }
    /// <summary>
    /// Closes the dialog on tap by destroying the Builder's object.
    /// </summary>
    public class PrevClick : TouchBehaviour
    {
        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            Builder.publishBuilder.goPrev();
        }
    }

    /// <summary>
    /// Passes its stored file URL to the Android share call that matches shareMode; one instance is
    /// added per share button.
    /// </summary>
    public class ShareClick : TouchBehaviour
    {
        public enum ShareMode
        {
            TOTAL,
            INSTAGRAM,
            TELEGRAM,
        }
        public ShareMode shareMode;
        public string sharePath;
        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            if (shareMode == ShareMode.TOTAL)
                Main.Managers.PlatformManager.AndroidManager.shareImage(sharePath);
            if (shareMode == ShareMode.INSTAGRAM)
                Main.Managers.PlatformManager.AndroidManager.shareImageInstagram(sharePath);
            if (shareMode == ShareMode.TELEGRAM)
                Main.Managers.PlatformManager.AndroidManager.shareImageTelegram(sharePath);
        }
    }
}
