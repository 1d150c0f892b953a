/*
 * Forwards the Escape key, which Unity also reports for Android's back button, to the page on top
 * of PagesManager.rootGameObject.
 */
using Main.Managers.AppcheManager;
using UnityEngine;

namespace Main.Managers.UiManager
{
    public class ButtonsManager:MonoBehaviour {
        public ButtonsManager() {
        }

        public void init() {
            
        }
        
        void Update() {
            if(Input.GetKeyDown(KeyCode.Escape)) {
                if (PagesManager.rootGameObject.transform.childCount > 0) {
                    // The last child is taken as the top page; if it has no AppcheBehaviour, the
                    // press is ignored.
                    var childGameObject = PagesManager.rootGameObject.transform.GetChild(PagesManager.rootGameObject.transform.childCount-1);
                    var appcheBehaviour = childGameObject.GetComponent<AppcheBehaviour>();
                    if (appcheBehaviour != null) {
                        appcheBehaviour.onBackPress();
                    }
                }
            }
        }
    }
}
