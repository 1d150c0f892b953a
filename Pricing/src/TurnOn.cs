/*
 * Bootstraps the app when the scene starts. Start calls startApp, which loads a DLL from a Unity
 * folder under a platform-chosen root and attaches that assembly's BaseManager type to this
 * GameObject as a component. readSrc downloads jar URLs through WWW and loads the bytes, and loads
 * any other path straight from disk.
 */
using System.Reflection;
using ir.mirenor.appche2.Pricing;
using UnityEngine;


public class TurnOn : MonoBehaviour
{
    private static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;

    public enum AndroidPathMode
    {
        UNKNOWN,
        ASSET,
        FILES
    }

    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    void Start()
    {
        startApp();
    }

    public void startApp()
    {

        Assembly assembly = readSrc(appcheManagerPath);

        // The type is looked up by its full namespace-qualified name, so the loaded assembly must
        // contain a Component type with exactly that name.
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
            // The loop spins until the download completes, so the assembly is loaded before
            // readSrc returns.
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }

    /// <summary>
    /// Chooses the root by platform. On any platform other than these three, filePath stays null.
    /// </summary>
    public static string FILES_PATH()
    {
        string filePath = null;
        if (Application.platform == RuntimePlatform.Android)
        {
            filePath = "jar:file://" + Application.dataPath + "!/assets";
        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            filePath = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        }

        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            filePath = Application.dataPath + "/StreamingAssets";
        }
        return filePath;
    }

    public static string PROGRAM_PATH()
    {
        // Concatenating with string.Empty turns a null root into "", so on unlisted platforms
        // UNITY_PATH returns just "/Unity".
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
