/*
 * Boots the app by loading a managed assembly from the platform's streaming-assets folder and
 * attaching one of its types as a component on this object. Start calls startApp, which builds the
 * full path through UNITY_PATH and readSrc, then adds BaseManager; the path helpers pick a root
 * folder by runtime platform.
 */
using System.Reflection;
using UnityEngine;

public class TurnOn : MonoBehaviour
{
    private static AndroidPathMode androidPathMode;

    /*Fields*/
    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    /*Methodes*/

    private void Start()
    {
        startApp();
    }

    public void startApp()
    {
        Assembly assembly = readSrc(appcheManagerPath);
        // AddComponent gets null and fails if the loaded assembly has no type with this exact
        // namespace-qualified name.
        this.gameObject.AddComponent(assembly.GetType("Main.Managers.AppcheManager.BaseManager"));
    }

    public Assembly readSrc(string appPath)
    {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            // Busy-waits on the main thread until the read completes, so this call blocks the
            // frame.
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }

    public enum AndroidPathMode
    {
        UNKNOWN, ASSET, FILES
    }

    public static string FILES_PATH()
    {
        // Stays null on any platform other than the three checked; concatenating then treats null
        // as empty, so UNITY_PATH yields just "/Unity".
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

    public static string UNITY_PATH()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return FILES_PATH() + "/Unity";
        }
        return PROGRAM_PATH() + "/Unity";
    }
}
