/*
 * Copies one item's stored layout (anchors, pivot, rotation, scale, position and size) from JSON
 * onto a GameObject's RectTransform. PageConverter calls it for every item, once before and once
 * after text or image conversion, so the stored layout wins over any size those steps set. The z
 * of the position is taken from the shared PageConverter.depth counter, and PageConverter may
 * later overwrite it for child items. In the editor it also makes the item touchable, but only on
 * the first call for that object.
 */
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Main.Managers.ProjectsManager.Converter
{
    public class RectTransformConvert
    {
        /// <summary>
        /// Maps stored layout onto a RectTransform, adding one if absent. XL and YT become
        /// position, WR and HB size delta; y is negated because stored y grows downward.
        /// </summary>
        public static void convert(GameObject childGameObject, JObject apchRectTransformJson,bool isEditor)
        {
            // GetComponent returns null on a plain GameObject, so one is added. Repeated calls
            // reuse the existing RectTransform, which lets PageConverter call this twice per item.
            RectTransform childRectTransform = childGameObject.GetComponent<RectTransform>();
            if (childRectTransform == null)
            {
                childRectTransform = childGameObject.AddComponent<RectTransform>();
            }

            var anchors = apchRectTransformJson["anchors"].Value<JObject>();
            var anchorsMin = anchors["min"].Value<JObject>();
            var minX = anchorsMin["X"].Value<float>();
            var minY = anchorsMin["Y"].Value<float>();

            var anchorsMax = anchors["max"].Value<JObject>();
            var maxX = anchorsMax["X"].Value<float>();
            var maxY = anchorsMax["Y"].Value<float>();

            // Both anchors are set from the stored values; when min equals max, sizeDelta is the
            // item's plain width and height.
            childRectTransform.anchorMin = new Vector2(minX, minY);
            childRectTransform.anchorMax = new Vector2(maxX, maxY);

            JObject horInfoObject = apchRectTransformJson["horInfo"].Value<JObject>();
            float posX = horInfoObject["XL"].Value<float>();
            float sizeDeltaX = horInfoObject["WR"].Value<float>();

            JObject verInfoObject = apchRectTransformJson["verInfo"].Value<JObject>();
            float posY = verInfoObject["YT"].Value<float>();
            float sizeDeltaY = verInfoObject["HB"].Value<float>();

            var pivot = apchRectTransformJson["pivot"].Value<JObject>();
            var pivotX = pivot["X"].Value<float>();
            var pivotY = pivot["Y"].Value<float>();

            childRectTransform.pivot = new Vector2(pivotX, pivotY);

            JObject rotationObject = apchRectTransformJson["rotation"].Value<JObject>();
            float rotationX = rotationObject["X"].Value<float>();
            float rotationY = rotationObject["Y"].Value<float>();
            float rotationZ = rotationObject["Z"].Value<float>();
            childRectTransform.localRotation = Quaternion.Euler(rotationX, rotationY, rotationZ);

            JObject scaleObject = apchRectTransformJson["scale"].Value<JObject>();
            float scaleX = scaleObject["X"].Value<float>();
            float scaleY = scaleObject["Y"].Value<float>();
            float scaleZ = scaleObject["Z"].Value<float>();
            childRectTransform.localScale = new Vector3(scaleX, scaleY, scaleZ);
            // posZ is read but z always comes from the shared depth counter.
            float posZ = apchRectTransformJson["posZ"].Value<float>();

            // Example: XL 10 and YT 20 give localPosition (10, -20, depth), where depth is the
            // counter's value at the time of this call.
            childRectTransform.localPosition = new Vector3(posX,-posY,PageConverter.depth);
            childRectTransform.sizeDelta = new Vector2(sizeDeltaX, sizeDeltaY);

            // Touch handling is added once per object in the editor; an existing BoxCollider2D
            // marks it as done.
            if (isEditor && childRectTransform.GetComponent<BoxCollider2D>() == null)
            {
                ScreenManager.makeTouchable(childRectTransform);
                // The collider check above is the only guard, so ItemTouch is added only when no
                // BoxCollider2D is present yet.
                childRectTransform.gameObject.AddComponent<ItemTouch>();
            }
        }
    }
}
