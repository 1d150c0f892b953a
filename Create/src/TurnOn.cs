/*
 * Boots the app by loading a managed assembly from the platform's files folder and attaching a
 * type from it to this object as a component. Start calls startApp. startApp builds the path
 * through UNITY_PATH and FILES_PATH, loads the assembly from bytes fetched with WWW or straight
 * from disk, and adds the named manager type.
 */
using System.Reflection;
using UnityEngine;

public class TurnOn : MonoBehaviour
{
    public enum AndroidPathMode
    {
        UNKNOWN, ASSET, FILES
    }
    private static AndroidPathMode androidPathMode;

private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    private void Start()
    {
        startApp();
    }

    public void startApp()
    {
        Assembly assembly=readSrc(appcheManagerPath);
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
            // Blocks the calling thread until WWW has finished, so Assembly.Load receives the
            // complete file.
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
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

        return path;
    }

    public static string PROGRAM_PATH()
    {
        return FILES_PATH() + string.Empty;
    }

    /// <summary>
    /// Both branches give FILES_PATH() plus "/Unity", because PROGRAM_PATH appends only an empty
    /// string. On a platform that FILES_PATH does not handle, it returns null, and the result is
    /// just "/Unity".
    /// </summary>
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
