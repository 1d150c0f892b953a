/*
 * Loads the main program library at launch and attaches its BaseManager type to this object as a
 * component. Start calls startApp, which asks readSrc for the library at UNITY_PATH plus a fixed
 * relative path. readSrc fetches Android jar URLs through WWW and opens other paths directly.
 * FILES_PATH picks the base folder for each platform.
 */
using UnityEngine;

public class TurnOn : MonoBehaviour
{
    public enum AndroidPathMode
    {
        UNKNOWN, ASSET, FILES
    }

    private static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;

    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    void Start()
    {
        startApp();
    }

    public void startApp()
    {
        System.Reflection.Assembly appcheManagerAssembly = readSrc(appcheManagerPath);
        // If the library has no type of this exact name, GetType returns null, AddComponent fails
        // and no manager starts.
        gameObject.AddComponent(appcheManagerAssembly.GetType("Main.Managers.AppcheManager.BaseManager"));
    }

    public System.Reflection.Assembly readSrc(string appPath)
    {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            // Spins until the request finishes, so readSrc returns only after all bytes are in.
            while (!www.isDone)
            {
            }
            return System.Reflection.Assembly.Load(www.bytes);
        }
        return System.Reflection.Assembly.LoadFile(path);
    }

    #region UnityPath

    public static string FILES_PATH()
    {
        // Stays null on platforms other than these three, so UNITY_PATH then yields just "/Unity".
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

        // Gives the same result as the editor branch, because PROGRAM_PATH only appends an empty
        // string.
        return PROGRAM_PATH() + "/Unity";
    }

    #endregion
}
