/*
 * Touch handlers that getPluginItem attaches to each plugin item. A click on a downloaded plugin
 * opens the Create page with its package name. A click on an online plugin opens the Download page
 * and sets hasDownload when that page reports success. A long press on a downloaded plugin asks
 * for confirmation, then removes its folder and rebuilds the list from disk. Both flags go back to
 * the page's caller through Builder.Result.
 */
using System.IO;
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ir.mirenor.appche2.MorePlugins {
    public class PluginItemClick : TouchBehaviour {
        public bool isDownloaded;
        public JObject pluginDownloadJObject;

        void Start() {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint) {
            if(isDownloaded) {
                // Only the plugin's "package" string goes to the Create page, and no result
                // callback is given.
                PagesManager.showRootPage("ir.mirenor.appche2.Create", pluginDownloadJObject["package"].Value<string>(), null);
            } else {
                PagesManager.showRootPage("ir.mirenor.appche2.Download", pluginDownloadJObject, onDownload);
            }
        }

        /// <summary>
        /// The Download page hands back a bool, and only true is recorded; a false result leaves
        /// hasDownload as it was.
        /// </summary>
        public void onDownload(object result) {
            if((bool) result) {
                Builder.morePluginsBuilder.hasDownload = true;
            }
        }
    }

    public class DownloadItemLongClick : TouchBehaviour {
        public JObject pluginDownloadJObject;

        void Start() {
            touchMode = TouchMode.LongClickTouch;
            base.Start();
        }

        public override void onTouchUpLong() {
            // The Persian text is the confirmation question that the Delete page shows;
            // onDeleteResult receives that page's answer as a bool.
            PagesManager.showRootPage("ir.mirenor.appche2.Delete", "آیا از حذف این قالب اطمینان دارید ؟", onDeleteResult);
        }

        public void onDeleteResult(object result) {
            bool isAccepted = (bool) result;
            if(isAccepted) {
                Builder.morePluginsBuilder.isDeleteDownloaded = true;
                // "pluginPath" is the folder that getAllDownload added to the item's data, and the
                // recursive flag removes the folder with all of its contents.
                Directory.Delete(pluginDownloadJObject["pluginPath"].Value<string>(), true);
                // The list of downloaded templates is read again from disk after the delete.
                Builder.morePluginsBuilder.showItems.clearHome();
                Builder.morePluginsBuilder.showItems.show(Builder.morePluginsBuilder.showItems.getAllDownload());
            }
        }
    }
}
