/*
 * At startup, loads a managed assembly from a platform-dependent Unity folder and attaches its
 * BaseManager type as a component on this GameObject. readSrc builds the full path from
 * UNITY_PATH, which appends "/Unity" to FILES_PATH. FILES_PATH returns null on any platform other
 * than Android, the Windows editor and the Windows player. In that case the concatenation yields a
 * rooted "/Unity/..." path.
 */
using System.Reflection;
using UnityEngine;

public class TurnOn : MonoBehaviour {
    public enum AndroidPathMode { UNKNOWN, ASSET, FILES }
    private static AndroidPathMode androidPathMode;
    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    void Start() {
        startApp();
    }

    public void startApp() {
        Assembly src = readSrc(appcheManagerPath);
        gameObject.AddComponent(src.GetType("Main.Managers.AppcheManager.BaseManager"));
    }

    public Assembly readSrc(string appPath) {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:")) {
            WWW www = new WWW(path);
            // Spins until the download finishes so that the method can return the loaded assembly
            // synchronously.
            while (!www.isDone) {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }

    public static string FILES_PATH() {
        string ret = null;
        if(Application.platform == RuntimePlatform.Android) {
            ret = "jar:file://" + Application.dataPath + "!/assets";
        }

        if(Application.platform == RuntimePlatform.WindowsEditor) {
            ret = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        }

        if(Application.platform == RuntimePlatform.WindowsPlayer) {
            ret = Application.dataPath + "/StreamingAssets";
        }

        return ret;
    }

    public static string PROGRAM_PATH() {
        // Appending string.Empty leaves the value unchanged, so this returns exactly FILES_PATH.
        return FILES_PATH() + string.Empty;
    }

    /// <summary>
    /// Both branches give the same result, because PROGRAM_PATH equals FILES_PATH.
    /// </summary>
    public static string UNITY_PATH() {
        if(Application.platform == RuntimePlatform.WindowsEditor) {
            return FILES_PATH() + "/Unity";
        }

        return PROGRAM_PATH() + "/Unity";
    }
}
