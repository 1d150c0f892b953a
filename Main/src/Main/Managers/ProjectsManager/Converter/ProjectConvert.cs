/*
 * Loads a project from its folder. info.project is parsed into a Project whose package paths are
 * resolved first, and each page is then built through PageConverter. init must run first so the
 * converters' prefabs are loaded.
 */
using System;
using System.Collections.Generic;
using Main.Managers.AppcheManager;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Main.Managers.ProjectsManager.Converter
{
    public class ProjectConvert
    {
        /// <summary>
        /// Holds the getTime timestamp from the previous call.
        /// </summary>
        public static long lastTime = 0;

        public ProjectConvert()
        {
        }

        public static void init()
        {
            // Loads the prefabs that PageConverter and ImageConvert instantiate, so this must run
            // before convertPath.
            PageConverter.init();
            TextConvert.init();
            ImageConvert.init();
        }

        public static Project convertPath(string projectPath)
        {
            string projectString = FilesManager.readText(projectPath + "/info.project");


            return convert(projectPath, JObject.Parse(projectString));
        }

        public static long getTime()
        {
            // Counts milliseconds within the current UTC hour, so the value wraps every hour.
            // Example: a call at 59:59.900 (3,599,900) followed by one at 00:00.100 (100) returns
            // -3,599,800.
            long now = DateTime.UtcNow.Millisecond + (DateTime.UtcNow.Second * 1000) +
                       (DateTime.UtcNow.Minute * 60 * 1000);
            long delta = now - lastTime;
            lastTime = now;
            // Converted to a whole count of 2.5 ms steps, capped at 50 by the loop.
            int max = (int) (delta / 2.5f);
            string output = string.Empty;
            for (var i = 0; i < Math.Min(max, 50); i++)
            {
                output = output + "@";
            }

            return delta;
        }

        private static Project convert(string projectPath, JObject apchProjectJson)
        {
            Project project = new Project();
            project.Name = apchProjectJson["name"].Value<String>();
            project.Version = apchProjectJson["version"].Value<int>();
            // Enum.Parse is case-sensitive here and throws if the type name is not a ProjectType
            // member.
            project.Type = (Project.ProjectType) Enum.Parse(typeof(Project.ProjectType),
                apchProjectJson["type"].Value<String>());
            // Paths are built before the pages because each page looks up its folder by package.
            project.Paths = getPaths(apchProjectJson["paths"].Value<JArray>());
            project.Pages = getPages(projectPath, apchProjectJson["pages"].Value<JArray>(), project.Paths);

            return project;
        }

        private static Page[] getPages(string projectPath, JArray pagesJArray, Dictionary<string, string> paths)
        {
            Page[] pages = new Page[pagesJArray.Count];
            for (var i = 0; i < pagesJArray.Count; i++)
            {
                JObject pageObject = pagesJArray[i].Value<JObject>();
                pages[i] = PageConverter.convert(projectPath,
                    pageObject,
                    paths[pageObject["package"].Value<string>()],
                    null,true);
            }

            return pages;
        }


        public static Dictionary<string, string> getPaths(JArray pathsJArray)
        {
            Dictionary<string, string> paths = new Dictionary<string, string>();
            for (var i = 0; i < pathsJArray.Count; i++)
            {
                JObject pathObject = pathsJArray[i].Value<JObject>();
                // If a package appears more than once, its last entry wins.
                paths[pathObject["package"].Value<string>()] = pathObject["path"].Value<string>();
            }

            return paths;
        }
    }
}
