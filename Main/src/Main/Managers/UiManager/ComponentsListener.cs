using System;
using System.Collections.Generic;

namespace Main.Managers.UiManager
{
    /// <summary>
    /// Editor-wide broadcasts: every receiver registered for a type hears each broadcast of it.
    /// </summary>
    public class ComponentsListener
    {
        public enum ListenerType
        {
            zoomStart,
            SELECT,
            LA_ITEM_MOVE_UP,
            LA_PIN_CHANGE
        }

        public static Dictionary<ListenerType, List<Action<object[]>>> broadcastReceivers = new Dictionary<ListenerType, List<Action<object[]>>>();

        public static void init()
        {
            foreach (ListenerType type in Enum.GetValues(typeof(ListenerType)))
            {
                broadcastReceivers[type] = new List<Action<object[]>>();
            }
        }

        public static void broadcast(ListenerType type, object[] list)
        {
            // A copy, so a receiver may register or unregister while the broadcast runs.
            foreach (var receiver in new List<Action<object[]>>(broadcastReceivers[type]))
            {
                receiver(list);
            }
        }
    }
}
