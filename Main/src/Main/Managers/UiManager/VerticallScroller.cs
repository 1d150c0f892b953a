using System;
using UnityEngine;

namespace Main.Managers.UiManager
{
    /// <summary>
    /// Sits on the content of a vertical list, whose top starts at the top of its view: a drag
    /// scrolls the content within its height and an upward drag at the end calls onEndListener.
    /// </summary>
    public class VerticallScroller : TouchBehaviour
    {
        public Action onEndListener;
        private RectTransform viewRectTransform;
        private RectTransform contentRectTransform;
        private float startY;
        private Vector2 startTouch;

        public void init(RectTransform view)
        {
            touchMode = TouchMode.VerticalTouch;
            viewRectTransform = view;
            contentRectTransform = (RectTransform)transform;
            ScreenManager.makeTouchable(contentRectTransform);
        }

        private float scrollable()
        {
            return Mathf.Max(0, contentRectTransform.sizeDelta.y - viewRectTransform.sizeDelta.y);
        }

        public override void onTouchDown(Vector2 touchPoint)
        {
            startY = contentRectTransform.localPosition.y;
            startTouch = touchPoint;
        }

        public override void onTouchMove(Vector2 touchPoint)
        {
            ScreenManager.changeY(contentRectTransform, Mathf.Clamp(startY + touchPoint.y - startTouch.y, 0, scrollable()));
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            if (touchPoint.y > startTouch.y && contentRectTransform.localPosition.y >= scrollable() - 1 && onEndListener != null)
            {
                onEndListener();
            }
        }
    }
}
