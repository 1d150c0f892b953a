using UnityEngine;

namespace Main.Managers.UiManager
{
    /// <summary>
    /// Base of every touchable object: MouseManager sends it the raw touch and the mode decides
    /// which of onTouchDown, onTouchMove, onTouchUp and onTouchUpLong the subclass hears. A click
    /// is a short release without drag; a longer one is a long click.
    /// </summary>
    public class TouchBehaviour : MonoBehaviour
    {
        /// <summary>
        /// MouseManager's six modes.
        /// </summary>
        public enum TouchMode
        {
            Click, Block, LongClickTouch, HorizontalTouch, VerticalTouch, DragTouch
        }

        /// <summary>
        /// A finger that travels further than this is a drag, not a click.
        /// </summary>
        public static float dragDistance = 20f;
        public static float longClickSeconds = 0.5f;

        public TouchMode touchMode;
        private Vector2 downPoint;
        private float downTime;
        private bool isDragged;

        public void Start()
        {
            if (GetComponent<BoxCollider2D>() == null)
            {
                ScreenManager.makeTouchable((RectTransform)transform);
            }
        }

        public virtual void onTouchDown(Vector2 touchPoint)
        {
        }

        public virtual void onTouchMove(Vector2 touchPoint)
        {
        }

        public virtual void onTouchUp(Vector2 touchPoint)
        {
        }

        public virtual void onTouchUpLong()
        {
        }

        private bool isMoveMode()
        {
            return touchMode == TouchMode.DragTouch || touchMode == TouchMode.HorizontalTouch || touchMode == TouchMode.VerticalTouch;
        }

        public void onTouchDownBase(Vector2 touchPoint)
        {
            downPoint = touchPoint;
            downTime = Time.time;
            isDragged = false;
            if (isMoveMode())
            {
                onTouchDown(touchPoint);
            }
        }

        public void onTouchMoveBase(Vector2 touchPoint)
        {
            if ((touchPoint - downPoint).magnitude > dragDistance)
            {
                isDragged = true;
            }
            if (isMoveMode())
            {
                onTouchMove(touchPoint);
            }
        }

        public void onTouchUpBase(Vector2 touchPoint)
        {
            if (isMoveMode())
            {
                onTouchUp(touchPoint);
            }
            else if (touchMode == TouchMode.Click && !isDragged && Time.time - downTime < longClickSeconds)
            {
                onTouchUp(touchPoint);
            }
            else if (touchMode == TouchMode.LongClickTouch && !isDragged && Time.time - downTime >= longClickSeconds)
            {
                onTouchUpLong();
            }
        }
    }
}
