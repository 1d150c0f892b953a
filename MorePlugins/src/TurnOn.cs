/*
 * Loads a separate assembly at startup from a folder that depends on the platform and attaches one
 * of its types as a component on this same GameObject. FILES_PATH picks the base folder,
 * UNITY_PATH appends "/Unity", and readSrc appends the relative assembly path and loads the bytes.
 * On Android the base is a jar URL into the APK, so the bytes are fetched through WWW instead of
 * read as a file.
 */
using System.Reflection;
using UnityEngine;

public class TurnOn : MonoBehaviour {

    private static AndroidPathMode androidPathMode;
    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    public enum AndroidPathMode {
        UNKNOWN = 0,
        ASSET = 1,
        FILES = 2
    }

    void Start() {
        startApp();
    }

    public void startApp() {
        Assembly assembly = readSrc(appcheManagerPath);
        // The type is looked up by its full name in the loaded assembly and added here, so it
        // starts its Unity lifecycle on this GameObject.
        gameObject.AddComponent(assembly.GetType("Main.Managers.AppcheManager.BaseManager"));
    }

    public Assembly readSrc(string appPath) {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:")) {
            WWW www = new WWW(path);
            // The loop blocks until WWW has finished, so readSrc hands back a loaded assembly in
            // the same call on every platform.
            while (!www.isDone) {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }

    /// <summary>
    /// Only Android, the Windows editor and the Windows player set a path; on any other platform
    /// this returns null, and the concatenations below then start from an empty string.
    /// </summary>
    public static string FILES_PATH() {
        string path = null;
        if(Application.platform == RuntimePlatform.Android) {
            path = "jar:file://" + Application.dataPath + "!/assets";
        }
        if(Application.platform == RuntimePlatform.WindowsEditor) {
            path = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        }
        if(Application.platform == RuntimePlatform.WindowsPlayer) {
            path = Application.dataPath + "/StreamingAssets";
        }
        return path;
    }

    public static string PROGRAM_PATH() {
        return FILES_PATH() + string.Empty;
    }

    /// <summary>
    /// Both branches give the same result because PROGRAM_PATH appends an empty string; on a
    /// Windows player, for example, this is dataPath + "/StreamingAssets/Unity".
    /// </summary>
    public static string UNITY_PATH() {
        if(Application.platform == RuntimePlatform.WindowsEditor) {
            return FILES_PATH() + "/Unity";
        }
        return PROGRAM_PATH() + "/Unity";
    }

}
