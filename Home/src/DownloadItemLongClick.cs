/*
 * Long-pressing a downloaded item asks for confirmation before deleting it. On a true result, it
 * removes the plugin's folder with all its contents, then reloads the home data so the list
 * reflects the removal.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace ir.mirenor.appche2.Home
{
    public class DownloadItemLongClick : TouchBehaviour
    {
        public JObject pluginDownloadJObject;

        void Start()
        {
            touchMode = TouchMode.LongClickTouch;
            base.Start();
        }
        public override void onTouchUpLong()
        {
            PagesManager.showRootPage("ir.mirenor.appche2.Delete", "آیا از حذف این قالب اطمینان دارید ؟", onDeleteResult);
        }

        public void onDeleteResult(object result)
        {
            // The cast throws if the page returns anything other than a bool.
            bool deleteResult = (bool)result;
            if (deleteResult)
            {
                // pluginDownloadJObject must hold a pluginPath string.
                Directory.Delete(pluginDownloadJObject["pluginPath"].Value<string>(), true);
                Builder.homeBuilder.homeOnliner.loadHomeData();
            }
        }

    }
}
