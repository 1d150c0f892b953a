/*
 * Tapping a plugin item opens the Create page with its package name when isDownloaded is set.
 * Otherwise it opens the Download page with the whole plugin object, and a true result from that
 * page reloads the home data.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ir.mirenor.appche2.Home
{
    public class PluginItemClick : TouchBehaviour
    {
        public bool isDownloaded;
        public JObject pluginDownloadJObject;

        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            if (isDownloaded)
            {
                // Only this branch needs package in pluginDownloadJObject.
                PagesManager.showRootPage("ir.mirenor.appche2.Create", pluginDownloadJObject["package"].Value<string>());
            }
            else
            {
                PagesManager.showRootPage("ir.mirenor.appche2.Download", pluginDownloadJObject, onDownload);
            }
        }

        public void onDownload(object result)
        {
            if ((bool)result)
            {
                Builder.homeBuilder.homeOnliner.loadHomeData();
            }
        }

    }
}
