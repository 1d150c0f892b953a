/*
 * Loads a managed assembly at startup from a platform-specific streaming-assets folder and
 * attaches its "Main.Managers.AppcheManager.BaseManager" type to this game object as a component.
 * The path is built from UNITY_PATH() plus the relative path. On Android the result is a jar URL,
 * so the bytes are read first and loaded from memory. On other platforms the assembly is loaded
 * straight from the file.
 */
using System.Reflection;
using UnityEngine;

public class TurnOn : MonoBehaviour
{
    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";
    public enum AndroidPathMode
    {
        UNKNOWN,
        ASSET,
        FILES
    }

    static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;

    void Start()
    {
        startApp();
    }

    public void startApp()
    {
        var mainAssembly = readSrc(appcheManagerPath);
        // The type is looked up by its full name inside the assembly just loaded, so the
        // component's code comes from the loaded file rather than from this project.
        this.gameObject.AddComponent(mainAssembly.GetType("Main.Managers.AppcheManager.BaseManager"));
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


    public static string FILES_PATH()
    {
        // On any platform other than the three below this stays null, and null concatenates as
        // empty, so UNITY_PATH() returns just "/Unity".
        string filesPath = null;

        if (Application.platform == RuntimePlatform.Android)
        {
            // Application.dataPath is the APK on Android, and the "!/assets" jar suffix addresses
            // the assets folder inside it.
            filesPath = "jar:file://" + Application.dataPath + "!/assets";
        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            filesPath = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        }

        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            filesPath = Application.dataPath + "/StreamingAssets";
        }

        return filesPath;
    }

    public static string PROGRAM_PATH()
    {
        return FILES_PATH() + string.Empty;
    }

    public static string UNITY_PATH()
    {
        // PROGRAM_PATH() only appends an empty string, so both branches give the same FILES_PATH()
        // + "/Unity" result.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return FILES_PATH() + "/Unity";
        }

        return PROGRAM_PATH() + "/Unity";
    }
}
