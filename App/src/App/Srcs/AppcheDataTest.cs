/*
 * Tries out two kinds of change notification and logs them through Unity's console. Start puts one
 * JObject into a BindingList and then listens for list changes, and it builds a three-level
 * ExpandoObject tree and listens for property sets on its innermost node. OnDisable replaces the
 * top-level Name member with a string.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.ComponentModel;
using Newtonsoft.Json.Linq;

namespace App.Srcs
{
    public class AppcheDataTest : MonoBehaviour
    {

        private dynamic data = new System.Dynamic.ExpandoObject();
        private BindingList<JObject> jObjects = new BindingList<JObject>();
        private JObject jObject = new JObject();
        private int i =0 ;

        // Start is called before the first frame update
        void Start()
        {
            // The item is added before ListChanged is subscribed, so this Add logs nothing.
            jObjects.Add(jObject);
            jObjects.ListChanged += jObjects_ListChanged;

            data.Name = new System.Dynamic.ExpandoObject();
            data.Name.Title = new System.Dynamic.ExpandoObject();
            data.Name.Title.Home = new System.Dynamic.ExpandoObject();

            ((INotifyPropertyChanged)data.Name.Title.Home).PropertyChanged += (sender, ea) =>
            {
                // ExpandoObject raises PropertyChanged when a member is added or set. This handler
                // is on the Home node only, not on data or Name.
                Debug.Log("data : " + ea.PropertyName);
            };
        }



        private void jObjects_ListChanged(object sender, ListChangedEventArgs e)
        {
            Debug.Log("hello : " + e.ListChangedType.ToString());
        }

        private void OnDisable()
        {
            data.Name = "hello";
        }

    }

}
