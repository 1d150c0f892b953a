// Stand-in for the phone behind AndroidJavaClass("ir.mirenor.androidplugins.Bridge"): each call prints what the
// phone would do and answers as the phone would; its answers to the app come as messages on the next frame.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine {
    public class AndroidJavaClass {
        static bool writePermission;

        public AndroidJavaClass(string className) { }

        public void CallStatic(string methodName, params object[] args) => Call(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => (T)Call(methodName, args);

        static object Call(string method, object[] args) {
            Console.WriteLine(string.Join(" ", new object[] { "device:", method }.Concat(args)));
            switch (method) {
                case "getLog": return string.Join("\n", Debug.lines);
                case "openLink": Answer("onResume", ""); break;
                case "showGallery": Answer("onActivityResult", PlayerLoopHost.GalleryPath); break;
                case "hasWritePermission": return writePermission;
                case "requestWritePermission": writePermission = true; Answer("onPermissionResult", "True"); break;
                case "getExternalStorageDir": return Directory.CreateDirectory("Storage").FullName;
                case "unzip": ZipFile.ExtractToDirectory((string)args[0], (string)args[1], true); break;
            }
            return null;
        }

        // Sent to the object named AndroidManager on the next frame, as native code does with UnitySendMessage.
        static void Answer(string message, string value) => PlayerLoopHost.nextFrame.Add(() =>
            PlayerLoopHost.All().FirstOrDefault(g => g.nm == "AndroidManager")?.SendMessage(message, value));
    }
}
