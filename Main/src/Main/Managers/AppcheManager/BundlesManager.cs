/*
 * Loads a fixed list of TextMeshPro font assets from the platform's Main bundle folder into a
 * static map keyed by "Fonts/<name>". It keeps the first one as the default font and returns fonts
 * by asset id.
 */
using System.Collections.Generic;
using TMPro;

namespace Main.Managers.AppcheManager
{
    public class BundlesManager
    {
        //FONT
        public static Dictionary<string, dynamic> bundleAssets = new Dictionary<string, dynamic> { };

        public static TMP_FontAsset defaultFont;

        //FONT
        public static void init()
        {
            List<string> fontPaths = new List<string>();
            fontPaths.Add("iransansmobile_regular_tmp");
            fontPaths.Add("iransansmobile_black_tmp");
            fontPaths.Add("iransansmobile_bold_tmp");
            fontPaths.Add("iransansmobile_light_tmp");
            fontPaths.Add("iransansmobile_medium_tmp");
            fontPaths.Add("iransansmobile_ultralight_tmp");
            fontPaths.Add("nirmalaui_semilight_tmp");
            for (int i = 0; i < fontPaths.Count; i++)
            {
                TMP_FontAsset fontAsset = FilesManager.readFont(ResPaths.UNITY_PATH() + "/Main" + FilesManager.addPlatformToBundleRelative("Fonts/" + fontPaths[i]), fontPaths[i]);
                // Dictionary.Add throws on a duplicate key, so init can run only once per process.
                bundleAssets.Add("Fonts/" + fontPaths[i], fontAsset);
                // The regular weight is first in the list, so it becomes defaultFont.
                if (i == 0)
                {
                    defaultFont = fontAsset;
                }
            }
        }

        public static dynamic getAsset(string assetId)
        {
            // Ids carry one leading character before the key, e.g.
            // "/Fonts/iransansmobile_bold_tmp" looks up "Fonts/iransansmobile_bold_tmp"; an
            // unknown key throws KeyNotFoundException.
            string id = assetId.Substring(1);
            return bundleAssets[id];
        }
    }
}
