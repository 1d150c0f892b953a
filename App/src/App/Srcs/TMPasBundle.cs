/*
 * On Start, loads an AssetBundle from a fixed absolute file path and logs each asset name it
 * contains.
 */
using UnityEngine;

namespace App.Srcs 
{ 
public class TMPasBundle : MonoBehaviour
    {
        private void Start()
        {
            // The load is synchronous and tied to that one machine's folder layout.
            var myLoadedAssetBundle = AssetBundle.LoadFromFile("C:/UnityProjects2019/Appche 2/Assets/StreamingAsset/Project/Unity/Components/Splash/Res/Bundles/Base/Fonts/nirmalaui_semilight.asset");
            foreach (var assetName in myLoadedAssetBundle.GetAllAssetNames())
            {
                Debug.Log("VARIABLE : " + assetName);
            }
        }
    }
}
