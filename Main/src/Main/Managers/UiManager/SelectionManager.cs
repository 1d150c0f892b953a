using System.Collections.Generic;
using UnityEngine;

namespace Main.Managers.UiManager
{
    /// <summary>
    /// Keeps the editor's selection: a SELECT broadcast makes its items the selected ones.
    /// </summary>
    public class SelectionManager : MonoBehaviour
    {
        public static List<GameObject> selectedItems = new List<GameObject>();
        public static List<Vector3[]> selectedItemsCorners = new List<Vector3[]>();
        public static List<int> selectPinsOrder = new List<int>();
        public static List<int> selectPinsOppositeIndex = new List<int>();
        public Transform pinsParent;

        private void Awake()
        {
            ComponentsListener.broadcastReceivers[ComponentsListener.ListenerType.SELECT].Add(onSelect);
        }

        private void onSelect(object[] list)
        {
            selectedItems.Clear();
            selectedItems.AddRange((List<GameObject>)list[0]);
        }

        private void OnDestroy()
        {
            ComponentsListener.broadcastReceivers[ComponentsListener.ListenerType.SELECT].Remove(onSelect);
        }
    }

    /// <summary>
    /// The stages of a pin drag, as LA_PIN_CHANGE broadcasts carry them.
    /// </summary>
    public class PinSelectHandle
    {
        public enum PinChange
        {
            Start,
            Move,
            End
        }
    }
}
