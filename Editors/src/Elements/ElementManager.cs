/*
 * Ties element behaviour to the editor's current page selection. On start it subscribes to
 * selection changes and adds click and drag handling to its own object. Each later change then
 * makes sure every selected object carries an ElementDrag.
 */
using System.ComponentModel;
using System.Runtime;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.Elements
{
    public class ElementManager : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            Main.Managers.AppcheManager.DataManager.listen("editor/current/page/selections",
                onSelectionChange);
            gameObject.AddComponent<ElementClick>();
            gameObject.AddComponent<ElementDrag>();
        }

        public void onSelectionChange(object sender, PropertyChangedEventArgs e)
        {
            BindingList<GameObject> children = (BindingList<GameObject>)(dynamic)Main.Managers.AppcheManager.DataManager.appcheData
                .editor.current.page.selections;
            foreach (GameObject child in children)
            {
                // The null check keeps repeated selection notifications from adding a second
                // ElementDrag to an object that already has one.
                if (child.GetComponent<ElementDrag>() == null)
                {
                    child.AddComponent<ElementDrag>();
                }
            }
        }
    }
}
