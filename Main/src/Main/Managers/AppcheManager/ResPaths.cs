using System.IO;
using Main.Managers.PlatformManager;
using UnityEngine;

namespace Main.Managers.AppcheManager
{
    public class ResPaths {

        public static AndroidPathMode androidPathMode = AndroidPathMode.UNKNOWN;
        
        public enum AndroidPathMode {
            UNKNOWN,
            ASSET,
            FILES
        }
        
        /// <summary>
        /// Set before the setup runs, so the nested EXTERNAL_PATH calls inside it skip the setup
        /// instead of recursing; the setup runs once per process.
        /// </summary>
        private static bool isDirCheck = false;
        public ResPaths() {

        }


        public static string FILES_PATH() {
            string path = null;
            if(Application.platform == RuntimePlatform.Android) {
                    path = "jar:file://" + Application.dataPath + "!/assets";
            }
            if(Application.platform == RuntimePlatform.WindowsEditor) {
                path = "C:/UnityProjects2019/Appche 2/Assets/StreamingAsset";
            }
            if(Application.platform == RuntimePlatform.WindowsPlayer) {
               path = Application.dataPath + "/StreamingAssets";
            }
            // On an unmatched platform this is null; PROGRAM_PATH then gives an empty string and
            // TEMP_PATH gives "/Temp", since C# concatenation treats null as empty.
            return path;
        }
        public static string PROGRAM_PATH() {
            return  FILES_PATH() +string.Empty;
        }

        public static string TEMP_PATH() {
            return  FILES_PATH() +"/Temp";
        }

        public static string UNITY_PATH() {
            // Both branches yield FILES_PATH plus "/Unity".
            if(Application.platform == RuntimePlatform.WindowsEditor) {
                return FILES_PATH() +"/Unity";
            }
            return PROGRAM_PATH() +"/Unity";
        }

        public static string EXTERNAL_PATH() {
            if(Application.platform == RuntimePlatform.WindowsEditor) {
                return "D:/GraphicProjects/NewAppche/External";
            }
            if (Application.platform == RuntimePlatform.WindowsPlayer) {
                return "D:/GraphicProjects/NewAppche/External";
            }
            if (Application.platform == RuntimePlatform.Android) {
                var externalPath = AndroidManager.getExternalStorageDirectory() + "/Appche 2";
                
                if(!isDirCheck) {
                    isDirCheck = true;
                    new DirectoryInfo( EXTERNAL_PATH() +"/Projects").Create();
                    new DirectoryInfo( EXTERNAL_PATH() +"/Plugins").Create();
                    // .nomedia tells Android media scanners to skip the folder;
                    // DirectoryInfo.Create does nothing when a folder already exists.
                    if (!new FileInfo(EXTERNAL_PATH() + "/.nomedia").Exists) {
                        FilesManager.writeText(EXTERNAL_PATH() + "/.nomedia", "NOMEDIA");
                    }
                }
                
                return  externalPath;
            }
            
            
            // Platforms other than Android and Windows get an empty string.
            return string.Empty;
        }
        
    }
}
