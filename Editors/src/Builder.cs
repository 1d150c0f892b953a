/*
 * Sets up and runs the page editor for one project, whose folder path arrives in Data. Init first
 * calls initEditor to swap fresh editor components onto the scene objects, then loads the project,
 * fits its first page's view into the Page rect and sizes the shadow, corners and background mask
 * around it, and finally starts the page. Update turns two-finger touches into pinch zoom through
 * onTouchDown and onTouchMove, never shrinking the view below the fit scale captured in Init.
 * Footer actions arrive in onSettingsResult, which can publish, save, reset zoom or exit, and
 * exiting saves through the static editorsBuilder before tearing the page down.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using static Main.Managers.UiManager.ComponentsListener;
using UnityEngine;
using Main.Managers.AppcheManager;
using Main.Managers.ProjectsManager;
using Main.Managers.ProjectsManager.Converter;
using Main.Managers.UiManager;
using Main;
using ir.mirenor.appche2.Editors.OptionsOld;
using UnityEngine.SceneManagement;
using ir.mirenor.appche2.Editors.Save;
using ir.mirenor.appche2.Editors.Elements;

namespace ir.mirenor.appche2.Editors
{
    public class Builder : AppcheBehaviour
    {
        /// <summary>
        /// Set in Init; saveProject reads the project through this static reference rather than
        /// through this, so it must be called after Init.
        /// </summary>
        public static Builder editorsBuilder;
        private RectTransform linesRectTransform;
        private RectTransform footerRectTransform;
        private RectTransform optionsRectTransform;
        private RectTransform pinsRectTransform;
        private RectTransform treeRectTransform;
        private RectTransform zoomRectTransform;
        private RectTransform pagesRectTransform;

        /// <summary>
        /// Static, so these lists outlive a single editor instance.
        /// </summary>
        public static List<RectTransform> pagePlacesRectTransforms = new List<RectTransform>();
       
        public static List<Page> pagesObjects = new List<Page>();
        public RectTransform pageRectTransform;
        private RectTransform pageCanvasRectTransform;

        private SpriteRenderer pageCanvassSpriteRenderer;
        public object Data;
        public Project project;
        public static int currentPageIndex = 0;
        public OptionsManager optionsManager;
        private GameObject editorGameObject;
        private JObject projectUiJObject;
        private Material spriteMaterial;
        
        void Awake()
        {
            if(!PlayerPrefs.HasKey("CopyRight"))
            {
                //SELECT COPYRIGHT PAGE FIRST
                PagesManager.showRootPage("ir.mirenor.appche2.CopyRight", null);
                PlayerPrefs.SetInt("CopyRight", 1);
                PlayerPrefs.Save();
            }
            
        }
        private Page page;
        /// <summary>
        /// Must run before Update does any touch handling, since page, minScale and
        /// projectPageViewRectTransform are only assigned here.
        /// </summary>
        public void Init()
        {
            // Receivers are cleared before ComponentsListener is initialised, so none left over
            // from an earlier editor session get this session's broadcasts.
            broadcastReceivers.Clear();
            ComponentsListener.init();
            initEditor();
            editorsBuilder = this;
            editorGameObject = PagesManager.rootGameObject.transform.Find("Editor_").gameObject;
            editorGameObject.gameObject.SetActive(true);

            RectTransform editorRect = (RectTransform)editorGameObject.transform;
            // Builds a bit mask with only the bit for the named layer set; for example, layer 8
            // gives 1 << 8 = 256.
            LayerMask layerMask = (1 << LayerMask.NameToLayer(ScreenManager.layerMaskName));

            TouchHandle touchHandle;
            // Guard against adding a second TouchHandle when Init runs again on the same editor
            // object.
            if (editorGameObject.GetComponent<TouchHandle>() == null)
            {
                touchHandle = editorGameObject.AddComponent<TouchHandle>();
                touchHandle.touchInputMask = layerMask;
            }

            editorGameObject.AddComponent<SaveProject>();


            Vector3 editorOld = editorGameObject.transform.localPosition;
            // Only the depth changes; x and y stay where the editor object already was.
            editorGameObject.transform.localPosition =
                new Vector3(editorOld.x, editorOld.y, -5000);

            // The Options child is moved from this object under Scene/Editing, and its pivot and
            // anchors are set to bottom-right so it stays in that corner as sizes change.
            RectTransform optionsRect = ((RectTransform)transform.Find("Options"));
            Transform sceneTransform = editorGameObject.transform.Find("Scene");
            optionsRect.SetParent(sceneTransform.Find("Editing"));
            Vector3 optionsOld = optionsRect.transform.localPosition;
            optionsRect.transform.localPosition =
                new Vector3(optionsOld.x, optionsOld.y, -100);


            ScreenManager.changePivot(optionsRect, ScreenManager.ReadyPoints.BottomRight);
            ScreenManager.changeAnchors(optionsRect, ScreenManager.ReadyPoints.BottomRight, ScreenManager.ReadyPoints.BottomRight);

            optionsManager = optionsRect.gameObject.AddComponent<OptionsManager>();
            optionsManager.sceneView = (RectTransform)sceneTransform;


            transform.SetSiblingIndex(1);

            // Destroy takes effect after the current frame's update, so these components still
            // exist for the rest of Init.
            Destroy(transform.GetComponent(typeof(BlockTouch)));
            Destroy(transform.GetComponent(typeof(BoxCollider2D)));

            pageRectTransform = (RectTransform)sceneTransform.Find("Page");
            var cornersRect = (RectTransform)sceneTransform.Find("Corners");
            var shadowRect = (RectTransform)sceneTransform.Find("Shadow");



            SpriteRenderer pageSprite = pageRectTransform.GetComponent<SpriteRenderer>();

            // The page, corners and shadow are only scaled down; a pageScale above 1 is handled
            // later by enlarging the background instead.
            if (ScreenManager.pageScale < 1.0f)
            {
                pageRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1.0f);
                cornersRect.localScale = pageRectTransform.localScale;
                shadowRect.localScale = pageRectTransform.localScale;
            }
            // Data is cast to string, so any other value throws InvalidCastException; the same
            // folder path is reused for startPage and for the save file.
            project = ProjectConvert.convertPath((string)Data);

            // Only the first page is edited; the other pages are never shown here.
            page = project.Pages[0];

            // The height keeps the page's aspect ratio at the rect's current width; for example, a
            // width of 1000 with a 1080 x 1920 page gives 1000 * 1920 / 1080 ≈ 1777.8.
            pageRectTransform.sizeDelta = new Vector2(pageRectTransform.sizeDelta.x, (pageRectTransform.sizeDelta.x * page.Size.y) / page.Size.x);
            pageSprite.size = pageRectTransform.sizeDelta;



            page.View.transform.SetParent(pageRectTransform);

            RectTransform pageViewRect = (RectTransform)page.View.transform;

            pageViewRect.anchoredPosition = new Vector2(0, 0);
            // The view is scaled uniformly to fill the rect's width; a 1000-wide rect and a
            // 1080-wide view give a scale of about 0.926.
            float pageViewScale = pageRectTransform.sizeDelta.x / pageViewRect.sizeDelta.x;
            pageViewRect.localScale = new Vector3(pageViewScale, pageViewScale, 1f);

            pageRectTransform.localPosition =
                new Vector3(pageRectTransform.localPosition.x, pageRectTransform.localPosition.y, 3000);

            page.View.transform.localPosition =
            new Vector3(page.View.transform.localPosition.x, page.View.transform.localPosition.y, -1);

            pageRectTransform.GetComponent<SpriteRenderer>().size = pageRectTransform.sizeDelta;

            RectTransform editorBg = (RectTransform)editorGameObject.transform.Find("Bg");
            SpriteRenderer spriteEditorBg = editorBg.GetComponent<SpriteRenderer>();


            // GetWorldCorners fills the array as bottom-left, top-left, top-right, bottom-right;
            // each corner is then turned into screen pixels for the mask shader.
            Vector3[] pageRectWorldCorners = new Vector3[4];
            //use world position of corners, lets find best coordinate with corner position
            pageRectTransform.GetWorldCorners(pageRectWorldCorners);

            for (int i = 0; i < pageRectWorldCorners.Length; i++)
            {
                pageRectWorldCorners[i] = Camera.main.WorldToScreenPoint(pageRectWorldCorners[i]);
            }
            Shader shader = Shader.Find(ShaderManager.spriteMaskShader);
            spriteMaterial = new Material(shader);
            spriteEditorBg.material = spriteMaterial;

            // Taking the minimum and maximum over all four corners gives the page's screen-space
            // bounds even when the rect is rotated. Note that _Top receives the smallest y and
            // _Bottom the largest.
            float left = Math.Min(Math.Min(pageRectWorldCorners[0].x, pageRectWorldCorners[1].x), Math.Min(pageRectWorldCorners[2].x, pageRectWorldCorners[3].x));
            float right = Math.Max(Math.Max(pageRectWorldCorners[0].x, pageRectWorldCorners[1].x), Math.Max(pageRectWorldCorners[2].x, pageRectWorldCorners[3].x));
            float top = Math.Min(Math.Min(pageRectWorldCorners[0].y, pageRectWorldCorners[1].y), Math.Min(pageRectWorldCorners[2].y, pageRectWorldCorners[3].y));
            float bottom = Math.Max(Math.Max(pageRectWorldCorners[0].y, pageRectWorldCorners[1].y), Math.Max(pageRectWorldCorners[2].y, pageRectWorldCorners[3].y));
            
            spriteMaterial.SetFloat("_Left", left);
            spriteMaterial.SetFloat("_Top", top);
            spriteMaterial.SetFloat("_Right", right);
            spriteMaterial.SetFloat("_Bottom", bottom);
            
            if (ScreenManager.pageScale > 1f)
            {
                editorBg.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1.0f);
            }

            // The shadow extends 22 units past each edge; a 1000 x 1778 page gives a 1044 x 1822
            // shadow.
            shadowRect.sizeDelta = new Vector2(pageRectTransform.sizeDelta.x + (22 * 2), pageRectTransform.sizeDelta.y + (22 * 2));

            shadowRect.GetComponent<SpriteRenderer>().size = shadowRect.sizeDelta;

            cornersRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pageRectTransform.sizeDelta.x);
            cornersRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, pageRectTransform.sizeDelta.y);


            // The view's scale right after fitting becomes the lower limit for pinch zoom and the
            // target of the ZOOM action.
            minScale = page.View.transform.localScale.x;

            projectPageViewRectTransform = (RectTransform)page.View.transform;

            RectTransform leftsRect = (RectTransform)editorGameObject.transform.Find("PageLefts");
            TreeIconClick treeIconClick = leftsRect.gameObject.GetComponent<TreeIconClick>();
            // Reuses an existing TreeIconClick so repeated Init calls don't stack components.
            if (treeIconClick == null)
            {
                treeIconClick = leftsRect.gameObject.AddComponent<TreeIconClick>();
            }
            treeIconClick.pageRoot = page.View.gameObject;

            editorRect.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);

            // The page is started from the project's Page subfolder, the same folder saveProject
            // writes into.
            PagesManager.startPage(page, (string)Data + "/Page");

        }
        GameObject multiTouchObject;

        // Update is called once per frame
        void Update()
        {
            // Only the first two touches feed the pinch maths; any further touches are converted
            // but ignored.
            if (Input.touches.Length > 1)
            {
                // The pinch starts on the first frame with two or more touches. If page.View is
                // null, multiTouchObject stays null and the next frame tries again.
                if (multiTouchObject == null)
                {
                    multiTouchObject = page.View;
                    if (multiTouchObject != null)
                    {
                        List<Vector2> touchPostions = new List<Vector2>();
                        foreach (Touch touch in Input.touches)
                        {
                            Vector2 touchPos = Camera.main.ScreenToWorldPoint(touch.position);
                            touchPostions.Add(touchPos);
                        }
                        onTouchDown(touchPostions);
                    }
                }
                else
                {
                    List<Vector2> touchPostions = new List<Vector2>();
                    foreach (Touch touch in Input.touches)
                    {
                        Vector2 touchPos = Camera.main.ScreenToWorldPoint(touch.position);
                        touchPostions.Add(touchPos);
                    }
                    onTouchMove(touchPostions);
                }
            }
            else
            {
                // onTouchUp is called only when a pinch was actually in progress.
                if (multiTouchObject != null)
                    onTouchUp();
                multiTouchObject = null;
            }
        }
        float startDistance;
        Vector2 diffToPagePos;
        Vector2 startItemPos;
        float startScale;
        /// <summary>
        /// Stores the pinch's starting centre, finger distance and scale, plus the offset from the
        /// view's position to the centre, which onTouchMove scales to keep the point under the
        /// fingers in place.
        /// </summary>
        void onTouchDown(List<Vector2> touchPoints)
        {
            List<GameObject> zoomedOutItems = new List<GameObject>();
            // Receivers get an empty list along with the zoomStart notice; nothing here reads it
            // back afterwards.
            broadcast(ListenerType.zoomStart, new object[] { zoomedOutItems });

            startItemPos = page.View.transform.position;



            startTouchCenter = (touchPoints[0] + touchPoints[1]) / 2f;
            startDistance = (touchPoints[0] - touchPoints[1]).magnitude;
            startScale = page.View.transform.localScale.x;
            diffToPagePos = startTouchCenter - startItemPos;
        }
        RectTransform projectPageViewRectTransform;
        float minScale;
        Vector2 startTouchCenter;
        private void onTouchMove(List<Vector2> touchPoints)
        {
            var currentDistance = (touchPoints[0] - touchPoints[1]).magnitude;
            var touchCenter = (touchPoints[0] + touchPoints[1]) / 2f;

            var touchVector = touchCenter - startTouchCenter;

            // Scale follows the ratio of finger distances. For example, startScale 0.9 with the
            // distance going from 200 to 300 gives 1.35, a change of 1.5; an offset of (10, -20)
            // becomes (15, -30) and is subtracted from the current centre.
            float newScale = this.startScale * (currentDistance / startDistance);

            float changeScale = newScale / this.startScale;

            Vector3 newGapToPagePosition = diffToPagePos * changeScale;


            // Below the fit scale the view snaps back to minScale and is re-centred instead of
            // shrinking further.
            if (newScale >= minScale)
            {
                page.View.transform.localScale = new Vector3(newScale, newScale, page.View.transform.localScale.z);
                page.View.transform.position = new Vector3(touchCenter.x - newGapToPagePosition.x, touchCenter.y - newGapToPagePosition.y, page.View.transform.position.z);
            }
            else
            {
                //fit image to page          
                page.View.transform.localScale = new Vector3(minScale, minScale, page.View.transform.localScale.z);
                projectPageViewRectTransform.anchoredPosition = new Vector2(0, 0);
            }
        }

        private void onTouchUp()
        {
        }

        /// <summary>
        /// Finds the Root and Camera scene roots by name; if no Root exists,
        /// PagesManager.rootGameObject keeps whatever value it had. EditorManager, SelectionManager
        /// and the footer's FooterTouch are destroyed and new components added in their place, so
        /// each Init starts with fresh state.
        /// </summary>
        public void initEditor()
        {
            Scene activeScene = SceneManager.GetActiveScene();
            GameObject[] rootObjects = activeScene.GetRootGameObjects();

            foreach (GameObject rootObject in rootObjects)
            {
                if (rootObject.name.Equals("Root"))
                {
                    PagesManager.rootGameObject = rootObject;
                }

                if (rootObject.name.Equals("Camera"))
                {
                    sceneCamera = rootObject.GetComponent<Camera>();
                }
            }





            GameObject pageGameObject = PagesManager.rootGameObject.transform.Find("Editor_/Scene/Page").gameObject;

            GameObject editorManagerGameObject = PagesManager.rootGameObject.transform.Find("Editor_").gameObject;

            Destroy(editorManagerGameObject.gameObject.GetComponent<EditorManager>());

            var editorManager = editorManagerGameObject.AddComponent<EditorManager>();

            editorManager.currentPage = pageGameObject;

            GameObject footerGameObject = PagesManager.rootGameObject.transform.Find("Editor_/PageBars").gameObject;

            Destroy(footerGameObject.GetComponent<FooterTouch>());
              
            var threeDotClick = footerGameObject.AddComponent<ThreeDotClick>();

            // The footer's menu reports its chosen action back through onSettingsResult.
            threeDotClick.onSettingsResult = onSettingsResult;
            threeDotClick.pageGameObject = pageGameObject;

            GameObject sceneGameObject = PagesManager.rootGameObject.transform.Find("Editor_/Scene").gameObject;

            Destroy(sceneGameObject.GetComponent<SelectionManager>());

            var selectionManager = sceneGameObject.AddComponent<SelectionManager>();

            selectionManager.pinsParent = PagesManager.rootGameObject.transform.Find("Editor_/Scene/Editing/PinsPoints");


        }

        private Camera sceneCamera;

        /// <summary>
        /// action must be a string; the match is exact and case-sensitive, and unknown actions do
        /// nothing.
        /// </summary>
        public void onSettingsResult(object action)
        {
            var actionStr = (String)action;
            if (actionStr.Equals("PUBLISH"))
            {
                // The Publish page gets a list with the scene camera first and the page object
                // second.
                List<object> list = new List<object>();

                list.Add(sceneCamera);
                list.Add(pageRectTransform.gameObject);

                  

                PagesManager.showRootPage("ir.mirenor.appche2.Publish", list);
            }
            if (actionStr.Equals("SAVE"))
            {
                saveProject();
            }
            if (actionStr.Equals("EXIT"))
            {
                exitEditor();
            }
            if (actionStr.Equals("ZOOM"))
            {
                // Same fit as the lower clamp in onTouchMove: the view goes back to minScale,
                // centred in the page.
                page.View.transform.localScale = new Vector3(minScale, minScale, page.View.transform.localScale.z);
                projectPageViewRectTransform.anchoredPosition = new Vector2(0, 0);
            }
        }



        public override void onBackPress()
        {
            base.onBackPress();
            exitEditor();
        }

        /// <summary>
        /// Sends the same zoomStart broadcast a pinch does, saves, clears the static selection
        /// state, destroys the page's children (including the project view) and zeroes the mask
        /// bounds before showing the Loading page.
        /// </summary>
        public void exitEditor()
        {
            List<GameObject> destroyElements = new List<GameObject>();

            broadcast(ListenerType.zoomStart, new object[] { destroyElements });

            saveProject();

            SelectionManager.selectedItems.Clear();
            SelectionManager.selectedItemsCorners.Clear();
            SelectionManager.selectPinsOrder.Clear();
            SelectionManager.selectPinsOppositeIndex.Clear();

            for (int i = 0; i < pageRectTransform.childCount; i++)
            {
                Destroy(pageRectTransform.GetChild(i).gameObject);
            }

        


            spriteMaterial.SetFloat("_Left", 0);
            spriteMaterial.SetFloat("_Top", 0);
            spriteMaterial.SetFloat("_Right", 0);
            spriteMaterial.SetFloat("_Bottom", 0);

            PagesManager.showRootPage("ir.mirenor.appche2.Loading", true);
        }

        public void saveProject()
        {
            // Serialises the JSON mapped to the first page's view; a view missing from
            // ObjectToJsonMap throws KeyNotFoundException.
            string projectPageUi = editorsBuilder.project.Pages[0].ObjectToJsonMap[editorsBuilder.project.Pages[0].View].ToString();

            // Logs only the part past character 5000, minus the last three characters; a
            // 5010-character string logs Substring(5000, 7).
            if (projectPageUi.Length > 5003)
                Debug.Log(message: "projectPageUi : " + projectPageUi.Substring(5000, (projectPageUi.Length - 5000) - 3));

            // Overwrites the page UI file under the project's Page/Ui folder.
            FilesManager.writeText(Data + "/Page/Ui/Fa.page", projectPageUi);
        }

        /// <summary>
        /// Adds an ElementManager to the transform and, depth-first, to every descendant, with no
        /// check for one that is already there.
        /// </summary>
        public void makeEditable(Transform transform)
        {
            transform.gameObject.AddComponent<ElementManager>();

            for (int i = 0; i < transform.childCount; i++)
            {
                makeEditable(transform.GetChild(i));
            }
        }
    }
}
