/*
 * Loads a managed assembly from a Unity folder under the platform's streaming-assets location and
 * attaches its BaseManager type as a component on this object. Start calls startApp, which gets
 * the assembly from readSrc. readSrc builds the full path from UNITY_PATH, which chains through
 * PROGRAM_PATH to FILES_PATH, and chooses how to load it from the path's scheme.
 */
using System.Reflection;
using Main;
using Main.Managers.AppcheManager;
using TMPro;
using UnityEngine;

public class TurnOn : MonoBehaviour
{
    public enum AndroidPathMode
    {
        UNKNOWN ,
        ASSET ,
        FILES ,
    }
    static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;

    string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";
    void Start()
    {
        startApp();
    }
    public void startApp()
    {
        Assembly assemblyAppche = readSrc(appcheManagerPath);
        // The named type must derive from Component for AddComponent to accept it.
        gameObject.AddComponent(assemblyAppche.GetType("Main.Managers.AppcheManager.BaseManager"));
    }
    public Assembly readSrc(string appPath)
    {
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

    /// <summary>
    /// On a platform matching none of the checks, path stays null.
    /// </summary>
    public static string FILES_PATH()
    {
        string path = null;
        if (Application.platform == RuntimePlatform.Android)
        {
            path = "jar:file://" + Application.dataPath + "!/assets";
        }
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            path = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        }
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            path = Application.dataPath+"/StreamingAssets";
        }
        return path;
    }
    public static string PROGRAM_PATH()
    {
        // Appending string.Empty turns a null FILES_PATH into an empty string, so UNITY_PATH then
        // gives just "/Unity".
        return FILES_PATH() + string.Empty;
    }
    /// <summary>
    /// Both branches give the same text. For example, a Windows player whose dataPath is
    /// D:/G/X_Data ends at D:/G/X_Data/StreamingAssets/Unity.
    /// </summary>
    public static string UNITY_PATH()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return (FILES_PATH() + "/Unity");
        }
        return (PROGRAM_PATH() + "/Unity");
    }
}
