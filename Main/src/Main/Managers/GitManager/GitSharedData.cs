/*
 * Reads the update state stored in PlayerPrefs as an enum, two JSON objects and a version name,
 * with defaults when nothing was stored.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Main.Managers.GitManager
{
    public class GitSharedData
    {
        /// <summary>
        /// These are PlayerPrefs keys; the status value is stored as the enum member's name.
        /// </summary>
        public static string GIT_STATUS = "ir.mirenor.appche2.Program.status";
        public static string CHANGES_DATA = "ir.mirenor.appche2.Program.changes";
        public static string ERROR_DATA = "ir.mirenor.appche2.Program.error";
        public static string NEW_VERSION_NAME = "ir.mirenor.appche2.Program.newVersionName";

        public enum GitStatus
        {
            NO_UPDATE,
            UPDATE_PENDING,
            UPDATE_READY,
            UPDATE_NORMAL_ERROR,
            UPDATE_FORCE_INSTALL,
            UPDATE_NORMAL_INSTALL
        }

        public static GitStatus getStatus()
        {
            string status = PlayerPrefs.GetString(GIT_STATUS, GitStatus.NO_UPDATE.ToString());
            // Parsing ignores case and defaults to NO_UPDATE; a stored string that names no member
            // throws ArgumentException.
            return (GitStatus)Enum.Parse(typeof(GitStatus), status, true);
        }

        public static JObject getErrorData()
        {
            // Missing data yields an empty object; stored text that is not a JSON object makes
            // JObject.Parse throw.
            return JObject.Parse(PlayerPrefs.GetString(ERROR_DATA, new JObject().ToString()));
        }

        public static string getNewVersion()
        {
            return PlayerPrefs.GetString(NEW_VERSION_NAME, "-");
        }

        public static JObject getChangesData()
        {
            return JObject.Parse(PlayerPrefs.GetString(CHANGES_DATA, new JObject().ToString()));
        }
    }
}
