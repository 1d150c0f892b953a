using UnityEngine;

namespace Assets.Scripts.DLL
{
    /// <summary>
    /// Sets the main camera so one world unit is one screen pixel and the page's top-left corner
    /// sits at (-pageWidth/2, pageHeight/2).
    /// </summary>
    public class CameraUtils : MonoBehaviour
    {
        /// <summary>
        /// The width that keeps the screen's shape at 1280 high.
        /// </summary>
        public static float realWidth;

        public static void init()
        {
            realWidth = 1280f * Screen.width / Screen.height;
        }

        private void Start()
        {
            var camera = GetComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = Screen.height / 2f;
            transform.position = new Vector3(0, 0, transform.position.z);
        }
    }
}
