/*
 * Gives the days of subscription left to a callback taking a message and a day count. The online
 * path asks the server and, on success, saves now plus those days as a binary UTC DateTime in
 * PlayerPrefs. The offline path reads that saved end back and never reports an error.
 */
using System;
using Newtonsoft.Json.Linq;
using StreamingAsset.Unity.Main.Src.Managers.ServerManager;
using UnityEngine;

namespace StreamingAsset.Unity.Main.Src.Managers.FinanceManager
{
    /// <summary>
    /// Days of subscription left: online from the server, offline from the end date the last
    /// online check saved. A negative day count carries an error message.
    /// </summary>
    public class SubscribeManager
    {
        public static string SUBSCRIBE_END = "ir.mirenor.appche2.Subscribe.end";
        public static string CHECK_PATH = "/Main/Managers/UserManager/CheckSubscribe.php";

        public static void init()
        {
        }

        public static void getSubscribeOffline(Action<string, int> onResult)
        {
            // With nothing saved, "0" gives DateTime.MinValue and so 0 days. Otherwise the time
            // left rounds up: 2.3 days gives 3, and a past end is clamped to 0.
            var end = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(SUBSCRIBE_END, "0")));
            onResult(string.Empty, Math.Max(0, (int)Math.Ceiling((end - DateTime.UtcNow).TotalDays)));
        }

        public static void getSubscribeOnline(Action<string, int> onResult)
        {
            ServerManager.ServerManager._instance.requestApiHttp(CHECK_PATH, new WWWForm(), null,
                (code, msg) => onResult(msg, -1),
                result =>
                {
                    JObject json = JObject.Parse(result);
                    if (json["status"].Value<string>().Equals("success"))
                    {
                        int days = json["days"].Value<int>();
                        // The saved end is counted from this device's clock at the time of the
                        // answer.
                        PlayerPrefs.SetString(SUBSCRIBE_END, DateTime.UtcNow.AddDays(days).ToBinary().ToString());
                        PlayerPrefs.Save();
                        onResult(string.Empty, days);
                    }
                    else
                    {
                        onResult(json["error"]["msg"].Value<string>(), -1);
                    }
                });
        }
    }
}
