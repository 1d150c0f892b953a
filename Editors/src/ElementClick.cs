/*
 * Toggles the selection on the editor's current page when this element is clicked. A click on the
 * element that is the only one selected clears the selection. Any other click replaces the
 * selection with a new list that holds just this element. Both branches write the list back to the
 * page's selections.
 */
using System.ComponentModel;
using AppcheManager = Main.Managers.AppcheManager;
using Main.Managers.UiManager;
using UnityEngine;

namespace ir.mirenor.appche2.Editors
{
    public class ElementClick : TouchBehaviour
    {
        private string elementId;
   

        public ElementClick()
        {
           
          
            }

        void Start()
        {
            touchMode = TouchMode.Click;
            base.Start();
           
        }

        public override void onTouchUp(Vector2 touchPoint)
        {
            // An exact type comparison, so a subclass of BindingList<GameObject> or any other type
            // goes to the else branch and is replaced.
            if (AppcheManager.DataManager.appcheData.editor.current.page.selections.GetType() ==
                typeof(BindingList<GameObject>))
            {
                BindingList<GameObject> selections =
                    (BindingList<GameObject>) AppcheManager.DataManager.appcheData.editor.current.page.selections;
                if (selections.Count == 1 && selections.Contains(this.gameObject))
                {
                    selections.Clear();
                }
                else
                {
                    // Builds a fresh list rather than editing the old one, so a selection of, say,
                    // two other objects becomes just this element.
                    selections = new BindingList<GameObject>();
                    selections.Add(this.gameObject);
                }


                // The cleared case also lands here, and assigns the same list object again.
                AppcheManager.DataManager.appcheData.editor.current.page.selections =
                    selections;
            }
            else
            {
                BindingList<GameObject> selections= new BindingList<GameObject>();
                
                selections.Add(this.gameObject);
                AppcheManager.DataManager.appcheData.editor.current.page.selections =
                    selections;
            }
            
            
            
            
        }
    }
}
