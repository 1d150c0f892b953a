/*
 * This builds a scrollable tree of a page object's descendants inside a dialog. In Start, Builder
 * caches its child transforms. It then scales the background, sizes itself to the page, and gives
 * the GameObject held in Data to a new ShowTree. ShowTree walks the hierarchy depth first and
 * clones a detached template row for each descendant that has a BoxCollider2D. Each row carries a
 * TreeItemClick that broadcasts a SELECT of its object and closes the dialog through the static
 * treeBuilder reference.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Main.Managers.AppcheManager ;
using Main.Managers.UiManager;

namespace ir.mirenor.appche2.Tree {
    public class Builder : AppcheBehaviour {

        /// <summary>
        /// Start assigns this, so it always points at the Builder that started most recently.
        /// TreeItemClick uses it to close the dialog.
        /// </summary>
        public static Builder treeBuilder;

        private RectTransform treeRectTransform;
        private RectTransform bgRectTransform;
        private RectTransform dialogRectTransform;
        private RectTransform scrollRectTransform;

        private TextMeshPro titleTextMeshPro;

        /// <summary>
        /// This must hold the page GameObject before Start runs, because build casts it directly.
        /// </summary>
        public object Data;

        
        private void Start() {
            treeBuilder = this;
            
            treeRectTransform = GetComponent<RectTransform>();
            bgRectTransform = treeRectTransform.Find("Hover").GetComponent<RectTransform>();
            dialogRectTransform = treeRectTransform.Find("Dialog").GetComponent<RectTransform>();
            scrollRectTransform = dialogRectTransform.Find("Body/Scroll").GetComponent<RectTransform>();
            titleTextMeshPro = dialogRectTransform.Find("Header/Title").GetComponent<TextMeshPro>();
            build();
        }

        public void build() {

            // The background is only enlarged when pageScale is above 1. Any smaller scale leaves
            // it at its authored size.
            if (ScreenManager.pageScale > 1) {
                bgRectTransform.localScale = new Vector3(ScreenManager.pageScale, ScreenManager.pageScale, 1);
            }

            treeRectTransform.sizeDelta = new Vector2(ScreenManager.pageWidth, ScreenManager.pageHeight);
            ShowTree showTree = new ShowTree(scrollRectTransform);
            GameObject pageGameObject = (GameObject) Data;
            titleTextMeshPro.text = PersianManager.toEnglishNum(PersianManager.toPersian(pageGameObject.name, false));
            showTree.show(pageGameObject);
        }

        public void destroy() {
            Destroy(gameObject);
        }

        /// <summary>
        /// The back button closes the tree in the same way a row tap does.
        /// </summary>
        public override void onBackPress() {
            base.onBackPress();
            Destroy(gameObject);
        }
    }

    public class ShowTree  {
        
        public RectTransform treeScroll;
        private GameObject pageGameObject;
        public RectTransform sampleItemRectTransform;
        private RectTransform scrollContent;

        private float  currentY;
        private float currentHeight;
        private int depth;

        private GameObject selectedGameObject;
        private bool rootPass;
        
        public ShowTree(RectTransform treeScroll) {
            this.treeScroll = treeScroll;
            scrollContent = treeScroll.Find("Content").GetComponent<RectTransform>();
            // The template row is detached and hidden so that it never appears among the rows.
            // Every row is cloned from it.
            scrollContent.gameObject.AddComponent<VerticallScroller>().init(treeScroll);
            sampleItemRectTransform = (RectTransform) scrollContent.Find("Item");
            sampleItemRectTransform.SetParent(null);
            sampleItemRectTransform.gameObject.SetActive(false);
        }

        public void show(GameObject pageGameObject) {
            this.pageGameObject = pageGameObject;
            // Only the first selected item is highlighted in the tree.
            if (SelectionManager.selectedItems.Count > 0) {
                selectedGameObject = SelectionManager.selectedItems[0];
            }

            currentY = 0;
            currentHeight = 0;
           addItem(pageGameObject);
           // The content height becomes the summed height of all placed rows, so the scroller
           // covers exactly the list.
           scrollContent.sizeDelta = new Vector2(scrollContent.sizeDelta.x, currentHeight);
        }

        /// <summary>
        /// This is a pre-order recursion. depth is 1 for the page itself and 2 for its direct
        /// children. The first call, the page, is skipped by rootPass, so the page gets no row.
        /// Objects without a BoxCollider2D get no row, but their children are still visited.
        /// </summary>
        public void addItem(GameObject currentGameObject) {
            depth++;
            if (!rootPass) {
                rootPass = true;
            }
            else  if (currentGameObject.GetComponent<BoxCollider2D>() != null) {
                RectTransform rectTransform = getTreeItem(currentGameObject);
                rectTransform.SetParent(scrollContent);
                // Rows stack downward in visit order. With rows 40 high they sit at 0, -40, -80.
                rectTransform.anchoredPosition = new Vector2(0, - currentY);
                currentY += rectTransform.sizeDelta.y;
                currentHeight += rectTransform.sizeDelta.y;
            }

            for (int i = 0; i < currentGameObject.transform.childCount; i++) {
                addItem(currentGameObject.transform.GetChild(i).gameObject);
            }
            depth--;
        }

        public RectTransform getTreeItem(GameObject currentGameObject) {
            RectTransform rectTransform = Object.Instantiate(sampleItemRectTransform);
                      rectTransform.gameObject.SetActive(true);
                      TextMeshPro textMeshPro = rectTransform.Find("Title").GetComponent<TextMeshPro>();
                      textMeshPro.text = PersianManager.toEnglishNum(PersianManager.toPersian(currentGameObject.name, false));

                      bool selected = selectedGameObject != null && currentGameObject == selectedGameObject;
                      if (selected) {
                          textMeshPro.color = new Color(0.26f, 0.59f, 0.89f);
                      }
                      else {
                          textMeshPro.color = Color.white;
                      }
                      
                      RectTransform arrow = rectTransform.Find("ArrowPlace").GetComponent<RectTransform>();
                      RectTransform circle = rectTransform.Find("Circle").GetComponent<RectTransform>();
                      ScreenManager.changePivot(arrow, ScreenManager.ReadyPoints.Left);
                      // The indent grows by 37 per level below the page's direct children. Depth 2
                      // gets 0, depth 3 gets 37, and depth 4 gets 74.
                      float space = (depth - 2) * 37 ;
                      // The arrow is chosen only by checking whether the first child has a
                      // BoxCollider2D. Later children are not checked.
                      if (currentGameObject.transform.childCount > 0 && currentGameObject.transform.GetChild(0).GetComponent<BoxCollider2D>() != null) {
                              // Each clone starts from the template's rotation, so this turn
                              // applies once per row.
                              arrow.Rotate(0, 0, -90);
                              arrow.gameObject.SetActive(true);
                              circle.gameObject.SetActive(false);
                              arrow.anchoredPosition = new Vector2(arrow.anchoredPosition.x + space, arrow.anchoredPosition.y);
                              SpriteRenderer arrowRenderer = arrow.Find("Arrow").GetComponent<SpriteRenderer>();
                              if (selected) {
                                  arrowRenderer.color = new Color(0.26f, 0.59f, 0.89f);
                              }
                              else {
                                  arrowRenderer.color = new Color(0.50f, 0.51f, 0.53f);
                              }

                      } else {
                              arrow.gameObject.SetActive(false);
                              circle.gameObject.SetActive(true);
                              // The dot takes the arrow's x plus the indent, so it sits where the
                              // arrow would have been.
                              circle.anchoredPosition = new Vector2(arrow.anchoredPosition.x + space, circle.anchoredPosition.y);
                              SpriteRenderer dotRenderer = circle.GetComponent<SpriteRenderer>();
                              if (selected) {
                                  dotRenderer.color = new Color(0.26f, 0.59f, 0.89f);
                              }
                              else {
                                  dotRenderer.color = new Color(0.50f, 0.51f, 0.53f);
                              }
                      }
                      
                      RectTransform title = textMeshPro.GetComponent<RectTransform>();
                      // The title moves right by the indent and shrinks by the same amount, which
                      // keeps its right edge fixed. At depth 3 it shifts 37 and loses 37 of width.
                      title.anchoredPosition = new Vector2( title.anchoredPosition.x + space, title.anchoredPosition.y);
                      title.sizeDelta = new Vector2(title.sizeDelta.x - space , title.sizeDelta.y);
                      // The row remembers which object it stands for, so a tap can select it.
                      TreeItemClick treeItemClick = rectTransform.gameObject.AddComponent<TreeItemClick>();
                      treeItemClick.itemGameObject = currentGameObject;

                      return rectTransform;
        }
    }
    
    public class TreeItemClick : TouchBehaviour {

        /// <summary>
        /// The page element this entry stands for.
        /// </summary>
        public GameObject itemGameObject;

        private void Start() {
            // The mode is set before the base Start runs, which may read it.
            touchMode = TouchMode.Click;
            base.Start();
        }

        public override void onTouchUp(Vector2 touchPoint) {
            List<GameObject> items = new List<GameObject>();
            items.Add(itemGameObject);
            // The listeners receive a one-element list wrapped as the single argument of the
            // broadcast.
            ComponentsListener.broadcast(ComponentsListener.ListenerType.SELECT, new object[] { items });
           // After selecting, the tree dialog closes itself.
           Builder.treeBuilder.destroy();
        }
    }

}
