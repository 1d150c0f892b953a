using UnityEngine;

namespace StreamingAsset.Unity.Main.Src.Managers.FinanceManager
{
    /// <summary>
    /// Keeps the user id the server gave this device.
    /// </summary>
    public class AccountManager
    {
        public static string USER_ID = "ir.mirenor.appche2.Account.userId";

        public static string getUserId()
        {
            return PlayerPrefs.GetString(USER_ID, null);
        }

        public static void setUserId(string userId)
        {
            PlayerPrefs.SetString(USER_ID, userId);
            PlayerPrefs.Save();
        }
    }
}
