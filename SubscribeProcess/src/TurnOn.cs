/*
 * At startup, loads a managed assembly from a DLL stored under the platform's streaming-assets
 * "Unity" folder and attaches a component of one of its types to this GameObject. Start calls
 * startApp, which uses readSrc to load the assembly from a path built by the chain FILES_PATH,
 * PROGRAM_PATH, UNITY_PATH.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

public class TurnOn : MonoBehaviour
{
    public enum AndroidPathMode
    {
        UNKNOWN, ASSET, FILES,
    }

    private static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;

    /// <summary>
    /// Appended to UNITY_PATH, so in a Windows player this resolves to dataPath +
    /// "/StreamingAssets/Unity/Main/Dist/" followed by the DLL name.
    /// </summary>
    string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    void Start()
    {
        startApp();
    }

    public void startApp()
    {
        Assembly assembly = readSrc(appcheManagerPath);

        // The type is looked up by its full name inside the loaded assembly, and adding it lets
        // Unity run that component's own lifecycle methods.
        gameObject.AddComponent(assembly.GetType("Main.Managers.AppcheManager.BaseManager"));

        return;
    }

    public Assembly readSrc(string appPath)
    {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            // The loop spins until the download has finished, because the bytes are only complete
            // after isDone turns true.
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }

    /// <summary>
    /// Returns null on any platform other than Android, the Windows editor and a Windows player,
    /// since output is only assigned in those three branches.
    /// </summary>
    public static string FILES_PATH()
    {
        string output = null;

        // Android Build Path
        if (Application.platform == RuntimePlatform.Android)
        {
            output = "jar:file://" + Application.dataPath + "!/assets";
        }

        // Windows Editor Path
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            output = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        }

        // Windows Build Path
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            output = Application.dataPath + "/StreamingAssets";
        }

        return output;
    }

    public static string PROGRAM_PATH()
    {
        return FILES_PATH() + string.Empty;
    }

    public static string UNITY_PATH()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor) return FILES_PATH() + "/Unity";

        return PROGRAM_PATH() + "/Unity";
    }
}
