/*
 * On a click, writes the Android log to appche2.txt in a Log folder under the external path. It
 * then passes that file, as a file URL, to the share call.
 */
using System.IO;
using Main.Managers.AppcheManager;
using Main.Managers.PlatformManager;
using UnityEngine;

namespace ir.mirenor.appche2.Log {
    public class ReportClick : Main.Managers.UiManager.TouchBehaviour {

        void Start() {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint) {
            string logPath = ResPaths.EXTERNAL_PATH() + "/Log";
            // DirectoryInfo.Create does nothing if the folder already exists, so repeated reports
            // reuse it.
            new DirectoryInfo(logPath).Create();

            string log = AndroidManager.getLog();

            // Uses a fixed file name, so each report overwrites the previous one.
            string filePath = logPath + "/appche2.txt";
            FilesManager.writeText(filePath, log);
            AndroidManager.shareLog("file://" + filePath);
        }
    }
}
