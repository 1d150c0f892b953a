/*
 * Touch handle that drags one pin point of an element. On touch down it records the element's
 * transform state, moves the element under the current page's place RectTransform and switches its
 * pivot to top-left; on release it restores the saved pivot and parent. While dragging,
 * onTouchMove moves the pin point to the touch, and Update makes this handle follow the pin point
 * every frame. element must be set before Start, and PinPoint and OppositePinPoint before the
 * first frame and touch, since Update and onTouchDown read them.
 */
using System;
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace ir.mirenor.appche2.Editors.Pins
{
    public class PinDrag : TouchBehaviour
    {
        public GameObject element;

        private SpriteRenderer elementSpriteRenderer;
        private RectTransform pinPoint;
        private RectTransform oppositePinPoint;
        private RectTransform elementRectTransform;
        private Vector2 startTouch;
        private Vector2 startSizeDelta;
        private Vector3 startPos;
        private Vector3 startOppositePos;
        private Vector3 startElementPos;
        private Vector2 elementPivot;
        private Vector3 elementScale;
        private Quaternion elementRotation;
        private Vector3 elementAngles;
        /// <summary>
        /// Parent saved on touch down so onTouchUp can put the element back.
        /// </summary>
        private Transform elementParent;

        private SpriteRenderer holderSpriteRenderer;
        private GameObject spriteContainer;
        private GameObject spriteHaver;

        private void Start()
        {
            elementRectTransform = (RectTransform) element.transform;
            elementSpriteRenderer = elementRectTransform.GetComponent<SpriteRenderer>();
            touchMode = TouchMode.DragTouch;
            base.Start();
        }

        public override void onTouchDown(Vector2 touchPoint)
        {
            startOppositePos = oppositePinPoint.position;
            startPos = pinPoint.position;
            startSizeDelta = elementRectTransform.sizeDelta;
            startElementPos = elementRectTransform.position;
            startTouch = touchPoint;
            elementAngles = elementRectTransform.eulerAngles;
            elementScale = elementRectTransform.localScale;
            elementRotation = elementRectTransform.localRotation;
            // The original pivot is saved before changePivot replaces it, because onTouchUp
            // restores from it.
            elementPivot = elementRectTransform.pivot;
            elementParent = elementRectTransform.parent;
            elementRectTransform.SetParent(Builder.pagePlacesRectTransforms[Builder.currentPageIndex]);
            ScreenManager.changePivot(elementRectTransform, ScreenManager.ReadyPoints.TopLeft);
        }

        /// <summary>
        /// Adds a RectTransform to holderGameObject, parents it under the element and stretches it
        /// over the element with zero offsets, centred pivot, unit scale and no rotation. The
        /// element is first resized to the absolute values of its sizeDelta, so (-120, 80) gives a
        /// width of 120 and a height of 80.
        /// </summary>
        public void addContainerRectTransform
            (GameObject holderGameObject)
        {
            RectTransform containerRectTransform = holderGameObject.AddComponent<RectTransform>();
            containerRectTransform.SetParent(elementRectTransform);
            elementRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                Math.Abs(elementRectTransform.sizeDelta.x));
            elementRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                Math.Abs(elementRectTransform.sizeDelta.y));
            containerRectTransform.pivot = new Vector2(0.5f, 0.5f);
            containerRectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            containerRectTransform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            containerRectTransform.anchorMin = new Vector2(0, 0);
            containerRectTransform.anchorMax = new Vector2(1, 1);
            containerRectTransform.offsetMin = new Vector2(0, 0);
            containerRectTransform.offsetMax = new Vector2(0, 0);
            containerRectTransform.localPosition =
                new Vector3(0.0f, 0.0f, 0.0f);
            containerRectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
        }


        /// <summary>
        /// Puts spriteHaver under spriteContainer with both anchors on the container's top-left
        /// corner and a centred pivot, so a zero anchoredPosition places the haver's centre on that
        /// corner. The Vector3 given to anchoredPosition loses its z, so the local z is zeroed
        /// separately afterwards.
        /// </summary>
        public void addHaverRectTransform(GameObject spriteContainer, GameObject spriteHaver)
        {
            var haverRectTransform = spriteHaver.AddComponent<RectTransform>();
            haverRectTransform.SetParent(spriteContainer.transform);
            haverRectTransform.pivot = new Vector2(0.5f, 0.5f);
            haverRectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            haverRectTransform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            haverRectTransform.anchorMin = new Vector2(0, 1);
            haverRectTransform.anchorMax = new Vector2(0, 1);
            haverRectTransform.anchoredPosition = new Vector3(0.0f, 0.0f);
            var local3DPosition = haverRectTransform.transform.localPosition;
            local3DPosition = new Vector3(local3DPosition.x, local3DPosition.y, 0);
            haverRectTransform.transform.localPosition = local3DPosition;
        }

        public void addSpriteHolder()
        {
        }

        public override void onTouchMove(Vector2 touchPoint)
        {
            // The pin point takes this handle's z, so only its x and y follow the touch.
            pinPoint.position = new Vector3(touchPoint.x, touchPoint.y, transform.position.z);
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            // The saved pivot is restored while the element is still under the page place, and
            // only then is it returned to its saved parent.
            ScreenManager.changePivot(elementRectTransform, elementPivot);
            elementRectTransform.SetParent(elementParent);
        }

        private void Update()
        {
            Vector3 pinPointPosition = pinPoint.position;
            // The handle copies the pin point's x and y but keeps its own z.
            transform.position = new Vector3(pinPointPosition.x, pinPointPosition.y,
                transform.position.z);
            // Clears Unity's transform change flag, so a later check of pinPoint.hasChanged sees
            // only moves made after this frame's copy.
            pinPoint.hasChanged = false;
        }

        public RectTransform PinPoint
        {
            get => pinPoint;
            set => pinPoint = value;
        }

        public RectTransform OppositePinPoint
        {
            get => oppositePinPoint;
            set => oppositePinPoint = value;
        }
    }
}
