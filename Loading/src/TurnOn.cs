/*
 * Loads a program assembly at startup and attaches one of its types to this GameObject as a
 * component. Start calls startApp, which asks readSrc for the assembly at a path built by
 * UNITY_PATH. FILES_PATH picks the root by platform: a jar URL inside the APK on Android, a fixed
 * folder in the Windows editor, or StreamingAssets in a Windows player.
 */
using System.Reflection;
using UnityEngine;
using Main;


 public class TurnOn : MonoBehaviour
{
    #region androidPathMode
    public enum AndroidPathMode
    {
        UNKNOWN,
        ASSET,
        FILES
    }

    private static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;
    #endregion


    /// <summary>
    /// Appended to UNITY_PATH; in a Windows player this gives dataPath +
    /// "/StreamingAssets/Unity/Main/Dist/ir.mirenor.appche2.Main.dll".
    /// </summary>
    string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";
    // Start is called before the first frame update
    void Start()
    {
        startApp();
    }

    public void startApp()
    {
        Assembly appcheManagerAssembly = readSrc(appcheManagerPath);
        gameObject.AddComponent(appcheManagerAssembly.GetType("Main.Managers.AppcheManager.BaseManager"));

    }

    public Assembly readSrc(string appPath)
    {

        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            // Blocks the frame until the whole file is read, so Load gets complete bytes.
            while (!www.isDone)
            {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }



    public static string FILES_PATH()
    {
        string result = null;

        if (Application.platform == RuntimePlatform.Android)
        {
            result = "jar:file://" + Application.dataPath + "!/assets";
        }
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            result = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        }
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            result = Application.dataPath + "/StreamingAssets";
        }
        // On any other platform this stays null, and UNITY_PATH then yields just "/Unity".
        return result;

    }

    public static string PROGRAM_PATH()
    {
        return FILES_PATH() + string.Empty;
    }

    /// <summary>
    /// PROGRAM_PATH appends an empty string, so both branches give FILES_PATH() + "/Unity".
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
