/*
 * Loads an assembly from a "Unity" folder under the platform's asset root when this object starts,
 * and attaches the manager component it contains to the same GameObject. FILES_PATH picks the root
 * by platform, and UNITY_PATH appends "/Unity". readSrc then reads the bytes through WWW when the
 * path is a jar URL, or opens the file directly otherwise.
 */
using UnityEngine;
using System.Reflection;

public class TurnOn : MonoBehaviour
{
    public enum AndroidPathMode
    {
        UNKNOWN,
        ASSET,
        FILES
    };

    static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;
    string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    void Start()
    {
        startApp();
    }

    public void startApp()
    {
        Assembly assembly = readSrc(appcheManagerPath);
        // The type is looked up by its namespace-qualified name, so the manager is attached only
        // if the loaded assembly defines exactly that name.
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
            // Blocks the calling thread until the download finishes, so readSrc can return the
            // assembly synchronously.
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }

    /// <summary>
    /// The three platform checks are independent, so any other platform gets null, and UNITY_PATH
    /// then yields just "/Unity".
    /// </summary>
    public static string FILES_PATH()
    {
        string retPath = null;

        if (Application.platform == RuntimePlatform.Android)
        {
            retPath = "jar:file://" + Application.dataPath + "!/assets";
        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            retPath = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        }

        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            retPath = Application.dataPath + "/StreamingAssets";
        }
        return retPath;
    }

    public static string PROGRAM_PATH()
    {
        return FILES_PATH() + "";
    }

    /// <summary>
    /// Both branches produce FILES_PATH() + "/Unity", since PROGRAM_PATH appends an empty string.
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
