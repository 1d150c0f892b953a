/*
 * Loads a managed assembly from the platform's asset folder when the scene starts and attaches one
 * of its types as a component on this object. Start calls startApp, which hands a relative path to
 * readSrc. readSrc prefixes that path with UNITY_PATH, which appends /Unity to a base folder that
 * FILES_PATH picks for the current platform. It then loads the assembly from its bytes for jar
 * URLs, or straight from disk otherwise.
 */
using System.Reflection;
using UnityEngine;

public class TurnOn : MonoBehaviour
{
    public enum AndroidPathMode
    {
        UNKNOWN = 0,
        ASSET = 1,
        FILES = 2
    }

    static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;

    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    void Start()
    {
        startApp();
    }

    public void startApp()
    {
        Assembly assembly = readSrc(appcheManagerPath);

        // The full type name must match a type inside the loaded assembly, otherwise GetType
        // yields null.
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
        // The platform checks are separate ifs. On any platform other than these three, path stays
        // null, and UNITY_PATH's concatenation then gives just "/Unity", since C# joins a null
        // string as empty.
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

    public static string UNITY_PATH()
    {
        // Both branches give the same result, because PROGRAM_PATH adds nothing to FILES_PATH. For
        // example, a Windows player gets dataPath + "/StreamingAssets/Unity".
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return FILES_PATH() + "/Unity";
        }
        return PROGRAM_PATH() + "/Unity";
    }
    
    
}
