using System;
using System.Reflection;
using Main.Managers.AppcheManager;
using UnityEngine;


/// <summary>
/// Bootstrap component: loads the main module assembly from the Unity files folder and attaches its
/// BaseManager to this GameObject.
/// </summary>
public class TurnOn : MonoBehaviour
{
    private static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;
    string appcheManagerPath= "/Main/Dist/ir.mirenor.appche2.Main.dll";
    
    // Start is called before the first frame update

    void Start()
    {
        startApp();
        
    }

    /// <summary>
    /// load and start the app
    /// </summary>
    public void startApp()
    {

        // If the file is missing, Assembly.LoadFile throws. If the type name does not match,
        // GetType returns null and AddComponent fails.
        Assembly assembly = readSrc(appcheManagerPath);
        gameObject.AddComponent(assembly.GetType("Main.Managers.AppcheManager.BaseManager"));
    }

    /// <summary>
    /// read the app
    /// </summary>
    /// <param name="appPath"></param>
    /// <returns>dll</returns>
    public Assembly readSrc(string appPath)
    {
        // The path is absolute. UNITY_PATH() already has no trailing slash, so appPath must start
        // with "/".
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }
    
    // root path of unity projects assets 

    public enum AndroidPathMode { UNKNOWN,ASSET,FILES }
    public static String FILES_PATH() {
        // Stays null on any platform not listed below, so callers then build paths from an empty
        // prefix.
        String path = null;
        if (Application.platform == RuntimePlatform.Android) {
            // On Android, streaming assets sit inside the APK and are addressed with a jar URL,
            // not a plain file path.
            path = "jar:file://" + Application.dataPath + "!/assets";
        }

        if (Application.platform == RuntimePlatform.WindowsEditor) {
            path = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        }

        if (Application.platform == RuntimePlatform.WindowsPlayer) {
            path = Application.dataPath + "/StreamingAssets";
        }

        return path;
    }
    public static String PROGRAM_PATH() {
        return FILES_PATH() + String.Empty;
    }
    public static String UNITY_PATH() {
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            return FILES_PATH() + "/Unity";

        }
        return PROGRAM_PATH() + "/Unity";
    }

    
}
