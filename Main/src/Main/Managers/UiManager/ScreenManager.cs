/*
 * Reads the screen size once in init and offers static helpers that edit a RectTransform's
 * anchors, pivot and local position. The nine-point enum becomes normalized coordinates through
 * toVector2, which both changeAnchors and changePivot use. Both of those put localPosition back or
 * compensate it, so the rect stays where it was. makeTouchable fits a BoxCollider2D to the rect on
 * the named layer so touches can hit it.
 */
using TMPro;
using UnityEngine;

namespace Main.Managers.UiManager
{
    /// <summary>
    /// Screen sizes in world units (one unit a pixel) and helpers that re-anchor, re-pivot and
    /// move rects without moving them on screen. Pages are drawn for a 720-wide screen.
    /// </summary>
    public class ScreenManager
    {
        public static float pageWidth;
        public static float pageHeight;
        public static float pageScale;
        public static string layerMaskName = "UI";

        /// <summary>
        /// The nine points of a rect.
        /// </summary>
        public enum ReadyPoints
        {
            TopLeft, Top, TopRight,
            Left, Center, Right,
            BottomLeft, Bottom, BottomRight
        }

        public static void init()
        {
            pageWidth = Screen.width;
            pageHeight = Screen.height;
            // A 1080-wide screen gives 1.5, and init must run before any of these three fields are
            // read.
            pageScale = pageWidth / 720f;
        }

        public static Vector2 toVector2(ReadyPoints point)
        {
            // The enum value's column (value % 3) gives x 0, 0.5 or 1, and its row (value / 3)
            // gives y from 1 down to 0: BottomRight, 8, gives (1, 0) and Top, 1, gives (0.5, 1).
            return new Vector2((int)point % 3 / 2f, 1 - (int)point / 3 / 2f);
        }

        public static void changeAnchors(RectTransform rectTransform, ReadyPoints min, ReadyPoints max)
        {
            var position = rectTransform.localPosition;
            var size = rectTransform.rect.size;
            rectTransform.anchorMin = toVector2(min);
            rectTransform.anchorMax = toVector2(max);
            var parent = rectTransform.parent as RectTransform;
            var parentSize = parent == null ? Vector2.zero : parent.rect.size;
            // sizeDelta is the rect's size minus the part of the parent spanned by the anchors: a
            // 600x100 rect anchored Left to Right in a 720x1280 parent gets (-120, 100). Without a
            // RectTransform parent, the size becomes sizeDelta as it is.
            rectTransform.sizeDelta = size - Vector2.Scale(parentSize, rectTransform.anchorMax - rectTransform.anchorMin);
            rectTransform.localPosition = position;
        }

        public static void changePivot(RectTransform rectTransform, ReadyPoints point)
        {
            changePivot(rectTransform, toVector2(point));
        }

        public static void changePivot(RectTransform rectTransform, Vector2 pivot)
        {
            // The pivot's move in rect pixels is scaled and rotated into the parent's space: a
            // 200x100 rect going from (0.5, 0.5) to (0, 0) shifts by (-100, -50) at scale 1, so it
            // doesn't move on screen.
            var shift = Vector2.Scale(pivot - rectTransform.pivot, rectTransform.rect.size);
            rectTransform.localPosition += rectTransform.localRotation * Vector3.Scale(shift, rectTransform.localScale);
            rectTransform.pivot = pivot;
        }

        public static void changeX(RectTransform rectTransform, float x)
        {
            var position = rectTransform.localPosition;
            rectTransform.localPosition = new Vector3(x, position.y, position.z);
        }

        public static void changeY(RectTransform rectTransform, float y)
        {
            var position = rectTransform.localPosition;
            rectTransform.localPosition = new Vector3(position.x, y, position.z);
        }

        public static void changeZ(RectTransform rectTransform, float z)
        {
            var position = rectTransform.localPosition;
            rectTransform.localPosition = new Vector3(position.x, position.y, z);
        }

        public static Vector3 moveByVector2(Vector3 position, Vector2 move)
        {
            return new Vector3(position.x + move.x, position.y + move.y, position.z);
        }

        /// <summary>
        /// Gives the object a BoxCollider2D over its rect on the touch layer.
        /// </summary>
        public static void makeTouchable(RectTransform rectTransform)
        {
            var boxCollider2D = rectTransform.GetComponent<BoxCollider2D>();
            if (boxCollider2D == null)
            {
                boxCollider2D = rectTransform.gameObject.AddComponent<BoxCollider2D>();
            }
            var size = rectTransform.rect.size;
            boxCollider2D.size = size;
            // This centres the box on the rect whatever the pivot: size 200x100 with pivot (0, 0)
            // gives offset (100, 50). An existing collider is refitted, not duplicated.
            boxCollider2D.offset = Vector2.Scale(new Vector2(0.5f, 0.5f) - rectTransform.pivot, size);
            rectTransform.gameObject.layer = LayerMask.NameToLayer(layerMaskName);
        }

        public static float getTextWidth(TMP_Text text)
        {
            return text.preferredWidth;
        }
    }
}
