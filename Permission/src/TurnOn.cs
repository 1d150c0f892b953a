/*
 * Loads a managed assembly from a platform-dependent folder when the object starts and attaches
 * its BaseManager type as a component on this same GameObject. readSrc joins UNITY_PATH with the
 * relative dll path. On Android that path is a jar URL whose bytes are fetched through WWW;
 * elsewhere Assembly.LoadFile opens the file directly. FILES_PATH returns null on any platform
 * other than Android, the Windows editor and the Windows player.
 */
using System.Reflection;
using UnityEngine;

public class TurnOn : MonoBehaviour
{
    public enum AndroidPathMode { UNKNOWN, ASSET, FILES };

    private static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;
    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    private void Start() {
        startApp();
    }

    public void startApp() {
        Assembly assembly = readSrc(appcheManagerPath);
        gameObject.AddComponent(assembly.GetType("Main.Managers.AppcheManager.BaseManager"));
    }
    
    public Assembly readSrc(string appPath) {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:")) {
            WWW www = new WWW(path);
            // Spins until the download completes, so readSrc returns only after all bytes are
            // loaded and the calling frame is held until then.
            while (!www.isDone) {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }

    public static string FILES_PATH() {
        string filesPath = null;
        if (Application.platform == RuntimePlatform.Android)             
            filesPath = "jar:file://" + Application.dataPath + "!/assets";
        if (Application.platform == RuntimePlatform.WindowsEditor)   //WindowsEditor  = 7.
            filesPath = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        if (Application.platform == RuntimePlatform.WindowsPlayer)
            filesPath = Application.dataPath + "/StreamingAssets";
        return filesPath;                                               
    }

    public static string PROGRAM_PATH() {
        return TurnOn.FILES_PATH() + string.Empty;
    }

    /// <summary>
    /// Both branches give the same string, because PROGRAM_PATH is FILES_PATH unchanged; on the
    /// Windows player, for example, the result is dataPath + "/StreamingAssets/Unity".
    /// </summary>
    public static string UNITY_PATH() {
        if (Application.platform == RuntimePlatform.WindowsEditor)
            return FILES_PATH()+"/Unity";

        return PROGRAM_PATH()+"/Unity";
    }
}
