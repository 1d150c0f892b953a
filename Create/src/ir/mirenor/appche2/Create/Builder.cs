/*
 * Shows a dialog for naming a new project and, when confirmed, creates the project from a plugin.
 * Builder caches the dialog's parts, scales and centres it, reads the plugin package from Data,
 * and attaches NextClick and CancelClick to the footer buttons. NextClick reads the plugin's
 * info.plugin, writes info.project into a new numbered folder under Projects, copies the plugin
 * folder into its Page subfolder, and opens the loading page on that folder. CancelClick and the
 * back press both destroy the dialog through the static createBuilder.
 */
using System;
using System.Collections.Generic;
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using UnityEngine;
using TMPro;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
namespace ir.mirenor.appche2.Create
{
    public class Builder : AppcheBehaviour
    {
        /// <summary>
        /// Start sets this to the most recently started Builder. The click handlers reach the
        /// dialog only through it, so they expect a Builder to have started and not been destroyed.
        /// </summary>
        public static Builder createBuilder;
        private RectTransform bgRectTransform;
        private RectTransform createRectTransform;
        private RectTransform dialogRectTransform;
        private TextMeshPro dialogTitle;
        private RectTransform nextRectTransform;
        private RectTransform cancelRectTransform;
        public TMP_InputField tmpInputField;
        /// <summary>
        /// Must hold the plugin package string before Start runs, because build casts it to string.
        /// A value of any other type makes that cast throw.
        /// </summary>
        public object Data;
        private string pluginPackage;
        void Start()
        {
            createBuilder = this;
            createRectTransform = GetComponent<RectTransform>();
            bgRectTransform = createRectTransform.Find("Bg").GetComponent<RectTransform>();
            dialogRectTransform = createRectTransform.Find("Dialog").GetComponent<RectTransform>();
            dialogTitle = dialogRectTransform.Find("Header/Title").GetComponent<TextMeshPro>();
            nextRectTransform = dialogRectTransform.Find("Footer/Next").GetComponent<RectTransform>();
            cancelRectTransform = dialogRectTransform.Find("Footer/Cancel").GetComponent<RectTransform>();
            // Each lookup depends on the dialog's child hierarchy. A renamed child makes Find
            // return null, and the GetComponent call on it then throws.
            tmpInputField = dialogRectTransform.Find("Body/Field/Field_~/InputCanvas/InputField").GetComponent<TMP_InputField>();
            build();
        }

        public void build()
        {
            // The background is only ever enlarged. At a pageScale of 0.8 it keeps its own scale,
            // while the dialog below still takes 0.8.
            if (ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }

            ScreenManager.changeAnchors(dialogRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            ScreenManager.changePivot(dialogRectTransform, ScreenManager.ReadyPoints.Center);
            dialogRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);

            createRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
            pluginPackage = (string)Data;
            // The package is handed to the Next button here, and that button builds the plugin
            // path from it on click.
            NextClick nextClick = nextRectTransform.gameObject.AddComponent<NextClick>();
            nextClick.pluginPackage = pluginPackage;
           
            cancelRectTransform.gameObject.AddComponent<CancelClick>();
        }

        public override void onBackPress()
        {
            destroy();
        }

        public void destroy()
        {
            Destroy(gameObject);
        }

    }
    public class CancelClick : TouchBehaviour
    {
        // Start is called before the first frame update
        new void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }
        public override void onTouchUp(Vector2 touchPoint)
        {
            // Closes the dialog through the static handle, so it acts on whichever Builder started
            // last.
            Builder.createBuilder.destroy();
        }

    }
    public class NextClick : TouchBehaviour
    {
        public string pluginPackage;
        // Start is called before the first frame update
        new void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }
        public override void onTouchUp(Vector2 touchPoint)
        {
            string pluginPath = ResPaths.EXTERNAL_PATH() + "/Plugins/" + pluginPackage;
            string infoPlugin = FilesManager.readText(pluginPath + "/info.plugin");
            // Parsing starts at the first "{", so any text before the JSON in info.plugin is
            // skipped. A file with no "{" makes IndexOf return -1, and Substring then throws.
            JObject pageInfo = JObject.Parse(infoPlugin.Substring(infoPlugin.IndexOf("{", System.StringComparison.Ordinal)));

            // The project record holds the typed name, fixed version and type values, and the
            // plugin's info as its single page. It also holds one path entry mapping that page's
            // package to /Page, which is the folder the plugin is copied into below.
            JObject projectInfo = new JObject();
            projectInfo["name"] = Builder.createBuilder.tmpInputField.text;
            projectInfo["version"] = 1;
            projectInfo["type"] = "PIC";
            projectInfo["appcheVersion"] = 1;

            JArray pages = new JArray();
            pages.Add(pageInfo);

            projectInfo["pages"] = pages;

            JArray paths = new JArray();
            JObject pathObj = new JObject();
            pathObj["package"] = pageInfo["package"];
            pathObj["path"] = "/Page";

            paths.Add(pathObj);

            projectInfo["paths"] = paths;

            DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Whole seconds since the Unix epoch, e.g. 1,700,000,000; the int cast overflows in
            // 2038.
            int nowSecond = (int)(DateTime.UtcNow - epochStart).TotalSeconds;

            // The folder name is that second count, moved on past a folder already taken, so two
            // projects created within the same second get a folder each.
            while (System.IO.Directory.Exists(ResPaths.EXTERNAL_PATH() + "/Projects/" + nowSecond))
            {
                nowSecond++;
            }
            // Example: if Projects/1700000000 exists and 1700000001 does not, the loop stops at
            // 1700000001 and the project goes there.
            string projectPath = ResPaths.EXTERNAL_PATH() + "/Projects/" + nowSecond;

            var directoryInfo = new System.IO.DirectoryInfo(projectPath);
            directoryInfo.Create();

            FilesManager.writeText(projectPath + "/info.project", projectInfo.ToString());

            // The copy is recursive. Because the Page folder does not exist yet, CopyTo with
            // overwrite turned off meets no existing files here.
            DirectoryCopy(pluginPath, projectPath+"/Page",true);


            // Opens the loading page as the root page and hands it the new project's folder.
            PagesManager.showRootPage("ir.mirenor.appche2.Loading",projectPath, null);
        }

        /// <summary>
        /// Copies the files of sourceDirName into destDirName, creating the destination if needed,
        /// then recurses into each subdirectory when copySubDirs is set. A missing source throws
        /// before anything is created.
        /// </summary>
        static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(sourceDirName);


            if (!dir.Exists)
            {
                throw new System.IO.DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            System.IO.DirectoryInfo[] dirs = dir.GetDirectories();
            // If the destination directory doesn't exist, create it.
            if (!System.IO.Directory.Exists(destDirName))
            {
                System.IO.Directory.CreateDirectory(destDirName);
                
            }

            // Get the files in the directory and copy them to the new location.
            System.IO.FileInfo[] files = dir.GetFiles();
            foreach (System.IO.FileInfo file in files)
            {
                string temppath = System.IO.Path.Combine(destDirName, file.Name);
                // Copy fails with an exception if a file of the same name already exists.
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (System.IO.DirectoryInfo subdir in dirs)
                {
                    string temppath = System.IO.Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
    }

}
