/*
 * Bridges Unity to the Java class ir.mirenor.androidplugins.Bridge. The static methods call its
 * static methods through AndroidJavaClass. Requests that answer later first store one static
 * callback each. init creates a GameObject named "AndroidManager" carrying this component. Its
 * instance methods each take one string, the form UnitySendMessage delivers, and pass the value to
 * the stored callbacks.
 */
using System;
using UnityEngine;

namespace Main.Managers.PlatformManager
{
    public class AndroidManager : MonoBehaviour
    {
        /// <summary>
        /// Each slot holds one callback. A new request replaces the previous one, and a callback is
        /// not cleared after it runs.
        /// </summary>
        private static Action<string> onPhotoPath;
        private static Action<bool> onPermissionResultAction;
        private static Action onResumeAction;

        public static void init()
        {
            GameObject managerObject = new GameObject();
            // The fixed name is how native code can address this object with UnitySendMessage.
            managerObject.name = "AndroidManager";
            managerObject.AddComponent<AndroidManager>();
            managerObject.transform.SetParent(null);
        }

        public void onActivityResult(string data)
        {
            // showGallery must run first; otherwise onPhotoPath is null and this throws
            // NullReferenceException.
            onPhotoPath(data);
        }

        public void onPermissionResult(string data)
        {
            // The string must be "true" or "false" in any case, or bool.Parse throws
            // FormatException; requestWritePermission must have set the callback.
            onPermissionResultAction(bool.Parse(data));
        }

        public void onResume(string data)
        {
            // Unlike the other two handlers, this one allows a missing callback; a callback that
            // is set runs on every resume until it is replaced.
            if (onResumeAction != null)
            {
                onResumeAction();
            }
        }

        public static void unzip(string pluginZip, string pluginDir)
        {
            // Each call creates a new AndroidJavaClass for the bridge; the Java method names are
            // passed as strings and must match exactly.
            AndroidJavaClass bridge = new AndroidJavaClass("ir.mirenor.androidplugins.Bridge");
            bridge.CallStatic("unzip", pluginZip, pluginDir);
        }

        public static void requestOnResume(Action onResumeAction)
        {
            AndroidManager.onResumeAction = onResumeAction;
        }

        public static void showGallery(Action<string> onPhotoPath)
        {
            // The callback is stored before the Java call, so it is already in place when the
            // result arrives.
            AndroidManager.onPhotoPath = onPhotoPath;
            AndroidJavaClass bridge = new AndroidJavaClass("ir.mirenor.androidplugins.Bridge");
            bridge.CallStatic("showGallery");
        }

        public static string getExternalStorageDirectory()
        {
            AndroidJavaClass bridge = new AndroidJavaClass("ir.mirenor.androidplugins.Bridge");
            return bridge.CallStatic<string>("getExternalStorageDir");
        }

        public static string getLog()
        {
            AndroidJavaClass bridge = new AndroidJavaClass("ir.mirenor.androidplugins.Bridge");
            return bridge.CallStatic<string>("getLog");
        }

        public static void shareLog(string path)
        {
            AndroidJavaClass bridge = new AndroidJavaClass("ir.mirenor.androidplugins.Bridge");
            bridge.CallStatic("shareFile", path);
        }

        public static bool hasWritePermission()
        {
            AndroidJavaClass bridge = new AndroidJavaClass("ir.mirenor.androidplugins.Bridge");
            return bridge.CallStatic<bool>("hasWritePermission");
        }

        public static void requestWritePermission(Action<bool> onPermissionResultAction)
        {
            AndroidManager.onPermissionResultAction = onPermissionResultAction;
            AndroidJavaClass bridge = new AndroidJavaClass("ir.mirenor.androidplugins.Bridge");
            bridge.CallStatic("requestWritePermission");
        }

        public static void shareImage(string path)
        {
            AndroidJavaClass bridge = new AndroidJavaClass("ir.mirenor.androidplugins.Bridge");
            bridge.CallStatic("shareImage", path);
        }

        public static void openLink(string path)
        {
            AndroidJavaClass bridge = new AndroidJavaClass("ir.mirenor.androidplugins.Bridge");
            bridge.CallStatic("openLink", path);
        }

        public static void shareImageTelegram(string path)
        {
            AndroidJavaClass bridge = new AndroidJavaClass("ir.mirenor.androidplugins.Bridge");
            bridge.CallStatic("shareImageTelegram", path);
        }

        public static void shareImageInstagram(string path)
        {
            AndroidJavaClass bridge = new AndroidJavaClass("ir.mirenor.androidplugins.Bridge");
            bridge.CallStatic("shareImageInstagram", path);
        }
    }
}
