/*
 * Opens UI pages by id. init finds the scene object named "Root" and fills a table from page ids
 * to page folders. buildPage reads a folder's info.plugin JSON, turns it into a Page through
 * PageConverter and places its view. startPage attaches the page's Builder component and hands it
 * data and a result callback by reflection. showRootPage and addSubPage combine the two: the first
 * offsets the page to the top-left, and the second parents it under a given transform. hideAll
 * destroys or deactivates the root's children.
 */
using Main.Managers.ProjectsManager;
using Main.Managers.ProjectsManager.Converter;
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Main.Managers.AppcheManager
{
    public class PagesManager : MonoBehaviour
    {
        /// <summary>
        /// Maps page ids to folder paths relative to ResPaths.UNITY_PATH(). Every show method
        /// indexes it directly, so an unknown id throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, string> idToPathPage = new Dictionary<string, string>() { };
        public static GameObject rootGameObject;
        /// <summary>
        /// Name of the JSON file inside each page folder that describes the page.
        /// </summary>
        private static string dataRelativePath = "/info.plugin";

        public static void init()
        {
            // If several root objects are named "Root", the last one wins; if none is,
            // rootGameObject stays null and hideAll throws NullReferenceException.
            foreach (var rootGameObject in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                if (rootGameObject.name.Equals("Root"))
                {
                    PagesManager.rootGameObject = rootGameObject;
                }
            }

            var unityPath = ResPaths.UNITY_PATH();

            // Every id maps to the folder of the same short name under /Components, e.g.
            // ir.mirenor.appche2.Home to /Components/Home.
            idToPathPage["ir.mirenor.appche2.Splash"] = "/Components/Splash";
            idToPathPage["ir.mirenor.appche2.Menu"] = "/Components/Menu";
            idToPathPage["ir.mirenor.appche2.Home"] = "/Components/Home";
            idToPathPage["ir.mirenor.appche2.Types"] = "/Components/Types";
            idToPathPage["ir.mirenor.appche2.PluginDetails"] = "/Components/PluginDetails";
            idToPathPage["ir.mirenor.appche2.Projects"] = "/Components/Projects";
            idToPathPage["ir.mirenor.appche2.Editors"] = "/Components/Editors";
            idToPathPage["ir.mirenor.appche2.Sample"] = "/Components/Sample";
            idToPathPage["ir.mirenor.appche2.Update"] = "/Components/Update";
            idToPathPage["ir.mirenor.appche2.Poster"] = "/Components/Poster";
            idToPathPage["ir.mirenor.appche2.Create"] = "/Components/Create";
            idToPathPage["ir.mirenor.appche2.Templates"] = "/Components/Templates";
            idToPathPage["ir.mirenor.appche2.ImageSelect"] = "/Components/ImageSelect";
            idToPathPage["ir.mirenor.appche2.ImageList"] = "/Components/ImageList";
            idToPathPage["ir.mirenor.appche2.Publish"] = "/Components/Publish";
            idToPathPage["ir.mirenor.appche2.Delete"] = "/Components/Delete";
            idToPathPage["ir.mirenor.appche2.Download"] = "/Components/Download";
            idToPathPage["ir.mirenor.appche2.MorePlugins"] = "/Components/MorePlugins";
            idToPathPage["ir.mirenor.appche2.Options"] = "/Components/Options";
            idToPathPage["ir.mirenor.appche2.Log"] = "/Components/Log";
            idToPathPage["ir.mirenor.appche2.Permission"] = "/Components/Permission";
            idToPathPage["ir.mirenor.appche2.CopyRight"] = "/Components/CopyRight";
            idToPathPage["ir.mirenor.appche2.Loading"] = "/Components/Loading";
            idToPathPage["ir.mirenor.appche2.ContentWarning"] = "/Components/ContentWarning";
            idToPathPage["ir.mirenor.appche2.CreditGuide"] = "/Components/CreditGuide";
            idToPathPage["ir.mirenor.appche2.Pricing"] = "/Components/Pricing";
            idToPathPage["ir.mirenor.appche2.SubscribeProcess"] = "/Components/SubscribeProcess";
            idToPathPage["ir.mirenor.appche2.Invoice"] = "/Components/Invoice";
            idToPathPage["ir.mirenor.appche2.Error"] = "/Components/Error";
            idToPathPage["ir.mirenor.appche2.Guarantee"] = "/Components/Guarantee";
            idToPathPage["ir.mirenor.appche2.Tree"] = "/Components/Tree";
            idToPathPage["ir.mirenor.appche2.Settings"] = "/Components/Settings";
            idToPathPage["ir.mirenor.appche2.Gestures"] = "/Components/Gestures";
        }

        public static void hideAll()
        {
            // Destroy takes effect only at the end of the frame, so childCount and the child
            // indices stay stable during this loop.
            for (int i = 0; i < rootGameObject.transform.childCount; i++)
            {
                // Children named exactly "Editor_" are kept but deactivated; all others are
                // destroyed.
                if (!rootGameObject.transform.GetChild(i).name.Equals("Editor_"))
                {
                    Destroy(rootGameObject.transform.GetChild(i).gameObject);
                }
                else
                {
                    rootGameObject.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A root page is built without a parent transform and then started with the caller's data
        /// and result callback.
        /// </summary>
        public static Page showRootPage(string pageId, object data, Action<object> result = null)
        {
            var page = buildPage(idToPathPage[pageId], null);
            startPage(page, ResPaths.UNITY_PATH() + idToPathPage[pageId], data, result, false);
            return page;
        }

        public static Page showRootPage(string pageId)
        {
            var page = PagesManager.buildPage(idToPathPage[pageId], null);
            startPage(page, ResPaths.UNITY_PATH() + idToPathPage[pageId], null, null, false);
            return page;
        }

        /// <summary>
        /// A sub page's view is parented under subRoot before its builder starts.
        /// </summary>
        public static Page addSubPage(string pageId, Transform subRoot, object data, Action<object> result)
        {
            var page = buildPage(idToPathPage[pageId], subRoot);
            startPage(page, ResPaths.UNITY_PATH() + idToPathPage[pageId], data, result, false);
            return page;
        }

        public static Page addSubPage(string pageId, Transform subRoot)
        {
            var page = buildPage(idToPathPage[pageId], subRoot);
            startPage(page, ResPaths.UNITY_PATH() + idToPathPage[pageId], null, null, false);
            return page;
        }

        /// <summary>
        /// pagePath is relative, like "/Components/Home"; the same string goes to PageConverter and
        /// is checked for page names below.
        /// </summary>
        public static Page buildPage(string pagePath, Transform subRoot)
        {
            string pageString = FilesManager.readText(ResPaths.UNITY_PATH() + pagePath + dataRelativePath);

            Page page = PageConverter.convert(ResPaths.UNITY_PATH(), JObject.Parse(pageString), pagePath, subRoot, false);

            if (subRoot != null)
            {
                // The false argument keeps the view's local position, so the view ends up placed
                // relative to subRoot.
                page.View.transform.SetParent(subRoot, false);
            }
            else
            {
                // Moves a root page left and up by half the page size, e.g. a 1080x1920 page lands
                // at (-540, 960), keeping its own z.
                page.View.transform.localPosition = new Vector3(-ScreenManager.pageWidth / 2, ScreenManager.pageHeight / 2, page.View.transform.localPosition.z);
            }

            Vector3 position = page.View.transform.localPosition;

            // Each check is a substring test, and later matches overwrite earlier ones, so a path
            // containing two names gets the z of the later check. Pages that match none, such as
            // Splash or Types, keep the z set above.
            if (pagePath.Contains("Home"))
            {
                position = new Vector3(position.x, position.y, -50);
            }
            if (pagePath.Contains("Menu"))
            {
                position = new Vector3(position.x, position.y, -20);
            }
            if (pagePath.Contains("Projects"))
            {
                position = new Vector3(position.x, position.y, -100);
            }
            if (pagePath.Contains("Download"))
            {
                position = new Vector3(position.x, position.y, -400);
            }
            if (pagePath.Contains("Delete"))
            {
                position = new Vector3(position.x, position.y, -700);
            }
            if (pagePath.Contains("Create"))
            {
                position = new Vector3(position.x, position.y, -500);
            }
            if (pagePath.Contains("CopyRight"))
            {
                position = new Vector3(position.x, position.y, -8000);
            }
            if (pagePath.Contains("ContentWarning"))
            {
                position = new Vector3(position.x, position.y, -700);
            }
            if (pagePath.Contains("Log"))
            {
                position = new Vector3(position.x, position.y, -700);
            }
            if (pagePath.Contains("Loading"))
            {
                position = new Vector3(position.x, position.y, -8000);
            }
            if (pagePath.Contains("MorePlugins"))
            {
                position = new Vector3(position.x, position.y, -300);
            }
            if (pagePath.Contains("Publish"))
            {
                position = new Vector3(position.x, position.y, -7000);
            }
            if (pagePath.Contains("Tree"))
            {
                position = new Vector3(position.x, position.y, -7000);
            }
            if (pagePath.Contains("Settings"))
            {
                position = new Vector3(position.x, position.y, -7000);
            }
            if (pagePath.Contains("Gestures"))
            {
                position = new Vector3(position.x, position.y, -9000);
            }
            if (pagePath.Contains("SubscribeProcess"))
            {
                position = new Vector3(position.x, position.y, -9000);
            }
            if (pagePath.Contains("Pricing"))
            {
                // Pricing, CreditGuide, Invoice, Error and Guarantee all share -9500, the most
                // negative value set here.
                position = new Vector3(position.x, position.y, -9500);
            }
            if (pagePath.Contains("CreditGuide"))
            {
                position = new Vector3(position.x, position.y, -9500);
            }
            if (pagePath.Contains("Invoice"))
            {
                position = new Vector3(position.x, position.y, -9500);
            }
            if (pagePath.Contains("Error"))
            {
                position = new Vector3(position.x, position.y, -9500);
            }
            if (pagePath.Contains("Guarantee"))
            {
                position = new Vector3(position.x, position.y, -9500);
            }

            page.View.transform.localPosition = position;
            return page;
        }

        /// <summary>
        /// The show methods all pass isPlugin false, while a direct call defaults to true and so
        /// always loads the builder from the DLL.
        /// </summary>
        public static void startPage(Page page, string pagePath, object data = null, object result = null, bool isPlugin = true)
        {
            // The builder class is named "<Package>.Builder", e.g. package "a.b" gives type
            // "a.b.Builder", loaded from "a.b.dll".
            var builderTypeName = page.Package + ".Builder";
            Debug.Log("page : " + pagePath);
            Type builderType;
            if (Application.platform == RuntimePlatform.WindowsEditor && isPlugin == false)
            {
                // In the Windows editor, non-plugin builders are looked up with Type.GetType,
                // which searches only the calling assembly and the core library when the name has
                // no assembly part.
                builderType = Type.GetType(builderTypeName);
            }
            else
            {
                // On other platforms, and for plugins, the builder comes from
                // <pagePath>/Dist/<Package>.dll, with backslashes turned into forward slashes.
                var filePath = pagePath + "/Dist/" + page.Package + ".dll";
                filePath = filePath.Replace("\\", "/");
                Assembly builderAssembly = CompilerManager.assignScript(filePath);
                builderType = builderAssembly.GetType(builderTypeName);
            }
            // The type lookup and AddComponent run outside the try, so their failures reach the
            // caller.
            Component newPage = page.View.AddComponent(builderType);
            try
            {
                // Data and Result are optional public fields. Each is set only if the builder
                // declares it, and Result receives the callback as a plain object.
                FieldInfo dataField = builderType.GetField("Data");
                if (dataField != null)
                {
                    dataField.SetValue(newPage, data);
                }
                FieldInfo resultField = builderType.GetField("Result");
                if (resultField != null)
                {
                    resultField.SetValue(newPage, result);
                }
                // Init is called last, after both fields are set, with no arguments. An exception
                // it throws arrives wrapped in TargetInvocationException and is printed by the
                // catch below.
                MethodInfo initMethod = builderType.GetMethod("Init");
                if (initMethod != null)
                {
                    initMethod.Invoke(newPage, null);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }
    }
}
