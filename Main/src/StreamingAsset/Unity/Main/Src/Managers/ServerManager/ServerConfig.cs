namespace StreamingAsset.Unity.Main.Src.Managers.ServerManager
{
    public class ServerConfig {
        // The setting APPCHE_SERVER_ROOT, where it is set, points the app at another server.
        public static string SERVER_MAIN_ROOT = System.Environment.GetEnvironmentVariable("APPCHE_SERVER_ROOT") ?? "https://server.example/";
        public static string SERVER_LOCAL_ROOT = "http://"+"127.0.0.1";
        
        /// <summary>
        /// SERVER_MAIN_ROOT already ends with a slash, so this URL has a doubled slash.
        /// </summary>
        public static string SERVER_COMPONENTS_FOLDER = SERVER_MAIN_ROOT+"/Components";
        

    }
}
