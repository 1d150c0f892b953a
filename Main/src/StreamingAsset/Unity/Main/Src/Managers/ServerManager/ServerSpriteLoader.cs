/*
 * Callbacks for a downloaded image: the error handler only logs the code, and the result handler
 * turns the bytes into a sprite on spriteRenderer and removes the PlaceHolder child.
 */
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;

namespace StreamingAsset.Unity.Main.Src.Managers.ServerManager
{
    public class ServerSpriteLoader {
        private RectTransform slideShowRectTransform;
        private SpriteRenderer spriteRenderer;

        public ServerSpriteLoader(RectTransform slideShowRectTransform,SpriteRenderer spriteRenderer) {
            this.slideShowRectTransform = slideShowRectTransform;
            this.spriteRenderer = spriteRenderer;
        }

        public void onSlideShowLoadImageError(string errorCode, string errorMsg) {
            Debug.Log("errorCode : "+errorCode);
        }

        public void onSlideShowLoadImageResult(DownloadHandler downloadHandler) {
            
            
            Texture2D texture2D = new Texture2D(1, 1);
            texture2D.LoadImage(downloadHandler.data);
            
            var sprite = Sprite.Create(texture2D, new Rect(new Vector2(0, 0),
                new Vector2(texture2D.width, texture2D.height)), new Vector2(0,1f), 1.0f);
            spriteRenderer.size = new Vector2(texture2D.width,texture2D.height);
            spriteRenderer.sprite = sprite;
            // The PlaceHolder child must exist under slideShowRectTransform when this runs.
            GameObject.Destroy(slideShowRectTransform.Find("PlaceHolder").gameObject);
        }
    }
}
