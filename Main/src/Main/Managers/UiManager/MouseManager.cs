/*
 * Routes left mouse button presses to TouchBehaviour components under the pointer, found with a 2D
 * point raycast on the layer named by ScreenManager.layerMaskName. On a press it picks at most one
 * receiver per touch mode, calls onTouchDownBase on each and stores them in recipient. Every later
 * frame sends them onTouchMoveBase, and the release sends onTouchUpBase and clears the list.
 * Within one frame the order is press, release, then move.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Main.Managers.UiManager {
    public class MouseManager : MonoBehaviour {
        private LayerMask touchInputMask;
        private List<TouchBehaviour> recipient;
        private bool isMoved;
        
        private void Start() {
            // If the name is not a defined layer, NameToLayer gives -1, and 1 << -1 is 1 << 31 in
            // C#, so only layer 31 is hit.
            touchInputMask = 1 << LayerMask.NameToLayer(ScreenManager.layerMaskName);
        }

        void Update() {
            //touch control
            if(Input.GetMouseButtonDown(0)) {
                Vector2 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A zero direction makes this a point test: every collider on the mask under the
                // pointer is returned, and the array order decides which behaviour wins each mode.
                RaycastHit2D[] hitArray = Physics2D.RaycastAll(mouseWorldPos, Vector2.zero, float.PositiveInfinity, touchInputMask);
                if (hitArray.Length > 0) {
                    recipient= new List<TouchBehaviour>();
                    bool eventInvoked = false;
                    bool longClickInvoked = false;
                    bool horTouchInvoked = false;
                    bool verTouchInvoked = false;
                    bool dragTouchInvoked = false;
                    bool blockTouch = false;
                    // A Block behaviour stops the scan of later hits, but the other behaviours on
                    // the same object and on earlier hits are still handled.
                    for(int i = 0; i < hitArray.Length&&(!blockTouch); i++) {
                        TouchBehaviour[] touchBehaviours = hitArray[i].transform.gameObject.GetComponents<TouchBehaviour>();
                        for (int j = 0; j < touchBehaviours.Length; j++) {
                            if (touchBehaviours[j].touchMode == TouchBehaviour.TouchMode.Click) {
                                if(!eventInvoked) {
                                    eventInvoked = true;
                                    recipient.Add(touchBehaviours[j]);
                                    touchBehaviours[j].onTouchDownBase(mouseWorldPos);
                                }
                            }
                            if (touchBehaviours[j].touchMode == TouchBehaviour.TouchMode.Block) {
                                    blockTouch = true;
                                }
                            
                            if (touchBehaviours[j].touchMode == TouchBehaviour.TouchMode.LongClickTouch) {
                                if(!longClickInvoked) {
                                    longClickInvoked = true;
                                    recipient.Add(touchBehaviours[j]);
                                    touchBehaviours[j].onTouchDownBase(mouseWorldPos);
                                }
                            }
                            if (touchBehaviours[j].touchMode == TouchBehaviour.TouchMode.HorizontalTouch) {
                                // Horizontal and vertical receivers may coexist, but either one
                                // excludes drag and drag excludes both. If a Drag behaviour is met
                                // first, later Horizontal and Vertical ones are skipped.
                                if(!horTouchInvoked&&!dragTouchInvoked) {
                                    horTouchInvoked = true;
                                    recipient.Add(touchBehaviours[j]);
                                    touchBehaviours[j].onTouchDownBase(mouseWorldPos);
                                }
                            }
                            if (touchBehaviours[j].touchMode == TouchBehaviour.TouchMode.VerticalTouch) {
                                if(!verTouchInvoked&&!dragTouchInvoked) {
                                    verTouchInvoked = true;
                                    recipient.Add(touchBehaviours[j]);
                                    touchBehaviours[j].onTouchDownBase(mouseWorldPos);
                                }
                            }
                            if (touchBehaviours[j].touchMode == TouchBehaviour.TouchMode.DragTouch) {
                                if(!dragTouchInvoked&&!horTouchInvoked&&!verTouchInvoked) {
                                    dragTouchInvoked = true;
                                    recipient.Add(touchBehaviours[j]);
                                    touchBehaviours[j].onTouchDownBase(mouseWorldPos);
                                }
                            }
                        }
                    }
                }
            }
        
            if(Input.GetMouseButtonUp(0)) {
                // The pointer position at release is passed, and clearing the list ends the move
                // calls.
                if(recipient!=null) {
                    Vector2 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    for (int i = 0; i < recipient.Count; i++) {
                        recipient[i].onTouchUpBase(mouseWorldPos);
                    }

                    recipient = null;
                }
            }

            // Move is sent every frame the list is set, including the press frame, whether or not
            // the pointer moved.
            if(recipient!=null) {
                Vector2 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                for (int i = 0; i < recipient.Count; i++) {
                    recipient[i].onTouchMoveBase(mouseWorldPos);
                }
            }
        }
    }
}
