using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

public class TurnOn : MonoBehaviour
{
    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";
    public enum AndroidPathMode { UNKNOWN, ASSET, FILES };
    private static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;

    // Start is called before the first frame update
    void Start()
    {
        startApp();
    }

    public void startApp()
    {
        Assembly appcheManager = readSrc(appcheManagerPath);
        // The type name must exist in the loaded assembly, or GetType returns null.
        gameObject.AddComponent(appcheManager.GetType("Main.Managers.AppcheManager.BaseManager"));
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
        // On other platforms the path stays null, and concatenating onto null yields only the
        // suffix, for example just /Unity.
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
        return FILES_PATH() + "";
    }

    public static string UNITY_PATH()
    {
        // Both branches append /Unity to the same base, because PROGRAM_PATH returns FILES_PATH
        // unchanged.
        if (Application.platform == RuntimePlatform.WindowsEditor)
            return FILES_PATH() + "/Unity";
        else
            return PROGRAM_PATH() + "/Unity";
    }
}
