/*
 * At startup, this loads a managed assembly from a folder that depends on the platform and
 * attaches one of its types as a component on this object. Start calls startApp. startApp joins
 * UNITY_PATH with a relative file path, loads the assembly through readSrc, and then adds the type
 * it finds by its full name.
 */
using System.Reflection;
using UnityEngine;
using Main.Managers.AppcheManager ;
using Main.Managers.UiManager;

public class TurnOn : MonoBehaviour {

    private static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;

    private string appcheManagerPath  = "/Main/Dist/ir.mirenor.appche2.Main.dll";

    private void Start() {
        startApp();
    }

    public void startApp() {
        Assembly asm = readSrc(appcheManagerPath);
        gameObject.AddComponent(asm.GetType("Main.Managers.AppcheManager.BaseManager"));
    }
    
    public Assembly readSrc(string appPath) {
        string path = UNITY_PATH() + appPath;
        // On Android the path is a jar URL inside the APK, which LoadFile cannot open, so its
        // bytes are read through WWW, as FilesManager.readText reads such paths.
        if (path.StartsWith("jar:")) {
            WWW www = new WWW(path);
            // This loop spins until the request finishes, so the whole load happens inside the
            // calling frame.
            while (!www.isDone) {
            }
            return Assembly.Load(www.bytes);
        }
        return Assembly.LoadFile(path);
    }
    
    public enum AndroidPathMode { UNKNOWN, ASSET, FILES }

    public static string FILES_PATH() {
        // The three checks are independent, and on any other platform the result stays null.
        string path = null;
        if (Application.platform == RuntimePlatform.Android) {
            path = "jar:file://" + Application.dataPath + "!/assets";
        }
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            path = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
        } 
        if (Application.platform == RuntimePlatform.WindowsPlayer) {
            path = Application.dataPath + "/StreamingAssets";
        }
        return path;
    }

    public static string PROGRAM_PATH() {
        return FILES_PATH() + string.Empty;
    }

    /// <summary>
    /// Both branches give the same string because PROGRAM_PATH only appends an empty string. On a
    /// Windows player the result is dataPath plus /StreamingAssets/Unity.
    /// </summary>
    public static string UNITY_PATH() {
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            return FILES_PATH() + "/Unity";
        }
        return PROGRAM_PATH() + "/Unity";
    }
    
   
}
