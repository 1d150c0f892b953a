/*
 * Drags the whole current selection by any one of its items. Touch-down selects this item and
 * stores the finger point and each selected item's position, and every move then sets each item to
 * its stored position plus the finger's travel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Main.Managers.UiManager
{
    /// <summary>
    /// On every editor item: a touch selects the item, a drag moves the selected items with the
    /// finger, and the release after a move broadcasts LA_ITEM_MOVE_UP.
    /// </summary>
    public class ItemTouch : TouchBehaviour
    {
        private Vector2 startTouch;
        private List<Vector3> startPositions = new List<Vector3>();
        private bool isMoved;

        private void Awake()
        {
            touchMode = TouchMode.DragTouch;
        }

        public override void onTouchDown(Vector2 touchPoint)
        {
            // The start positions are read after this broadcast returns, so they come from
            // whatever SelectionManager.selectedItems holds at that point.
            ComponentsListener.broadcast(ComponentsListener.ListenerType.SELECT, new object[] { new List<GameObject> { gameObject } });
            startTouch = touchPoint;
            isMoved = false;
            startPositions.Clear();
            foreach (var item in SelectionManager.selectedItems)
            {
                startPositions.Add(item.transform.position);
            }
        }

        public override void onTouchMove(Vector2 touchPoint)
        {
            var move = touchPoint - startTouch;
            // Once set, isMoved stays true until the next touch-down, even if the finger comes
            // back.
            if (move.magnitude > dragDistance)
            {
                isMoved = true;
            }
            if (!isMoved)
            {
                return;
            }
            for (int i = 0; i < startPositions.Count; i++)
            {
                // Items are placed from their stored start, not their last place, so steps never
                // add up: start (100, 50, 4) with travel (30, -10) gives (130, 40, 4); index i
                // assumes the selection's order from touch-down.
                SelectionManager.selectedItems[i].transform.position = ScreenManager.moveByVector2(startPositions[i], move);
            }
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            if (isMoved)
            {
                ComponentsListener.broadcast(ComponentsListener.ListenerType.LA_ITEM_MOVE_UP, new object[] { SelectionManager.selectedItems });
            }
        }
    }
}
