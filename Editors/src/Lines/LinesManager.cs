/*
 * On start, takes four named child line objects, detaches them from this object and hides them. It
 * then subscribes to selection changes and adds click handling to itself.
 */
using System.ComponentModel;
using Main.Managers.AppcheManager;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.Lines
{
    public class LinesManager : MonoBehaviour
    {
        private RectTransform helpLineSample;

        private RectTransform selectLineSample;

        private RectTransform PosHorLineSample;

        private RectTransform PosVerLineSample;


        // Start is called before the first frame update
        void Start()
        {
            // These lookups must run before the SetParent(null) calls below, because
            // transform.Find searches only this object's children.
            helpLineSample = (RectTransform) transform.Find("Help");
            selectLineSample = (RectTransform) transform.Find("Select");
            PosHorLineSample = (RectTransform) transform.Find("PosHor");
            PosVerLineSample = (RectTransform) transform.Find("PosVer");
            // Each line is moved to the scene root and then deactivated, so the fields still
            // reference it but it is not shown under this object.
            helpLineSample.SetParent(null);
            selectLineSample.SetParent(null);
            PosHorLineSample.SetParent(null);
            PosVerLineSample.SetParent(null);
            helpLineSample.gameObject.SetActive(false);
            selectLineSample.gameObject.SetActive(false);
            PosHorLineSample.gameObject.SetActive(false);
            PosVerLineSample.gameObject.SetActive(false);

            DataManager.listen("editor/current/page/selections", onSelectionChange);
            gameObject.AddComponent<ElementClick>();
        }
        
        public void onSelectionChange(object sender, PropertyChangedEventArgs e)
        {
        }
        
    }
}
