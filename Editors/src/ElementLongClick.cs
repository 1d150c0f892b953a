using System.ComponentModel;
using AppcheManager = Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Editors
{
    /// <summary>
    /// This class detect the element being long pressed to call neccessory event for multiple selection operation.
    /// </summary>
    public class ElementLongClick : TouchBehaviour
    {
        private string elementId;

        void Start()
        {
            // The mode is set before base.Start() so the base setup sees LongClickTouch.
            touchMode = TouchMode.LongClickTouch;
            base.Start();
        }

        /// <summary>
        /// Manage what must be done when the element is touched up long.
        /// </summary>
        public override void onTouchUpLong()
        {
            // Add to the existing selection list if there is one
            if (AppcheManager.DataManager.appcheData.editor.current.page.selections.GetType()==typeof(BindingList<GameObject>)) 
            {
                // The BindingList constructor wraps the existing list rather than copying it, so
                // the Add below also lands in the current selection list; assigning the new
                // wrapper back replaces the stored reference.
                BindingList<GameObject> selections = new BindingList<GameObject>(AppcheManager.DataManager.appcheData.editor.current.page.selections);
                // There is no duplicate check, so long-pressing the same element again adds it a
                // second time.
                selections.Add(gameObject); // Add new element to selection list 
                AppcheManager.DataManager.appcheData.editor.current.page.selections = selections;
            }
            else 
            {
                BindingList<GameObject> selections = new BindingList<GameObject>(); // New selection list 
                selections.Add(gameObject); // Add element to selection list 
                AppcheManager.DataManager.appcheData.editor.current.page.selections = selections;
            }
        }
    }
}
