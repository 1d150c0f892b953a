/*
 * Boots the app. Awake sets the screen resolution and attaches CameraUtils to the main camera.
 * Start stores this instance in the static baseManager, initialises the managers in a fixed order
 * and adds ServerManager and ButtonsManager as components on this object. It then shows the Splash
 * or the Update root page, depending on the stored update status.
 */
using Assets.Scripts.DLL;
using Main.Managers.GitManager;
using Main.Managers.PlatformManager;
using Main.Managers.ProjectsManager.Converter;
using Main.Managers.UiManager;
using StreamingAsset.Unity.Main.Src.Managers.FinanceManager;
using StreamingAsset.Unity.Main.Src.Managers.ServerManager;
using UnityEngine;

namespace Main.Managers.AppcheManager
{
    public class BaseManager : MonoBehaviour
    {
        public static BaseManager baseManager;

        private void Awake()
        {
            CameraUtils.init();
            // Screens up to 1280 pixels high keep their width; taller ones use
            // CameraUtils.realWidth, which is why CameraUtils.init must run first.
            var width = Screen.height <= 1280 ? Screen.width : (int)CameraUtils.realWidth;
            // Keeps the aspect ratio with integer math: if realWidth were 720 on a 1080x2400
            // screen, height = 720*2400/1080 = 1600.
            var height = width * Screen.height / Screen.width;

            Screen.SetResolution(width, height, true, 60);
            Camera.main.gameObject.AddComponent<CameraUtils>();
        }

        private void Start()
        {
            BaseManager.baseManager = this;
            AndroidManager.init();
            ScreenManager.init();
            BundlesManager.init();
            PagesManager.init();
            ProjectConvert.init();
            FilesManager.init();
            ServerManager serverManager = gameObject.AddComponent<ServerManager>();
            serverManager.init();
            ButtonsManager buttonsManager = gameObject.AddComponent<ButtonsManager>();
            buttonsManager.init();
            SubscribeManager.init();
            // Only NO_UPDATE and UPDATE_PENDING lead to Splash; every other status, including
            // errors and ready installs, opens Update.
            if (GitSharedData.getStatus() == GitSharedData.GitStatus.NO_UPDATE || GitSharedData.getStatus() == GitSharedData.GitStatus.UPDATE_PENDING)
            {
                PagesManager.showRootPage("ir.mirenor.appche2.Splash");
            }
            else
            {
                PagesManager.showRootPage("ir.mirenor.appche2.Update");
            }
            gameObject.AddComponent<MouseManager>();
        }
    }
}
