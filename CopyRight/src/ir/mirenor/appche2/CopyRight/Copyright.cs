using Main.Managers.UiManager;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.CopyRight
{
    public class Builder : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start; ConfimClick reads it to find the object to destroy. If several
        /// Builders start, the last one wins.
        /// </summary>
        public static Builder copyRightBuilder;
        private RectTransform copyRightRectTransform, bgRectTransform, dialogRectTransform;
        private TextMeshPro desc1TextMeshPro, desc2TextMeshPro;
        private RectTransform confirmRectTransform;

        private void Start()
        {
            copyRightBuilder = this;
            copyRightRectTransform = GetComponent<RectTransform>();
            // Transform.Find returns null when a child path is missing, so GetComponent on it
            // would throw.
            bgRectTransform = copyRightRectTransform.Find("Bg").GetComponent<RectTransform>();
            dialogRectTransform = copyRightRectTransform.Find("Dialog").GetComponent<RectTransform>();
            desc1TextMeshPro = dialogRectTransform.Find("Body/A").GetComponent<TextMeshPro>();
            desc2TextMeshPro = dialogRectTransform.Find("Body/B").GetComponent<TextMeshPro>();
            confirmRectTransform = dialogRectTransform.Find("Footer/Confirm").GetComponent<RectTransform>();

            confirmRectTransform.gameObject.AddComponent<ConfimClick>();
            build();
        }

        public void build()
        {
            if (ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }
            ScreenManager.changeAnchors(dialogRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            ScreenManager.changePivot(dialogRectTransform, ScreenManager.ReadyPoints.Center);
            dialogRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            // Stretches the root to the full page size.
            copyRightRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
        }

    }

    public class ConfimClick : TouchBehaviour
    {
        private void Start()
        {
            // Set before base.Start so the mode is already in place when the base setup runs.
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            // Destroying the Builder's GameObject removes the whole dialog, including this button.
            Destroy(Builder.copyRightBuilder.gameObject);
        }
    }
}
