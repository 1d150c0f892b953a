/*
 * Maps the running platform to a short name for Android, the Windows editor and the Windows
 * player.
 */
using UnityEngine;

namespace Main.Managers.PlatformManager
{
    public class PlatformUtils
    {
        public static string getPlatformName()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return "ANDROID";
            }
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                return "EDITOR";
            }
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return "WINDOWS";
            }
            // Any other platform, such as the macOS editor or iOS, yields null.
            return null;
        }
    }
}
