/*
 * Loads a managed assembly from a platform-dependent folder and attaches one of its types to this
 * GameObject as a component when the object starts. startApp passes a relative path to readSrc,
 * which prefixes it with UNITY_PATH; that path comes from FILES_PATH, either directly or through
 * PROGRAM_PATH. On Android the path is a jar URL inside the package, so the bytes are fetched
 * instead of opened as a file.
 */
using System.Reflection;
using UnityEngine;
using static UnityEngine.Application;

public class TurnOn : MonoBehaviour
{
    private static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;

    public enum AndroidPathMode
    {
        UNKNOWN = 0,
        ASSET = 1,
        FILES = 2
    }


    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    private void Start()
	{
        startApp();
    }

    public void startApp()
    {
        var manager = readSrc(appcheManagerPath);
        // Assembly.GetType returns null when no type has this full name, so the name must match a
        // type in the loaded assembly.
        gameObject.AddComponent(manager.GetType("Main.Managers.AppcheManager.BaseManager"));
    }

    public Assembly readSrc(string appPath)
    {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            // The loop blocks until the download finishes, so readSrc hands back a loaded assembly
            // synchronously.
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
        if (platform == RuntimePlatform.Android)
        {
            // Building a "jar:" prefix here is what routes readSrc into its WWW branch.
            path = "jar:file://" + dataPath + "!/assets";
        }
        if (platform == RuntimePlatform.WindowsEditor)
        {
            path = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        }
        if (platform == RuntimePlatform.WindowsPlayer)
        {
            path = dataPath + "/StreamingAssets";
        }
        // On any platform other than these three, path stays null; UNITY_PATH then yields just
        // "/Unity".
        return path;
    }

    public static string PROGRAM_PATH()
    {
        return FILES_PATH() + string.Empty;
    }

    //<summary>
    //アセット格納ディレクトリパス取得
    //</summary>
    public static string UNITY_PATH()
    {
        // Both branches give the same string, since PROGRAM_PATH only appends an empty string to
        // FILES_PATH.
        if (platform == RuntimePlatform.WindowsEditor) { return FILES_PATH() + "/Unity"; }
        return PROGRAM_PATH() + "/Unity";
    }
}
