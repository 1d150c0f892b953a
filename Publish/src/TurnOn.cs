/*
 * Loads a managed assembly from the platform's streaming assets folder and attaches one of its
 * types to this object as a component. Start calls startApp, which builds the path through
 * UNITY_PATH and FILES_PATH. readSrc then loads the assembly from downloaded bytes for Android jar
 * URLs, or straight from disk otherwise.
 */
using UnityEngine;
using System.Reflection;

public class TurnOn : MonoBehaviour
{
    public enum AndroidPathMode
    {
        UNKNOWN,
        ASSET,
        FILES,
    }
    static AndroidPathMode androidPathMode;

    string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    void Start()
    {
        startApp();
    }

    public void startApp()
    {
        Assembly assembly = readSrc(appcheManagerPath);
        // The type is looked up by its full name in the loaded assembly, so the component is
        // attached with no compile-time reference to it.
        gameObject.AddComponent(assembly.GetType("Main.Managers.AppcheManager.BaseManager"));
    }

    public Assembly readSrc(string appPath)
    {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            // The loop waits on the calling thread until the read completes, so Assembly.Load
            // receives the whole byte array.
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }


    public static string FILES_PATH()
    {
        // Stays null on any platform other than the three checked; since null concatenates as
        // empty, UNITY_PATH then yields just "/Unity".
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
        return path;
    }

    public static string PROGRAM_PATH()
    {
        return FILES_PATH() + string.Empty;
    }

    /// <summary>
    /// Both branches give FILES_PATH() plus "/Unity", because PROGRAM_PATH only appends an empty
    /// string.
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
