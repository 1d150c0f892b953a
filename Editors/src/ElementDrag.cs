/*
 * Moves on-screen elements by dragging: a touch-down records the starting positions, and each move
 * shifts them by the finger's offset. If the touched object is in the current page's selection,
 * every selected element moves together. Otherwise the current page's view is moved instead.
 */
using AppcheManager = Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

namespace ir.mirenor.appche2.Editors
{
    public class ElementDrag : TouchBehaviour
    {

        /// <summary>
        /// These four lists are parallel, so entries at the same index describe one dragged item.
        /// </summary>
        List<Transform> startParents = new List<Transform>();
        List<Transform> startItems = new List<Transform>();
        List<Vector2> startTouches = new List<Vector2>();
        List<Vector3> startPositions = new List<Vector3>();

        // Start is called before the first frame update
        void Start()
        {
            touchMode = TouchMode.DragTouch;
            base.Start();
        }
        public override void onTouchDown(Vector2 touchPoint)
        {
            // Clearing first keeps items from an earlier drag from moving with this one.
            startParents.Clear();
            startItems.Clear();
            startTouches.Clear();
            startPositions.Clear();
            // The type check is exact, so a subclass or any other collection leaves the lists
            // empty, and later moves do nothing.
            if (AppcheManager.DataManager.appcheData.editor.current.page.selections.GetType() == typeof(BindingList<GameObject>))
            {
                BindingList<GameObject> selections = new BindingList<GameObject>(AppcheManager.DataManager.appcheData.editor.current.page.selections);
                if (selections.Contains(this.gameObject))
                {
                    for (int i = 0; i < selections.Count; i++)
                    {
                        startParents.Add(selections[i].transform.parent);
                        startItems.Add(selections[i].transform);
                        startTouches.Add(touchPoint);
                        startPositions.Add(selections[i].transform.position);
                    }
                }
                else
                {
                    // The touched element is not selected, so the whole page view is dragged.
                    RectTransform rectTransform = (RectTransform)Builder.pagesObjects[Builder.currentPageIndex].View.transform;
                    startParents.Add(rectTransform.parent);
                    startItems.Add(rectTransform);
                    startTouches.Add(touchPoint);
                    startPositions.Add(rectTransform.position);
                }
            }
        }
        public override void onTouchMove(Vector2 touchPoint)
        {
            for (int i = 0; i < startTouches.Count; i++)
            {
                // The offset is always measured from the original touch, not the last move. For
                // example, a touch starting at (100,200) that is now at (130,190) gives (30,-10),
                // applied to the stored start position, so repeated moves don't add up.
                Vector2 dif = touchPoint - startTouches[i];
                startItems[i].position = ScreenManager.moveByVector2(startPositions[i], dif);
            }
        }

    }
}
