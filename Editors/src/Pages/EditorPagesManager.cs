/*
 * Holds one static reference to the current project page, reachable without creating an instance.
 */
using Main.Managers.AppcheManager;
using Main.Managers.PlatformManager;
using Main.Managers.ProjectsManager;
using Main.Managers.ProjectsManager.Converter;
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Page = Main.Managers.ProjectsManager.Page;

namespace ir.mirenor.appche2.Editors.Pages
{
    public class EditorPagesManager
    {
        public static Main.Managers.ProjectsManager.Page currentPage;
    }
}
