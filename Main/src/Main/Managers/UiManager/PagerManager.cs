/*
 * Slides a wide content rect inside a view and snaps it to whole view-width pages. init must run
 * first, since it sets the view, the touch mode and the slide range. Every x change goes through
 * moveTo, which reports it to onXChangeListener, and onIndexChangeListener fires only when a
 * release lands on a page other than the last one.
 */
using System;
using UnityEngine;

namespace Main.Managers.UiManager
{
    /// <summary>
    /// Sits on the content of a horizontal pager: a drag moves the content inside its view and the
    /// release snaps it to the nearest page.
    /// </summary>
    public class PagerManager : TouchBehaviour
    {
        public RectTransform contentRectTransform;
        public float movableWidth;
        public Action<int> onIndexChangeListener;
        public Action<float> onXChangeListener;
        private RectTransform viewRectTransform;
        private float startX;
        private Vector2 startTouch;
        private int index;

        public void init(RectTransform view)
        {
            touchMode = TouchMode.HorizontalTouch;
            viewRectTransform = view;
            contentRectTransform = (RectTransform)transform;
            // Example: content 2160 wide in a 720 view gives 1440, so the pages sit at x 0, -720
            // and -1440; content no wider than the view gives 0 and cannot slide.
            movableWidth = Mathf.Max(0, contentRectTransform.sizeDelta.x - view.sizeDelta.x);
            ScreenManager.makeTouchable(contentRectTransform);
            index = getIndex();
        }

        public int getIndex()
        {
            // A page is one view width: x -1000 gives 1000 / 720 = 1.39, which rounds to page 1.
            return Mathf.RoundToInt(-contentRectTransform.localPosition.x / viewRectTransform.sizeDelta.x);
        }

        public override void onTouchDown(Vector2 touchPoint)
        {
            startX = contentRectTransform.localPosition.x;
            startTouch = touchPoint;
        }

        public override void onTouchMove(Vector2 touchPoint)
        {
            // Only the finger's horizontal travel from touch-down counts, added to the start x and
            // kept within the slide range.
            moveTo(Mathf.Clamp(startX + touchPoint.x - startTouch.x, -movableWidth, 0));
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            int newIndex = getIndex();
            moveTo(-newIndex * viewRectTransform.sizeDelta.x);
            if (newIndex != index)
            {
                index = newIndex;
                if (onIndexChangeListener != null)
                {
                    onIndexChangeListener(index);
                }
            }
        }

        private void moveTo(float x)
        {
            ScreenManager.changeX(contentRectTransform, x);
            if (onXChangeListener != null)
            {
                onXChangeListener(x);
            }
        }
    }
}
