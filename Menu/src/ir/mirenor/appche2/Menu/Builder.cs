/*
 * Builds a two-page menu sized to the screen. Start caches named child transforms, moves the
 * header in depth and creates a TabsHandler. It then calls response, which sizes header, scroll
 * and content from ScreenManager, places the Projects and Home subpages side by side in the
 * content, and adds a PagerManager to the content. TabsHandler builds one label per tab and
 * subscribes to the pager's x and index callbacks to slide and resize an underline and to
 * highlight the current tab. Whether Data is set decides which page is shown first, and
 * TitlesClick opens the Log page when the title is tapped.
 */
using Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Menu
{

    /// <summary>
    /// ExecuteInEditMode lets Start and OnDestroy also run in the editor, so the child lookups
    /// below must succeed there too.
    /// </summary>
    [ExecuteInEditMode]
    public class Builder : AppcheBehaviour
    {
        /// <summary>
        /// Set in Start, so it holds the most recently started menu and is null before any Start.
        /// </summary>
        public static Builder menuBuilder;

        private RectTransform menuRectTransform;
        private RectTransform bgRectTransform;
        private RectTransform headerRectTransform;
        private RectTransform headerBgRectTransform;
        private RectTransform appcheTitlesRectTransform;
        private RectTransform scrollRectTransform;
        private RectTransform tabsRectTransform;
        private RectTransform contentRectTransform;
        private TabsHandler tabsHandler;

        #region response

        /// <summary>
        /// Only whether this is null is read. Non-null opens on the first page (projects); null
        /// opens on the last page (home).
        /// </summary>
        public object Data;

        #endregion response

        #region start

        private void Start()
        {
            menuBuilder = this;
            menuRectTransform = (RectTransform)transform;
            // Transform.Find returns null for a missing child, so a renamed child makes the
            // following GetComponent call throw.
            bgRectTransform = transform.Find("Bg").GetComponent<RectTransform>();
            headerRectTransform = transform.Find("Header").GetComponent<RectTransform>();
            headerBgRectTransform = headerRectTransform.Find("BgPlace").GetComponent<RectTransform>();
            appcheTitlesRectTransform = headerRectTransform.Find("Appche").GetComponent<RectTransform>();
            scrollRectTransform = transform.Find("Scroll").GetComponent<RectTransform>();
            tabsRectTransform = headerRectTransform.Find("Tabs").GetComponent<RectTransform>();
            contentRectTransform = scrollRectTransform.Find("Content").GetComponent<RectTransform>();
            var headerPosition = headerRectTransform.transform.localPosition;
            headerPosition = new Vector3(headerPosition.x, headerPosition.y, -250);
            headerRectTransform.transform.localPosition = headerPosition;
            // Must run before response, which calls updateTabs on this handler.
            tabsHandler = new TabsHandler(tabsRectTransform);
            response();
        }

        #endregion start

        public void response()
        {
            #region vars
            var hasData = Data != null;
            #endregion vars

            #region resize error
            // Only enlarges: a scale of 1 or less leaves the background at its own scale.
            if (ScreenManager.pageScale > 1)
            {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }
            ScreenManager.changeAnchors(appcheTitlesRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            if (ScreenManager.pageScale > 1)
            {
                // The pivot is moved to the top before scaling so the header background grows
                // downward from its top edge.
                ScreenManager.changePivot(headerBgRectTransform, ScreenManager.ReadyPoints.Top);
                headerBgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }
            #endregion resize error

            #region menu size
            //set header
            headerRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, headerRectTransform.sizeDelta.y);
            var scrollPosit = scrollRectTransform.localPosition;
            // Places the scroll area directly under the header and gives it the remaining height.
            // For example, a header 200 high puts the scroll at y = -200 with height pageHeight -
            // 200.
            scrollRectTransform.localPosition = new Vector3(scrollPosit.x, -headerRectTransform.sizeDelta.y, scrollPosit.z);
            scrollRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight - headerRectTransform.sizeDelta.y);
            //set pages
            contentRectTransform.sizeDelta = scrollRectTransform.sizeDelta;
            menuRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
            #region page 1
            // Each page's x is its index times the page width, so pages sit left to right in the
            // order they are added.
            var pageNum = 0;
            var pageWidth = ScreenManager.pageWidth;
            GameObject projectsView = PagesManager.addSubPage("ir.mirenor.appche2.Projects", scrollRectTransform).View;
            RectTransform projectsRect = (RectTransform)projectsView.transform;
            projectsRect.sizeDelta = scrollRectTransform.sizeDelta;
            // Reparented into the content so the page moves when the pager shifts the content.
            projectsRect.SetParent(contentRectTransform);
            projectsView.transform.localPosition = new Vector3(pageNum * pageWidth, 0, projectsView.transform.localPosition.z);
            pageNum++;
            #endregion page 1
            #region page 2
            GameObject homeView = PagesManager.addSubPage("ir.mirenor.appche2.Home", scrollRectTransform).View;
            RectTransform homeRect = (RectTransform)homeView.transform;
            homeRect.sizeDelta = scrollRectTransform.sizeDelta;
            homeRect.SetParent(contentRectTransform);
            homeView.transform.localPosition = new Vector3(pageNum * pageWidth, 0, homeView.transform.localPosition.z);
            #endregion page 2
            // With two pages pageNum is 1, so the content is two pages wide; for example, a page
            // width of 1080 gives 2160.
            contentRectTransform.sizeDelta = new Vector2(pageWidth * (pageNum + 1), contentRectTransform.sizeDelta.y);
            if (hasData)
            {
                contentRectTransform.localPosition = new Vector3(0 * scrollRectTransform.sizeDelta.x, 0, contentRectTransform.localPosition.z);
            }
            else
            {
                // Shifts the content left by one page per index, so with pageNum 1 the Home page
                // at x = pageWidth lands in view.
                contentRectTransform.localPosition = new Vector3(-pageNum * scrollRectTransform.sizeDelta.x, 0, contentRectTransform.localPosition.z);
            }
            #endregion menu size

            #region init pager
            // A new PagerManager is added to the content each time response runs.
            var pager = contentRectTransform.gameObject.AddComponent<PagerManager>();
            pager.init(scrollRectTransform);
            #endregion init pager

            #region init tabs
            // Label order must match page order, because TabsHandler colours labels by the pager's
            // page index.
            var tabTexts = new List<string>();
            tabTexts.Add("پروژه\u200Cهای شـما");
            tabTexts.Add("خانه");
            tabsHandler.updateTabs(tabTexts, pager);
            #endregion init tabs
            appcheTitlesRectTransform.gameObject.AddComponent<TitlesClick>();
            if (hasData)
            {
                // With data the content sits at x = 0, so the underline is moved to match.
                // Otherwise it stays where updateTabs left it, under the last tab, which is the
                // page shown.
                tabsHandler.onXChangeListener(0);
            }
        }

        public override void onBackPress()
        {
            // Back on the menu leaves the application.
            Application.Quit();
        }

        #region onDestroy

        private void OnDestroy()
        {
            // The tab template was detached from the hierarchy, so it is not destroyed with the
            // menu and is removed here.
            Destroy(tabsHandler.tabTextSampleRectTransform.gameObject);
        }

        #endregion onDestroy
    }

    /// <summary>
    /// Lays out tab labels from a detached template and drives an underline from a PagerManager's
    /// scroll position and page index.
    /// </summary>
    public class TabsHandler
    {
        private RectTransform tabsRectTransform;
        private RectTransform itemsRectTransform;
        private RectTransform lineRectTransform;
        private SpriteRenderer lineSpriteRenderer;
        private List<TextMeshPro> tabTextMeshPros = new List<TextMeshPro>();
        private List<float> tabLineWidths = new List<float>();
        /// <summary>
        /// Public so Builder can destroy this detached template in OnDestroy.
        /// </summary>
        public RectTransform tabTextSampleRectTransform;
        private PagerManager pagerManager;
        private int currentIndex;
        private Color deactiveColor;
        private Color activeColor;
        private int tabsWidth;
        /// <summary>
        /// Left edge of the last tab's slot, and the underline's x when the pager is at the end of
        /// its range.
        /// </summary>
        private float lineMovableWidth;

        public TabsHandler(RectTransform tabsRectTransform)
        {
            this.tabsRectTransform = tabsRectTransform;
            ScreenManager.changeAnchors(tabsRectTransform, ScreenManager.ReadyPoints.Center, ScreenManager.ReadyPoints.Center);
            itemsRectTransform = tabsRectTransform.Find("Items").GetComponent<RectTransform>();
            lineRectTransform = tabsRectTransform.Find("Line").GetComponent<RectTransform>();
            lineSpriteRenderer = lineRectTransform.GetComponent<SpriteRenderer>();
            tabTextSampleRectTransform = itemsRectTransform.Find("Text").GetComponent<RectTransform>();
            // Detached and hidden so it is neither cleared with the generated tabs nor drawn.
            tabTextSampleRectTransform.SetParent(null);
            tabTextSampleRectTransform.gameObject.SetActive(false);
            deactiveColor = new Color(0.65f, 0.68f, 0.69f);
            activeColor = new Color(0.97f, 0.98f, 0.98f);
        }

        #region update

        public void updateTabs(List<string> tabTexts, PagerManager pagerManager)
        {
            this.pagerManager = pagerManager;
            tabTextMeshPros.Clear();
            for (int i = 0; i < itemsRectTransform.childCount; i++)
            {
                // Destroy is deferred until the end of the frame, so childCount and GetChild(i)
                // stay stable while this loop runs.
                GameObject.Destroy(itemsRectTransform.GetChild(i).gameObject);
            }
            var space = 40;
            var x = 0f;
            var tabWidth = 0f;
            // Example with space 40 and text widths 100 and 60: tab 0 sits at x 40 with line width
            // 180, and x becomes 180. Tab 1 sits at 220 with line width 140, x ends at 320, and
            // lineMovableWidth is 180.
            for (int i = 0; i < tabTexts.Count; i++)
            {
                RectTransform r = GameObject.Instantiate(tabTextSampleRectTransform);
                r.gameObject.SetActive(true);
                r.SetParent(itemsRectTransform);
                var t = r.GetComponent<TextMeshPro>();
                tabTextMeshPros.Add(t);
                t.text = PersianManager.toPersian(tabTexts[i], false);
                // Recorded before x advances, so after the loop it holds the start of the last
                // tab's slot.
                lineMovableWidth = x;
                r.sizeDelta = new Vector2(ScreenManager.getTextWidth(t), r.sizeDelta.y);
                r.anchoredPosition = new Vector2(space + x, r.anchoredPosition.y);

                tabWidth = r.sizeDelta.x + 2 * space;
                tabLineWidths.Add(tabWidth);
                x = r.anchoredPosition.x + r.sizeDelta.x + space;
            }
            itemsRectTransform.sizeDelta = new Vector2(x, itemsRectTransform.sizeDelta.y);
            itemsRectTransform.anchoredPosition = new Vector2(0, itemsRectTransform.anchoredPosition.y);
            tabsRectTransform.sizeDelta = new Vector2(itemsRectTransform.sizeDelta.x, tabsRectTransform.sizeDelta.y);
            tabsRectTransform.anchoredPosition = new Vector2(-tabsRectTransform.sizeDelta.x - 15, tabsRectTransform.anchoredPosition.y);
            // The underline starts at the last tab's slot and width, matching the default case
            // where the last page is shown.
            lineRectTransform.anchoredPosition = new Vector2(lineMovableWidth, lineRectTransform.anchoredPosition.y);
            lineRectTransform.sizeDelta = new Vector2(tabWidth, lineRectTransform.sizeDelta.y);
            // updateColors indexes the labels with this value, so the pager's page count must not
            // exceed the number of labels.
            currentIndex = pagerManager.getIndex();
            updateColors();
            // Callbacks are registered only after the layout and colours are ready.
            pagerManager.onIndexChangeListener = onIndexChange;
            pagerManager.onXChangeListener = onXChangeListener;
        }

        #endregion update

        #region listeners

        public void onXChangeListener(float currentX)
        {
            // The content moves left as pages advance, so the sign is flipped to get a positive
            // scroll distance.
            var currentAbsX = -currentX;
            // Maps scroll distance linearly onto the underline's range. For example, halfway
            // through the pager's movableWidth with lineMovableWidth 180 gives lineX 90.
            var lineX = currentAbsX / pagerManager.movableWidth * lineMovableWidth;
            lineRectTransform.anchoredPosition = new Vector2(lineX, lineRectTransform.anchoredPosition.y);
            // Progress within the current page; each page is one page width wide.
            var x = currentAbsX % ScreenManager.pageWidth;
            var index = pagerManager.getIndex();
            // Width is interpolated toward the next tab only when one exists; on the last page the
            // width is left unchanged.
            if (index + 1 < tabLineWidths.Count)
            {
                // Example: widths 180 and 140, page width 1080, and 540 into the page give 180 -
                // 40 * 0.5 = 160.
                var w = tabLineWidths[index] + (tabLineWidths[index + 1] - tabLineWidths[index]) * x / ScreenManager.pageWidth;
                lineRectTransform.sizeDelta = new Vector2(w, lineRectTransform.sizeDelta.y);
                // Copies the size to the sprite renderer so the drawn line matches the resized
                // rect.
                lineSpriteRenderer.size = lineRectTransform.sizeDelta;
            }
        }

        /// <summary>
        /// Called by the pager when the page index changes.
        /// </summary>
        public void onIndexChange(int newIndex)
        {
            currentIndex = newIndex;
            updateColors();
        }

        #endregion listeners

        #region update colors

        public void updateColors()
        {
            for (int i = 0; i < tabTextMeshPros.Count; i++)
            {
                tabTextMeshPros[i].color = deactiveColor;
            }
            // Throws if currentIndex is outside the label list, including when the list is empty.
            tabTextMeshPros[currentIndex].color = activeColor;
        }

        #endregion update colors
    }

    public class TitlesClick : TouchBehaviour
    {
        /// <summary>
        /// Unity calls this Start instead of the base one, so base.Start is invoked by hand after
        /// touchMode is set.
        /// </summary>
        private void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            // A tap on the title opens the Log root page with no extra arguments.
            PagesManager.showRootPage("ir.mirenor.appche2.Log", null, null);
        }
    }
}
