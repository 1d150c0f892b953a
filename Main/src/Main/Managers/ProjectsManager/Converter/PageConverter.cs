/*
 * Turns a page entry and its Ui/Fa.page JSON tree into a hierarchy of GameObjects. convert reads
 * the page metadata and starts a recursive walk in which each JSON item gets a GameObject, a
 * RectTransform, text or image content and a z depth, and is then parented under its JSON parent.
 * The static depth counter is shared by every call, so z values keep falling across items and
 * pages. init must load the prefabs before any editor conversion.
 */
using Main.Managers.AppcheManager;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Main.Managers.ProjectsManager.Converter
{
    public class PageConverter
    {
        private static GameObject prefabText;
        private static GameObject prefabImage;
        private static GameObject prefabGroup;
        /// <summary>
        /// This static field is separate from the local page object built in convert.
        /// </summary>
        public static int page;

        public static void init()
        {
            prefabText = Resources.Load<GameObject>("Prefabs/Text");
            prefabImage = Resources.Load<GameObject>("Prefabs/Image");
            prefabGroup = Resources.Load<GameObject>("Prefabs/Group");
        }


        public static Page convert(string basePath, JObject pageData, string relativePath, Transform subRoot,
            bool isEditor)
        {
            // The page's metadata comes from the project entry, while its item tree is read from
            // the page file below.
            var page = new Page();
            page.Id = pageData["id"].Value<string>();
            page.Title = pageData["title"].Value<string>();
            page.Package = pageData["package"].Value<string>();

            var sizeArray = pageData["size"].Value<JArray>();
            page.Size = new Vector2(sizeArray[0].Value<int>(), sizeArray[1].Value<int>());

            // This placeholder is replaced by the root item in convertPageItems; in editor mode it
            // is destroyed there.
            page.View = new GameObject();

            string pageString = FilesManager.readText(basePath + relativePath + "/Ui/Fa.page");
            // Parsing starts at the first '{', so any text before the JSON is skipped; if there is
            // no '{', IndexOf returns -1 and Substring throws.
            JObject pageJsonObject = JObject.Parse(pageString.Substring(pageString.IndexOf("{", System.StringComparison.Ordinal)));
            convertPageItems(basePath, page, page.View, null, pageJsonObject,
                relativePath, subRoot == null, isEditor);

            return page;
        }

        /// <summary>
        /// Decremented once per converted item and never reset in this class, so each item gets a z
        /// value lower than every item converted before it.
        /// </summary>
        public static int depth = -1;

        private static void convertPageItems(string basePath, Page page, GameObject itemGameObject,
            GameObject itemGameObjectParent, JObject itemJson, string rootPath, bool isFullScreen, bool isEditor)
        {
            var isText = itemJson["type"].Value<string>().Equals("text");
            var isImage = itemJson["type"].Value<string>().Equals("image");


            if (isEditor)
            {
                // In editor mode the passed object is discarded and replaced by a Text, Image or
                // Group prefab instance; any type other than text or image becomes a Group.
                Object.Destroy(itemGameObject);
                if (isText)
                {
                    itemGameObject = Object.Instantiate(prefabText);
                }
                else if (isImage)
                {
                    itemGameObject = Object.Instantiate(prefabImage);
                }
                else
                {
                    itemGameObject = Object.Instantiate(prefabGroup);
                }
            }

            BaseConvert.convertFrom(itemGameObject, itemJson["base"].Value<JObject>());

            // Only the top item of a full-screen page at runtime gets BlockTouch.
            if (itemGameObjectParent==null && isFullScreen && !isEditor)
            {
                itemGameObject.AddComponent<Main.Managers.UiManager.BlockTouch>();
            }

            // This first pass sets sizeDelta, which ImageConvert reads to size the sprite.
            RectTransformConvert.convert(itemGameObject, itemJson["rectTransform"].Value<JObject>(),isEditor);
            if (isText)
            {
                TextConvert.convert(basePath, itemGameObject, itemJson["text"].Value<JObject>(),
                    rootPath,isEditor,itemJson["base"]["opacity"].Value<float>());
            }

            if (isImage)
            {
                ImageConvert.convert(basePath, itemGameObject, itemJson["sprite"].Value<JObject>(),
                    rootPath,isEditor,itemJson["base"]["opacity"].Value<float>());
            }

            // Applied again after the content converters, so the RectTransform values from the
            // JSON are the ones that remain.
            RectTransformConvert.convert(itemGameObject, itemJson["rectTransform"].Value<JObject>(),isEditor);

            if (itemGameObjectParent != null)
            {
                itemGameObject.transform.SetParent(itemGameObjectParent.transform);
                // A child takes the counter's value before it is decremented, while the root
                // decrements first.
                var itemDepth = depth;
                depth--;
                var position = itemGameObject.transform.localPosition;
                var parentsDepth = 0f;
                // Sums the local z of the ancestors up to the object named Root, so the child's
                // own z cancels them out. Example: itemDepth -3 with a parent at local z -1 gives
                // a local z of -3 - (-1) = -2, so its accumulated z is -3.
                for (var parent = itemGameObject.transform.parent;
                    parent != null && !parent.name.Equals("Root");
                    parent = parent.parent)
                {
                    parentsDepth += parent.localPosition.z;
                }

                itemGameObject.transform.localPosition = new Vector3(position.x, position.y, itemDepth - parentsDepth);
            }
            else
            {
                if (isFullScreen)
                {
                    itemGameObject.transform.SetParent(PagesManager.rootGameObject.transform);
                }

                // The top item becomes the page's view. Example: if depth was -1, the root gets z
                // -2.
                page.View = itemGameObject;
                depth--;
                var tempPosition = itemGameObject.transform.localPosition;
                itemGameObject.transform.localPosition = new Vector3(tempPosition.x,tempPosition.y,depth);
            }

            page.ObjectToJsonMap.Add(itemGameObject, itemJson);
            JArray childsArray = itemJson["childs"].Value<JArray>();

            if (childsArray.Count > 0)
            {
                // Children are converted from the last array entry backwards, so the first entry
                // gets the lowest z among its siblings.
                for (var i = childsArray.Count - 1; i >= 0; i--)
                {
                    var childGameObject = new GameObject();
                    convertPageItems(basePath,page,
                        childGameObject, itemGameObject,
                        childsArray[i].Value<JObject>(), rootPath, isFullScreen,isEditor);
                }
            }
        }

    }
}
