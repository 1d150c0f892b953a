/*
 * Loads a managed assembly from the app's streaming assets at startup and attaches one of its
 * types to this GameObject as a component. Start calls startApp, which joins UNITY_PATH with a
 * relative DLL path, loads the assembly and looks up the manager type. UNITY_PATH picks its base
 * folder per platform through FILES_PATH and PROGRAM_PATH.
 */
using Main.Managers.AppcheManager;
using UnityEngine;
using System.Reflection;

public class TurnOn : MonoBehaviour
{
    private static TurnOn.AndroidPathMode androidPathMode = TurnOn.AndroidPathMode.UNKNOWN;
    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    // Use this for initialization
    void Start()
    {
        startApp();
    }

    public void startApp()
    {
        Assembly mainAssembly = readSrc(appcheManagerPath);
        // The type is found by its full name in the loaded assembly, and AddComponent then starts
        // that type's Unity lifecycle on this GameObject.
        gameObject.AddComponent(mainAssembly.GetType("Main.Managers.AppcheManager.BaseManager"));
    }

    public Assembly readSrc(string appPath)
    {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            // Spins until the download completes, blocking the calling thread.
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }


    public enum AndroidPathMode
    {
        UNKNOWN,
        ASSET,
        FILES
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

        // On any other platform this stays null, and concatenation treats null as empty, so
        // UNITY_PATH yields just "/Unity".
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
        else
        {
            return PROGRAM_PATH() + "/Unity";
        }
    }

}
