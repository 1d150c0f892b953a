/*
 * Static helpers that read and write text, images, assemblies, fonts and asset bundles, unzip
 * archives, and build platform-specific bundle paths. Paths inside an Android package are read
 * through WWW, and the code spins until the request is done, so each read returns only once the
 * whole content is in memory. Other paths use System.IO directly. unzip and
 * addPlatformToBundleRelative choose their behavior by Application.platform and cover only
 * Android, the Windows editor and the Windows player.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using Main.Managers.PlatformManager;
using TMPro;
using UnityEngine;

namespace Main.Managers.AppcheManager
{
    public class FilesManager {
        public FilesManager(){
        }

        public static void init() {
            
        }

        public static string readText(string path) {
            if (path.Contains("jar")) {
                WWW www = new WWW(path);
                while (!www.isDone) {
                }
                return www.text;
            }
            return File.ReadAllText(path); 
        }
        
        public static void writeText(string path, string text) {
            File.WriteAllText(path, text, Encoding.UTF8);
        }

        public static Assembly readSrc(string path) {
            try {
                // A page inside an Android APK ("jar:") cannot be opened by LoadFile, so its bytes
                // are read through WWW, as readText does.
                if (path.StartsWith("jar:")) {
                    WWW www = new WWW(path);
                    while (!www.isDone) {
                    }
                    return Assembly.Load(www.bytes);
                }
                // LoadFile takes only an absolute path; a project's page path is relative where
                // EXTERNAL_PATH is (the player's working folder).
                return Assembly.LoadFile(Path.GetFullPath(path));
            }catch (Exception e) {
                // The exception is printed and rethrown unchanged, so callers still receive the
                // load failure.
                Console.WriteLine(e);
                throw;
            }
        }

        public static TMP_FontAsset readFont(string path, string fontName) {
            var childBundle = AssetBundle.LoadFromFile(path);
            var font = childBundle.LoadAsset<TMP_FontAsset>(fontName);
            // Unloading with false releases the bundle but keeps assets already loaded from it, so
            // the returned font stays usable; each call opens the bundle file again.
            childBundle.Unload(false);
            return  font;
        }

        public static AssetBundle readBundle(string path) {
            return AssetBundle.LoadFromFile(path);
        }

        public static Texture2D readImage(string path) {
            byte[] fileData;
            // Both "jar" and "file:" URLs go through WWW, since File.ReadAllBytes takes plain
            // paths, not URLs.
            if (path.Contains("jar") || path.Contains("file:")) {
                WWW www = new WWW(path);
                while (!www.isDone) {
                }
                fileData = www.bytes;
            }
            else {
                fileData = File.ReadAllBytes(path);
            }

            // The 1×1 size is only a starting size; LoadImage replaces it with the decoded image's
            // width and height.
            var texture2D = new Texture2D(1,1);
            texture2D.LoadImage(fileData);
            return texture2D;
        }
        
        public static void writeImage(string path, Texture2D texture2D) {
            // The bytes are always PNG, whatever extension path has.
            var imageData = texture2D.EncodeToPNG();
            File.WriteAllBytes(path, imageData);
        }

        public static void unzip(string pluginZip, string pluginDir) {
            // Only Android and the two Windows runtimes are handled; on any other platform nothing
            // is extracted.
            if(Application.platform == RuntimePlatform.Android) {
                unzipAndroid(pluginZip, pluginDir);
            }
            if(Application.platform == RuntimePlatform.WindowsEditor) {
                unzipWindows(pluginZip, pluginDir);
            }
            if(Application.platform == RuntimePlatform.WindowsPlayer) {
                unzipWindows(pluginZip, pluginDir);
            }
        }
        
        public static void unzipWindows(string pluginZip, string pluginDir) {
           // ExtractToDirectory throws if a file it would write already exists in pluginDir.
           ZipFile.ExtractToDirectory(pluginZip,pluginDir);
        }

        public static void unzipAndroid(string pluginZip, string pluginDir) {
            AndroidManager.unzip(pluginZip, pluginDir);
        }
        
        public static string addPlatformToBundleRelative(string appPath) {
            string path = "/Res/Bundles/";
            if (Application.platform == RuntimePlatform.Android) {
                path += "Android/";
            }
            if (Application.platform == RuntimePlatform.WindowsEditor) {
                path += "Windows/";
            }
            if (Application.platform == RuntimePlatform.WindowsPlayer) {
                path += "Windows/";
            }

            // For example, "Fonts/Title" on Android gives "/Res/Bundles/Android/Fonts/Title", and
            // on a platform matched by none of the checks it gives "/Res/Bundles/Fonts/Title". The
            // leading slash lets callers append this straight to a base folder.
            return path + appPath;
        }
    }
}
