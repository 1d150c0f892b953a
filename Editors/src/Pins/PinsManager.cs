/*
 * Shows drag handles around each element selected in the editor. Start turns eight named children
 * into hidden, detached templates and subscribes to the selection path in the data manager. Each
 * selection change destroys the previous handles and builds nine new ones per selected element
 * from those templates. addPinPoint puts an invisible anchor object on the element at each
 * handle's spot and gives the handle a PinDrag pointing at that anchor. A last pass links each
 * PinDrag to the anchor of the handle across from it, which works because the handle list and the
 * PinDrag list grow in the same order, nine entries per element.
 */
using Main.Managers.UiManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.Pins
{
    public class PinsManager : MonoBehaviour
    {
        /// <summary>
        /// Template handles taken from this object's children in Start; they stay inactive and
        /// unparented and serve as the source for Instantiate.
        /// </summary>
        private RectTransform topLeftCornerPinSample;
        private RectTransform topRightCornerPinSample;
        private RectTransform bottomLeftCornerPinSample;
        private RectTransform bottomRightCornerPinSample;
        private RectTransform centerVerPinSample;
        private RectTransform centerHorPinSample;
        private RectTransform pivotPinSample;
        private RectTransform rotateSample;

        /// <summary>
        /// Handles built for the current selection, nine per element, parented under this object
        /// and destroyed on the next selection change.
        /// </summary>
        private List<GameObject> currentPins = new List<GameObject>();
        /// <summary>
        /// Empty anchor objects that addPinPoint creates inside the selected elements, one per
        /// handle, destroyed together with the handles.
        /// </summary>
        private List<GameObject> currentPinsPoints = new List<GameObject>();
        /// <summary>
        /// PinDrag components in the same order as currentPins, so index i belongs to element i / 9
        /// and to position i % 9 around it.
        /// </summary>
        private List<PinDrag> currentPinsDrags = new List<PinDrag>(); 
        /// <summary>
        /// Offsets, within a block of nine, of the handle opposite each handle, appended in the
        /// same order as the drags.
        /// </summary>
        private List<int> oppositeIndexs = new List<int>();

        private void Start()
        {
            // Find returns null for a missing child name, and the calls below would then fail, so
            // all eight children must exist under these exact names.
            topLeftCornerPinSample = (RectTransform)transform.Find("TopLeftCorner");
            topRightCornerPinSample = (RectTransform)transform.Find("TopRightCorner");
            bottomLeftCornerPinSample = (RectTransform)transform.Find("BottomLeftCorner");
            bottomRightCornerPinSample = (RectTransform)transform.Find("BottomRightCorner");
            centerVerPinSample = (RectTransform)transform.Find("CenterVer");
            centerHorPinSample = (RectTransform)transform.Find("CenterHor");
            pivotPinSample = (RectTransform)transform.Find("Pivot");
            rotateSample = (RectTransform)transform.Find("Rotate");

            // Every template gets a top-left pivot, so its copies are positioned by their top-left
            // corner.
            ScreenManager.changePivot(topLeftCornerPinSample, ScreenManager.ReadyPoints.TopLeft);
            ScreenManager.changePivot(topRightCornerPinSample, ScreenManager.ReadyPoints.TopLeft);
            ScreenManager.changePivot(bottomLeftCornerPinSample, ScreenManager.ReadyPoints.TopLeft);
            ScreenManager.changePivot(bottomRightCornerPinSample, ScreenManager.ReadyPoints.TopLeft);

            ScreenManager.changePivot(centerVerPinSample, ScreenManager.ReadyPoints.TopLeft);
            ScreenManager.changePivot(centerHorPinSample, ScreenManager.ReadyPoints.TopLeft);
            ScreenManager.changePivot(pivotPinSample, ScreenManager.ReadyPoints.TopLeft);
            ScreenManager.changePivot(rotateSample , ScreenManager.ReadyPoints.TopLeft);

            // Detaching keeps the templates out of this object's hierarchy, and deactivating hides
            // them; copies made from an inactive template also start inactive and are switched on
            // one by one later.
            topLeftCornerPinSample.SetParent(null);
            topRightCornerPinSample.SetParent(null);
            bottomLeftCornerPinSample.SetParent(null);
            bottomRightCornerPinSample.SetParent(null);

            centerVerPinSample.SetParent(null);
            centerHorPinSample.SetParent(null);
            pivotPinSample.SetParent(null);
            rotateSample.SetParent(null);

            topLeftCornerPinSample.gameObject.SetActive(false);
            topRightCornerPinSample.gameObject.SetActive(false);
            bottomLeftCornerPinSample.gameObject.SetActive(false);
            bottomRightCornerPinSample.gameObject.SetActive(false);

            centerVerPinSample.gameObject.SetActive(false);
            centerHorPinSample.gameObject.SetActive(false);
            pivotPinSample.gameObject.SetActive(false);
            rotateSample.gameObject.SetActive(false);

            // Registers onSelectionChange for changes under the selections path, so the handles
            // are rebuilt whenever the selection list changes.
            Main.Managers.AppcheManager.DataManager.listen( "/editor/current/page/selections", onSelectionChange, "/");
        }

        public void onSelectionChange(object sender, PropertyChangedEventArgs e)
        {
            // Old handles and anchor points are destroyed first; the PinDrag list is only cleared,
            // because its components live on the destroyed handles.
            foreach (var i in currentPins)
            {
                UnityEngine.Object.Destroy(i);
            }
            currentPins.Clear();
            foreach (var i in currentPinsPoints)
            {
                UnityEngine.Object.Destroy(i);
            }
            currentPinsPoints.Clear();
            currentPinsDrags.Clear();


            // Reads the selection list straight from the app data; an empty list leaves no handles
            // at all.
            BindingList<GameObject> selections = Main.Managers.AppcheManager.DataManager.appcheData.editor.current.page.selections;

            for (int i = 0; i < selections.Count; i++)
            {
                // Each selected object must carry a RectTransform, or addPinPoint fails on the
                // null.
                RectTransform selectRectTransform = selections[i].GetComponent<RectTransform>();
                // j walks clockwise from the top-left corner through the eight edge handles, then
                // adds the pivot handle as j = 8; the opposite of handle j < 8 is (j + 4) % 8, so
                // 1 (top) pairs with 5 (bottom), and the pivot pairs with itself.
                for (int j = 0; j < 9; j++)
                {
                    RectTransform PinRectTransform = null;
                    switch (j)
                    {
                        case 0:
                            oppositeIndexs.Add(4);
                            PinRectTransform = UnityEngine.Object.Instantiate(topLeftCornerPinSample);
                            addPinPoint(selectRectTransform, PinRectTransform, ScreenManager.ReadyPoints.TopLeft);
                            break;
                        case 1:
                            oppositeIndexs.Add(5);
                            // The top and bottom edges reuse the horizontal center template, and
                            // the left and right edges reuse the vertical one.
                            PinRectTransform = UnityEngine.Object.Instantiate(centerHorPinSample);
                            addPinPoint(selectRectTransform, PinRectTransform, ScreenManager.ReadyPoints.Top);
                            break;
                        case 2:
                            oppositeIndexs.Add(6);
                            PinRectTransform = UnityEngine.Object.Instantiate(topRightCornerPinSample);
                            addPinPoint(selectRectTransform, PinRectTransform, ScreenManager.ReadyPoints.TopRight);
                            break;
                        case 3:
                            oppositeIndexs.Add(7);
                            PinRectTransform = UnityEngine.Object.Instantiate(centerVerPinSample);
                            addPinPoint(selectRectTransform, PinRectTransform, ScreenManager.ReadyPoints.Right);
                            break;
                        case 4:
                            oppositeIndexs.Add(0);
                            PinRectTransform = UnityEngine.Object.Instantiate(bottomRightCornerPinSample);
                            addPinPoint(selectRectTransform, PinRectTransform, ScreenManager.ReadyPoints.BottomRight);
                            break;
                        case 5:
                            oppositeIndexs.Add(1);
                            PinRectTransform = UnityEngine.Object.Instantiate(centerHorPinSample);
                            addPinPoint(selectRectTransform, PinRectTransform, ScreenManager.ReadyPoints.Bottom);
                            break;
                        case 6:
                            oppositeIndexs.Add(2);
                            PinRectTransform = UnityEngine.Object.Instantiate(bottomLeftCornerPinSample);
                            addPinPoint(selectRectTransform, PinRectTransform, ScreenManager.ReadyPoints.BottomLeft);
                            break;
                        case 7:
                            oppositeIndexs.Add(3);
                            PinRectTransform = UnityEngine.Object.Instantiate(centerVerPinSample);
                            addPinPoint(selectRectTransform, PinRectTransform, ScreenManager.ReadyPoints.Left);
                            break;
                        case 8:
                            oppositeIndexs.Add(8);
                            // The pivot handle's anchor sits at the element's top-left point, the
                            // same spot as handle 0.
                            PinRectTransform = UnityEngine.Object.Instantiate(pivotPinSample);
                            addPinPoint(selectRectTransform, PinRectTransform, ScreenManager.ReadyPoints.TopLeft);
                            break;
                        default:
                            break;
                    }
                    // addPinPoint has already run by this point, so the PinDrag it appended takes
                    // the same slot as the handle appended to currentPins here.
                    PinRectTransform.gameObject.SetActive(true);
                    PinRectTransform.SetParent(transform);
                    currentPins.Add(PinRectTransform.gameObject);
                }

            }
            // Gives each handle's drag the anchor point of its opposite handle, looked up through
            // the pairs recorded above within the same element's nine handles.
            for (int i = 0; i < currentPinsDrags.Count; i++)
            {
                // i - i % 9 is the first index of the element's block: for i = 11 it is 9, so an
                // offset of 6 selects drag 15.
                currentPinsDrags[i].OppositePinPoint = currentPinsDrags[i - i % 9 + oppositeIndexs[i]].PinPoint;
            }
        }


        /// <summary>
        /// Creates an empty object named after the ready point inside the selected element, anchors
        /// it there, and adds a PinDrag to the handle that is tied to that anchor and to the
        /// element.
        /// </summary>
        public void addPinPoint(RectTransform selectRectTransform, RectTransform pinRectTransform, ScreenManager.ReadyPoints readyPoint)
        {
            GameObject pivotPinPoint = new GameObject();
            currentPinsPoints.Add(pivotPinPoint);
            pivotPinPoint.name = "#" + readyPoint;
            pivotPinPoint.transform.SetParent(selectRectTransform.transform);

            RectTransform pinPointRect = pivotPinPoint.AddComponent<RectTransform>();
            // Both anchor corners are set to the same ready point, so with a zero anchored
            // position the object sits exactly on that point of the element and stays there as the
            // element moves or is resized.
            ScreenManager.changeAnchors(pinPointRect, readyPoint, readyPoint);
            ScreenManager.changeZ(pinRectTransform, -6000);
            pinPointRect.anchoredPosition = new Vector3(0, 0, transform.position.z);
            PinDrag pinDrag = pinRectTransform.gameObject.AddComponent<PinDrag>();
            pinDrag.PinPoint = pinPointRect;
            pinDrag.element = selectRectTransform.gameObject;
            // Appended in step with currentPins and oppositeIndexs, which the opposite lookup in
            // onSelectionChange depends on.
            currentPinsDrags.Add(pinDrag);
        }

    }
}
