/*
 * Loads a .NET assembly from the platform's streaming-assets folder at startup and attaches one of
 * its component types to this GameObject. Start calls startApp, which passes a relative path to
 * readSrc; readSrc prefixes it with UNITY_PATH, which is built from FILES_PATH through
 * PROGRAM_PATH. Android jar URLs are read through WWW and loaded from bytes, while plain file
 * paths go to Assembly.LoadFile.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TurnOn : MonoBehaviour
{
    public enum AndroidPathMode
    {
        UNKNOWN,
        ASSET,
        FILES,
    }

    private static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;

    private string appcheManagerPath = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    void Start()
    {
        startApp();
    }

    public void startApp()
    {
        System.Reflection.Assembly src = readSrc(appcheManagerPath);
        // The type is looked up by its full name inside the just-loaded assembly, and its Unity
        // callbacks then run on this GameObject.
        gameObject.AddComponent(src.GetType("Main.Managers.AppcheManager.BaseManager"));
    }

    public static string FILES_PATH()
    {
        // Stays null on any platform other than the three checked.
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
        return result;
    }

    public static string PROGRAM_PATH()
    {
        // Appending String.Empty adds nothing, so this returns the same value as FILES_PATH.
        return FILES_PATH() + String.Empty;
    }

    public static string UNITY_PATH()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
            return FILES_PATH() + "/Unity";
        // If FILES_PATH gave null, concatenation treats it as empty and this returns just
        // "/Unity".
        return PROGRAM_PATH() + "/Unity";
    }
    
    public System.Reflection.Assembly readSrc(string appPath)
    {
        // For example, on a Windows player this gives dataPath +
        // "/StreamingAssets/Unity/Main/Dist/ir.mirenor.appche2.Main.dll".
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:"))
        {
            WWW www = new WWW(path);
            // Busy-waits on the calling thread until the read finishes, so the frame stalls
            // meanwhile.
            while (!www.isDone)
            {
            }
            return System.Reflection.Assembly.Load(www.bytes);
        }
        return System.Reflection.Assembly.LoadFile(path);
    }
}
