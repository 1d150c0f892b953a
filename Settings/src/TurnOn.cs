/*
 * At startup, loads a managed assembly from a platform-dependent assets folder and attaches its
 * BaseManager type as a component on this same game object. The full path is UNITY_PATH() plus a
 * relative path. On Android it is a jar URL inside the APK, read as bytes; on other platforms the
 * file is loaded directly from disk.
 */
using Main.Managers.AppcheManager;
using System.Reflection;
using UnityEngine;


public class TurnOn : MonoBehaviour
{



    public enum AndroidPathMode
    {

        UNKNOWN,
        ASSET,
        FILES


    }
    private static AndroidPathMode androidPathMode;
    /// <summary>
    /// Relative to UNITY_PATH(). On a Windows player this resolves to dataPath +
    /// "/StreamingAssets/Unity/Main/Dist/...".
    /// </summary>
    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    private void Start()
    {
        startApp();
    }


    public void startApp()
    {
        Assembly managerSrc = readSrc(appcheManagerPath);

        // The type is looked up by its full name, so both the namespace and the class name must
        // match the loaded assembly exactly.
        gameObject.AddComponent(managerSrc.GetType("Main.Managers.AppcheManager.BaseManager"));



    }


    public Assembly readSrc(string appPath)
    {

        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            // Spins until the request completes so the bytes are available before this method
            // returns.
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }


    /// <summary>
    /// Returns null on any platform other than Android, the Windows editor and the Windows player.
    /// </summary>
    public static string FILES_PATH()
    {
        string result = null;
        if (Application.platform == RuntimePlatform.Android)
        {
            result = "jar:file://" + Application.dataPath + "!/assets";
        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {

            result = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        }


        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {

            result = Application.dataPath + "/StreamingAssets";
        }



        return result;

    }


    public static string PROGRAM_PATH()
    {
        return FILES_PATH() + string.Empty;
    }
    /// <summary>
    /// On a platform with no folder, null + "/Unity" gives just "/Unity".
    /// </summary>
    public static string UNITY_PATH()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return FILES_PATH() + "/Unity";
        }

        return PROGRAM_PATH() + "/Unity";


    }
}
