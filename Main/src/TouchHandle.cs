/*
 * Each frame, this routes touches from two or more fingers to a 2D object implementing
 * MultiTouchListener, first ending any single-touch sessions stored in the shared static
 * dictionaries. On the first multi-touch frame it raycasts every touch to pick the target and
 * sends onTouchDown. Later frames send onTouchMove with all points. Dropping below two touches
 * sends onTouchUp and clears the target.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchHandle : MonoBehaviour
{
    public LayerMask touchInputMask;

    /// <summary>
    /// Static, so it is shared by every instance; Update only reads and clears it, calling
    /// onTouchUp on each stored object.
    /// </summary>
    public static Dictionary<int, GameObject> myTouches = new Dictionary<int, GameObject>();

    public static Dictionary<int, Vector2> myTouchesLastMove = new Dictionary<int, Vector2>();

    private GameObject multiTouchObject;

    private void Update()
    {
        if (Input.touches.Length > 1)
        {
            //Clear SingleTouch to Run onTouchUp
            if (myTouches.Count > 0)
            {
                foreach (var touch in myTouches)
                {
                    // Each key here must also exist in myTouchesLastMove, whose stored point is
                    // passed as the release position.
                    myTouches[touch.Key].GetComponent<SingleTouchListener>().onTouchUp(myTouchesLastMove[touch.Key]);
                }
                myTouches.Clear();
            }

            //Run onTouchDown to MultiTouch
            if (multiTouchObject == null)
            {
                foreach (Touch touch in Input.touches)
                {
                    Vector2 touchPosition = Camera.main.ScreenToWorldPoint(touch.position);

                    // A zero direction makes this a point test that returns every collider on
                    // touchInputMask under the touch.
                    RaycastHit2D[] touches = Physics2D.RaycastAll(touchPosition, Vector2.zero, Mathf.Infinity, touchInputMask);

                    for (int i = 0; i < touches.Length; i++)
                    {
                        if (touches[i].transform.GetComponent<MultiTouchListener>() != null)
                        {
                            // break only leaves the inner loop, so a later touch that hits a
                            // listener replaces this choice.
                            multiTouchObject = touches[i].transform.gameObject;
                            break;
                        }
                    }
                }
                // If nothing was hit, the target stays null and the search repeats next frame.
                if (multiTouchObject != null)
                {
                    List<Vector2> touchPoints = new List<Vector2>();
                    foreach (Touch touch in Input.touches)
                    {
                        Vector2 touchPosition = Camera.main.ScreenToWorldPoint(touch.position);
                        touchPoints.Add(touchPosition);
                    }
                    multiTouchObject.GetComponent<MultiTouchListener>().onTouchDown(touchPoints);
                }
            }
            else
            {
                //Run onTouchMove to MultiTouch
                List<Vector2> touchPoints = new List<Vector2>();
                foreach (Touch touch in Input.touches)
                {
                    Vector2 touchPosition = Camera.main.ScreenToWorldPoint(touch.position);
                    touchPoints.Add(touchPosition);
                }
                multiTouchObject.GetComponent<MultiTouchListener>().onTouchMove(touchPoints);
            }
        }
        else
        {
            if (multiTouchObject != null)
            {
                multiTouchObject.GetComponent<MultiTouchListener>().onTouchUp();
            }
            // Resetting the target here makes the next multi-touch begin with a fresh onTouchDown.
            multiTouchObject = null;
        }
    }
}
