/*
 * Fits a page to the screen using page metrics from ScreenManager when the page starts. Start
 * caches the root RectTransform and the RectTransforms of its Hover and Dialog children. It then
 * publishes the instance through the static gesturesBuilder field and calls build.
 */
using UnityEngine;

namespace ir.mirenor.appche2.Gestures
{
    /// <summary>
    /// Lays out the gestures page to fit the screen and closes it on back press.
    /// </summary>
    public class Builder : Main.Managers.AppcheManager.AppcheBehaviour
    {
        /// <summary>
        /// This is set in Start, so it is null until an instance starts and then refers to the last
        /// one started. Destroying the page does not clear it.
        /// </summary>
        public static Builder gesturesBuilder;

        private RectTransform rootRectTransform;

        private RectTransform bgRectTransform;
        private RectTransform dialogRectTransform;

        void Start()
        {
            gesturesBuilder = this;

            rootRectTransform = GetComponent<RectTransform>();

            // Find returns null when no direct child has this name, so the page must have direct
            // children named Hover and Dialog for these lookups to succeed.
            bgRectTransform = rootRectTransform.Find("Hover").GetComponent<RectTransform>();

            dialogRectTransform = rootRectTransform.Find("Dialog").GetComponent<RectTransform>();

            build();
        }

        //scale background up to cover the screen, scale dialog down to fit, and size root to the page
        public void build()
        {
            // Each element is scaled in only one direction. With pageScale 1.5, the background
            // grows to 1.5 and the dialog keeps scale 1. With pageScale 0.8, the dialog shrinks to
            // 0.8 and the background keeps 1.
            if (Main.Managers.UiManager.ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(Main.Managers.UiManager.ScreenManager.pageScale, Main.Managers.UiManager.ScreenManager.pageScale, 1);
            }

            // Anchoring and pivoting the dialog at its top-left corner makes the later shrink keep
            // that corner in place.
            Main.Managers.UiManager.ScreenManager.changeAnchors(dialogRectTransform, Main.Managers.UiManager.ScreenManager.ReadyPoints.TopLeft, Main.Managers.UiManager.ScreenManager.ReadyPoints.TopLeft);
            Main.Managers.UiManager.ScreenManager.changePivot(dialogRectTransform, Main.Managers.UiManager.ScreenManager.ReadyPoints.TopLeft);
            if (Main.Managers.UiManager.ScreenManager.pageScale < 1)
            {
                dialogRectTransform.localScale = new Vector3(Main.Managers.UiManager.ScreenManager.pageScale, Main.Managers.UiManager.ScreenManager.pageScale, 1);
            }

            rootRectTransform.sizeDelta = new Vector2(Main.Managers.UiManager.ScreenManager.pageWidth, Main.Managers.UiManager.ScreenManager.pageHeight);
        }

        public override void onBackPress()
        {
            // The base handler runs first, while the object still exists.
            base.onBackPress();
            Destroy(gameObject);
        }


    }
}
