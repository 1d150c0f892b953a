/*
 * Writes the position and size of the selected elements back into the project's JSON after an item
 * is moved up or a pin drag ends. Both handlers are registered on ComponentsListener broadcasts in
 * Awake and lead into updateDataAndPos, which measures each element against the first page's view
 * and stores the numbers in that element's JSON entry.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using ir.mirenor.appche2.Editors;
using Main.Managers.UiManager;

namespace ir.mirenor.appche2.Editors.Save
{
    public class SaveProject : MonoBehaviour
    {
        // Use this for initialization
        void Awake()
        {
            ComponentsListener.broadcastReceivers[ComponentsListener.ListenerType.LA_ITEM_MOVE_UP].Add(broadcast_OnItemMoveUp);
            ComponentsListener.broadcastReceivers[ComponentsListener.ListenerType.LA_PIN_CHANGE].Add(broadcast_onPinChange);
        }
        public void broadcast_OnItemMoveUp(params object[] list)
        {
            updateDataAndPos(SelectionManager.selectedItems);
        }
        public void broadcast_onPinChange(params object[] list)
        {
            // The third broadcast argument must be a PinSelectHandle.PinChange; only End saves, so
            // the updates during a drag are not written.
            PinSelectHandle.PinChange pinType = (PinSelectHandle.PinChange)list[2];
            if (pinType == PinSelectHandle.PinChange.End)
            {
                updateDataAndPos(SelectionManager.selectedItems);
            }
        }

        public void updateDataAndPos(List<GameObject> selectedItems)
        {
            foreach (GameObject selected in selectedItems)
            {
                // Each element is briefly moved under the page view and then returned to its
                // parent, so the stored values are measured against the view and not against any
                // nested container; SetParent keeps the world position by default, so the element
                // does not move on screen.
                RectTransform selectedRectTransform = (RectTransform)selected.transform;
                Transform parent = selectedRectTransform.parent;
                // Every selected object must have an entry in the first page's object-to-JSON map.
                JObject modifiedChild = Builder.editorsBuilder.project.Pages[0].ObjectToJsonMap[selected];
                JObject rectTransform = modifiedChild["rectTransform"].Value<JObject>();
                selectedRectTransform.SetParent(Builder.editorsBuilder.project.Pages[0].View.transform );
                rectTransform["horInfo"]["XL"] = selectedRectTransform.anchoredPosition.x;
                rectTransform["horInfo"]["WR"] = selectedRectTransform.sizeDelta.x;
                // y is negated so that the top offset is stored as a positive distance: an
                // anchoredPosition.y of -40 is saved as YT 40.
                rectTransform["verInfo"]["YT"] = -selectedRectTransform.anchoredPosition.y;
                rectTransform["verInfo"]["HB"] = selectedRectTransform.sizeDelta.y;

                selectedRectTransform.SetParent(parent);
            }
        }
    }
}
