/*
 * Mutable holder for a project's settings and pages, made of expression-bodied properties over
 * private fields, with no logic of its own.
 */
using Main.Managers.ProjectsManager.Converter;
using System;
using System.Collections.Generic;

namespace Main.Managers.ProjectsManager
{
    public class Project
    {
        /// <summary>
        /// A new Project defaults to PIC, the zero member.
        /// </summary>
        public enum ProjectType
        {
            PIC,VIDEO,SLIDE, APP, GAME, SITE
        }
        string name;
        string password;
        int version;
        string icon;
        ProjectType type;
        int appcheVersion;
        /// <summary>
        /// Reference fields such as pages and paths stay null until they are assigned.
        /// </summary>
        Page[] pages;
        Dictionary<string, string> paths;
        #region variable propertys

        public Dictionary<string, string> Paths { get => paths; set => paths = value; }
        public string Name { get => name; set => name = value; }
        public string Password { get => password; set => password = value; }
        public int Version { get => version; set => version = value; }
        public string Icon { get => icon; set => icon = value; }
        public ProjectType Type { get => type; set => type = value; }
        public int AppcheVersion { get => appcheVersion; set => appcheVersion = value; }
        public Page[] Pages { get => pages; set => pages = value; }
        #endregion
    }
}
