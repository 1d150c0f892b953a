/*
 * Lays out a splash screen for the current page scale, then starts the timer that replaces it.
 * Start caches the RectTransforms of five named children (Bg, Header, Texts, Signs, Footer), and
 * buildUi depends on them being set first. buildUi reads ScreenManager.pageScale and
 * pageWidth/pageHeight, re-anchors and re-pivots the children, and resizes the root to the page.
 * setScripts runs last, so HideTimer only starts after the layout is in place.
 */
namespace ir.mirenor.appche2.Splash {
    using UnityEngine;

    using Main.Managers.UiManager;

    public class Builder : MonoBehaviour
    {
        RectTransform splashRectTransform;
        RectTransform bgRectTransform;
        RectTransform headerRectTransform;
        RectTransform textsRectTransform;
        RectTransform signsRectTransform;
        RectTransform footerRectTransform;

        void Start()
        {
            splashRectTransform = GetComponent<RectTransform>();
            // If a child with this name is missing, Find returns null and the GetComponent call
            // throws, which stops the layout and the timer from starting.
            bgRectTransform = transform.Find("Bg").GetComponent<RectTransform>();
            headerRectTransform = transform.Find("Header").GetComponent<RectTransform>();
            textsRectTransform = transform.Find("Texts").GetComponent<RectTransform>();
            signsRectTransform = transform.Find("Signs").GetComponent<RectTransform>();
            footerRectTransform = transform.Find("Footer").GetComponent<RectTransform>();

            buildUi();
            setScripts();
        }

        public void buildUi()
        {
            // When pageScale is above 1, only the background is enlarged, so it fills the bigger
            // page. When pageScale is below 1, the header, texts, signs and footer are shrunk
            // instead. For example, 1.25 scales only Bg to (1.25, 1.25, 1), while 0.8 scales the
            // other four to (0.8, 0.8, 1) and leaves Bg at 1. At exactly 1 neither branch runs.
            if (ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }

            if (ScreenManager.pageScale < 1)
            {
                ScreenManager.changePivot(textsRectTransform, ScreenManager.ReadyPoints.TopRight);

                headerRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }

            ScreenManager.changeAnchors(
                textsRectTransform,
                ScreenManager.ReadyPoints.BottomRight,
                ScreenManager.ReadyPoints.BottomRight
            );

            if (ScreenManager.pageScale < 1)
            {
                // The pivot is set to the bottom-right anchor point before scaling, so the texts
                // shrink toward that corner.
                ScreenManager.changePivot(textsRectTransform, ScreenManager.ReadyPoints.BottomRight);

                textsRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }

            ScreenManager.changePivot(signsRectTransform, ScreenManager.ReadyPoints.TopLeft);
            ScreenManager.changeAnchors(
                signsRectTransform,
                ScreenManager.ReadyPoints.TopLeft,
                ScreenManager.ReadyPoints.TopLeft
            );

            if (ScreenManager.pageScale < 1)
            {
                signsRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }



            ScreenManager.changeAnchors(
                footerRectTransform,
                ScreenManager.ReadyPoints.Bottom,
                ScreenManager.ReadyPoints.Bottom
            );

            if (ScreenManager.pageScale < 1)
            {
                ScreenManager.changePivot(footerRectTransform, ScreenManager.ReadyPoints.Bottom);

                footerRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }

            // The root's sizeDelta is set to the page dimensions after the children have been
            // placed.
            splashRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
        }

        public void setScripts()
        {
            // The timer goes on the splash root itself, so its Destroy(gameObject) removes the
            // whole splash.
            splashRectTransform.gameObject.AddComponent<HideTimer>();
        }
    }
}
