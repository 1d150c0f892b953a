/*
 * Bootstraps the app by loading the main managers DLL from a platform-specific folder and
 * attaching its BaseManager type as a component on this object. Start calls startApp, which
 * resolves the path with UNITY_PATH, loads the assembly with readSrc and adds the component by its
 * type name.
 */
using System.Reflection;
using UnityEngine;

public class TurnOn : MonoBehaviour
{
    static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;
    public enum AndroidPathMode
    {
        UNKNOWN, ASSET, FILES
    }

    // Start is called before the first frame update
    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";
    void Start()
    {
        startApp();
    }

    public void startApp()
    {
        Assembly assembly = readSrc(appcheManagerPath);

        // The type is looked up by full name from the loaded assembly; if it is not found, GetType
        // returns null.
        transform.gameObject.AddComponent(assembly.GetType("Main.Managers.AppcheManager.BaseManager"));

    }

    public Assembly readSrc(string appPath)
    {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            // Waits synchronously until the download finishes, blocking the frame.
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }

    /// <summary>
    /// Returns the asset root for Android, the Windows editor and macOS players; on any other
    /// platform it returns null.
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
        if(Application.platform == RuntimePlatform.OSXPlayer)
        {
            path = Application.dataPath + "/StreamingAssets";
        }

        return path;
    }
    public static string PROGRAM_PATH()
    {
        return FILES_PATH() + "";
    }



    public static string UNITY_PATH()
    {
        // Both branches append /Unity; they differ only in going through PROGRAM_PATH, which
        // returns FILES_PATH unchanged.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return FILES_PATH() + "/Unity";
        }
        else
        {
            return PROGRAM_PATH() + "/Unity";
        }
    }



}
