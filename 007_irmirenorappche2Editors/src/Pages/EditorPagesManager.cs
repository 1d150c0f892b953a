using ir.mirenor.appche2.Main.Managers.AppcheManager;
using ir.mirenor.appche2.Main.Managers.PlatformManager;
using ir.mirenor.appche2.Main.Managers.ProjectsManager;
using ir.mirenor.appche2.Main.Managers.ProjectsManager.Converter;
using ir.mirenor.appche2.Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Page = ir.mirenor.appche2.Main.Managers.ProjectsManager.Page;

namespace ir.mirenor.appche2.Editors.Pages
{
    /// <summary>
    /// Holds the page being edited as one static shared by all callers.
    /// </summary>
    public class EditorPagesManager
    {
        public static Main.Managers.ProjectsManager.Page currentPage;
    }
}
