/*
 * Bootstraps the app. On Start it loads the Main DLL from under UNITY_PATH and adds that
 * assembly's Main.Managers.AppcheManager.BaseManager as a component on this object. FILES_PATH
 * picks the base folder for each platform, and UNITY_PATH appends "/Unity" to it.
 */
using System.Reflection;
using UnityEngine;

public class TurnOn : MonoBehaviour
{
    private static AndroidPathMode androidPathMode;
    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    public enum AndroidPathMode
    {
        UNKNOWN,
        ASSET,
        FILES
    }

    private void Start()
    {
        startApp();
    }

    public void startApp()
    {
        Assembly managerAssembly = readSrc(appcheManagerPath);
        // Adding a component to an active object runs its Awake at once, so BaseManager's
        // resolution setup happens inside this call.
        gameObject.AddComponent(managerAssembly.GetType("Main.Managers.AppcheManager.BaseManager"));
    }

    public Assembly readSrc(string appPath)
    {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            // Spins on the main thread until the read finishes, blocking the frame.
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
        // Outside Android the path is a file system path, e.g.
        // <dataPath>/StreamingAssets/Unity/Main/Dist/ir.mirenor.appche2.Main.dll in a Windows
        // player.
        return Assembly.LoadFile(path);
    }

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
            path = Application.dataPath + "/StreamingAssets";
        }
        // On any other platform path stays null, and UNITY_PATH then returns just "/Unity",
        // because null concatenates as an empty string.
        return path;
    }

    public static string PROGRAM_PATH()
    {
        return FILES_PATH() + string.Empty;
    }

    public static string UNITY_PATH()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return FILES_PATH() + "/Unity";
        }
        return PROGRAM_PATH() + "/Unity";
    }
}
