/*
 * Shows a full-page notice and removes it when its Confirm button is released or back is pressed.
 * Start caches the root, Bg and Dialog transforms and attaches ConfirmClick to Footer/Confirm. It
 * then fits everything to ScreenManager's page size and scale. ConfirmClick reaches the notice
 * only through the static field that Start sets.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.ContentWarning
{
    /// <summary>
    /// The notice Home opens on its first successful load (Home stores the key that keeps it from
    /// opening again); Confirm or back closes it.
    /// </summary>
    public class Builder : AppcheBehaviour
    {
        /// <summary>
        /// Holds the most recently started notice; ConfirmClick destroys whatever this points to.
        /// </summary>
        public static Builder contentWarningBuilder;
        private RectTransform contentWarningRectTransform, bgRectTransform, dialogRectTransform;

        private void Start()
        {
            contentWarningBuilder = this;
            contentWarningRectTransform = GetComponent<RectTransform>();
            bgRectTransform = contentWarningRectTransform.Find("Bg").GetComponent<RectTransform>();
            dialogRectTransform = contentWarningRectTransform.Find("Dialog").GetComponent<RectTransform>();
            dialogRectTransform.Find("Footer/Confirm").gameObject.AddComponent<ConfirmClick>();

            // The background only grows, so at a scale of 1 or below it keeps its own size.
            if (ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }
            ScreenManager.changeAnchors(dialogRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            ScreenManager.changePivot(dialogRectTransform, ScreenManager.ReadyPoints.Center);
            // Anchors and pivot are moved to the center first, so this scale grows or shrinks the
            // dialog about the page center.
            dialogRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            contentWarningRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
        }

        public override void onBackPress()
        {
            Destroy(gameObject);
        }
    }

    public class ConfirmClick : TouchBehaviour
    {
        private void Start()
        {
            // Set before base.Start so the base starts in click mode.
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            // Destroys the notice held in the static field, which is not necessarily the one that
            // owns this button.
            Destroy(Builder.contentWarningBuilder.gameObject);
        }
    }
}
